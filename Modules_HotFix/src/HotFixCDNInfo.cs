/*
 * Holds CDN-side hot-fix settings and decides whether the running client must be forced to update.
 * IsForceUpdateStore matches an integer version code against forceUpdateStore, a comma-separated
 * list of exact codes and inclusive ranges. IsForceHotFix does the same for forceHotfix, using the
 * local version string read from HotFixEnv. For that method, the inside of a range is judged
 * through HotFixUtils.versionLowerToOrigin.
 */
using System;

namespace Modules_HotFix
{
    public class HotFixCDNInfo
    {
        public bool isReviewEnv = false;
        public string link;
        public string version;
        public string storeLink;
        public string storeVersion;
        public int storeVersionCode;
        public string forceUpdateStore;
        public string forceHotfix;
        public string forceUpdateCDN;

        /// <summary>
        /// Each comma-separated entry is either an exact code or an inclusive 'low-high' range, and
        /// the first match returns true. Example: with "100,105-110", code 107 matches the range
        /// and 100 matches exactly, while 104 returns false. int.Parse throws on a non-numeric
        /// entry.
        /// </summary>
        public bool IsForceUpdateStore(int versionCode)
        {
            CDebug.Log(DebugType.INFO, "[HotFixCDNInfo IsForceUpdateStore] versionCode:{0}, forceUpdateStore:{1}",
                versionCode, forceUpdateStore);
            if (string.IsNullOrEmpty(forceUpdateStore)) return false;
            var versions = forceUpdateStore.Split(',');
            if (versions.Length == 0) return false;
            for (int i = 0; i < versions.Length; i++)
            {
                var version = versions[i];
                if (version.Contains("-"))
                {
                    var parts = version.Split('-');
                    if (parts.Length < 2)
                    {
                        CDebug.Log(DebugType.INFO, "[HotFixCDNInfo IsForceUpdateStore] version parse fail: {0}", versionCode);
                        return false;
                    }

                    if (versionCode >= int.Parse(parts[0]) && versionCode <= int.Parse(parts[1]))
                    {
                        return true;
                    }
                }
                else
                {
                    if (versionCode == int.Parse(version))
                    {
                        return true;
                    } 
                }
            }

            return false;
        }
        
        public bool IsForceHotFix()
        {
            string localversion = Singleton<HotFixEnv>.Instance.GetLocalVersion();
            if (string.IsNullOrEmpty(forceHotfix)) return false;
            var versions = forceHotfix.Split(',');
            if (versions.Length == 0) return false;
            for (int i = 0; i < versions.Length; i++)
            {
                var version = versions[i];
                if (version.Contains("-"))
                {
                    // Any '-' makes the entry a range, and only the first two pieces are used. An
                    // endpoint is accepted by string equality. A version between the endpoints
                    // must pass versionLowerToOrigin both as (start, local) and as (local, end).
                    var parts = version.Split('-');
                    if (parts.Length < 2)
                    {
                        CDebug.Log(DebugType.INFO, "[HotFixCDNInfo IsForceHotFix] version parse fail: {0} versionStr = {1}", localversion, version);
                        return false;
                    }

                    if (parts[0] == localversion) return true;
                    if (parts[1] == localversion) return true;
                    
                    if (HotFixUtils.versionLowerToOrigin(parts[0], localversion) &&
                        HotFixUtils.versionLowerToOrigin(localversion,parts[1]))
                    {
                        return true;
                    }
                }
                else
                {
                    // This is plain string equality, so the entry must match the local version
                    // text character for character.
                    if (localversion == version)
                    {
                        return true;
                    } 
                }
            }

            return false;
        }
    }
}
