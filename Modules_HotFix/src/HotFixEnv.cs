/*
 * Holds the shared state for a hot-update check: the local and server ABMD5 version records,
 * per-module records and the paths of their downloaded files, and the CDN info returned by the
 * server. The members read as a chain. Initial loads the local record in a background coroutine.
 * RequestHotFixInfo fills hotfixCDNInfo, and ForceStoreCheck chooses between a forced store update
 * and an MD5 download. DownloadOriginABMD5 fetches the server record, and ModuleCheck,
 * VersionCheck and ModuleMD5Download then compare module records and fetch them. Later steps read
 * localAbmd5, originAbmd5 and hotfixCDNInfo directly, so the coroutines that set them must have
 * finished first. Request and parse failures go to the error callback given to Initial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DummyWorld;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace Modules_HotFix
{
    /// <summary>
    /// One shared instance through Singleton&lt;HotFixEnv&gt;; every field is process-wide state
    /// that later hot-update steps read and change.
    /// </summary>
    internal class HotFixEnv : Singleton<HotFixEnv>
    {
        /// <summary>
        /// Set from the "info" object of a RequestHotFixInfo reply whose ret is 0, and null until
        /// then, which CDNInfoLoaded reports. Its link is the base of every download URL built here
        /// and SetCdnLink can replace it.
        /// </summary>
        public HotFixCDNInfo hotfixCDNInfo;

        /// <summary>
        /// Set by Initial and given an error kind plus a detail string such as a URL, module name
        /// or server message; DownloadOriginABMD5 and MD5FileDownload invoke it directly, so
        /// Initial must run before them.
        /// </summary>
        private Action<HotFixError, string> _OnHotFixEnvError;


        /// <summary>
        /// Relative API paths handed to HTTP.Submit: the first fetches the CDN info, the second is
        /// used by RequestHotFixUpload.
        /// </summary>
        private readonly string CDN_API           = "hall/download";
        private readonly string HOTFIX_UPLOAD_API = "hall/upload";

        /// <summary>
        /// Placed between the CDN link and the version folder in every download URL, as in link +
        /// "/Upload" + "/" + version.
        /// </summary>
        private readonly string CDN_LINK_PREFIX = "/Upload";

        /// <summary>
        /// PlayerPrefs key holding the store version code for which the go-to-store tip was last
        /// shown.
        /// </summary>
        private readonly string GOTO_STORE_TIP_KEY = "Key.GotoStoreVersion";

        /// <summary>
        /// Set by ForceStoreCheck when this build's versionCode is below the server's
        /// storeVersionCode; read only through IsVersionLowerThanStore.
        /// </summary>
        private bool _lowerThanStore = false; //版本低于商店版本

        /// <summary>
        /// localAbmd5 is null while the coroutine started by ReloadLocalMD5 runs, so LocalMD5Loaded
        /// also serves as its completion flag.
        /// </summary>
        public ABMD5                                       localAbmd5                = null; //本地资源版本信息文件
        public ABMD5                                       originAbmd5               = null; //服务器资源版本信息文件
        /// <summary>
        /// Keyed by module name. Local records come from ReadLocalMD5(moduleName) and
        /// LoadLocalVersionModuleABMD5, and server records come from ModuleMD5Download. The two
        /// path dictionaries below hold where each downloaded module ABMD5.bytes was stored.
        /// </summary>
        public Dictionary<string, ABMD5>                   localModuleABMD5Dict      = new Dictionary<string, ABMD5>();
        public Dictionary<string, ABMD5>                   originModuleABMD5Dict     = new Dictionary<string, ABMD5>();
        public Dictionary<string, string>                  originModleABMD5DStoragePathDict       = new Dictionary<string, string>();
        public Dictionary<string, string>                  localModleABMD5DStoragePathDict       = new Dictionary<string, string>();
        
        /// <summary>
        /// Where DownloadOriginABMD5 writes the server ABMD5.bytes, with backslashes turned into
        /// forward slashes; null before that call.
        /// </summary>
        public string abmd5DownloadPath = null;
        /// <summary>
        /// Attempts in the current upload retry chain, reset to zero on a ret 0 reply. Starting
        /// from zero, the first call makes it 1 and a failure retries. The retry makes it 2, and a
        /// further failure stops because 2 is not below the max.
        /// </summary>
        private int _hotfixUploadResetCount = 0; //重连次数
        private int _hotfixUploadMaxCount = 2; //重连最大次数

        public HotFixEnv()
        {
            
        }

        /// <summary>
        /// The callback is stored before the local read starts so that read errors raised by
        /// ReadLocalMD5 can reach it.
        /// </summary>
        public void Initial(Action<HotFixError, string> errorCalback)
        {
            _OnHotFixEnvError = errorCalback;

            ReloadLocalMD5();
        }

        /// <summary>
        /// localAbmd5 is cleared first so LocalMD5Loaded returns false until the restarted
        /// coroutine assigns a new record; the coroutine is started, not awaited, so this returns
        /// at once.
        /// </summary>
        public void ReloadLocalMD5()
        {
            localAbmd5 = null;
            CoroutineProxy.StartWithoutStop(ReadLocalMD5());
        }

        public Boolean LocalMD5Loaded()
        {
            return localAbmd5 != null;
        }

        public Boolean CDNInfoLoaded()
        {
            return hotfixCDNInfo != null;
        }
        /// <summary>
        /// 读取本地 md5 文件
        /// 读取对应模块的md5文件
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public IEnumerator ReadLocalMD5(string moduleName = null)
        {
            // Reads two candidates: a cached file at GetLocalABMD5FilePath and the packaged file
            // at GetBundleABMD5FilePath. A null moduleName means the main program's record;
            // otherwise it is that module's record.
            ABMD5 cacheAbmd5 = null;

            ABMD5 assetsAbmd5 = null;

            var localAbmd5FilePath = FileUtil.GetLocalABMD5FilePath(moduleName);
            // The cache path may be null or the file absent, and either way only the packaged
            // record remains a candidate.
            if (localAbmd5FilePath != null && System.IO.File.Exists(localAbmd5FilePath))
            {
                cacheAbmd5 = BinarySerializeOpt.BinaryDeserilize<ABMD5>(localAbmd5FilePath);
            }

            localAbmd5FilePath             = FileUtil.GetBundleABMD5FilePath(moduleName);
            // The packaged file is fetched with a web request and deserialized from the returned
            // bytes; an empty or failed read leaves assetsAbmd5 null.
            var webRequest           = UnityWebRequest.Get(localAbmd5FilePath);
            var downloadHandlerBuffer = new DownloadHandlerBuffer();
            webRequest.downloadHandler = downloadHandlerBuffer;

            yield return webRequest.SendWebRequest();

            if (downloadHandlerBuffer.data != null && downloadHandlerBuffer.data.Length > 0)
            {
                assetsAbmd5 = BinarySerializeOpt.BinaryDeserilizeSteam<ABMD5>(downloadHandlerBuffer.data);
            }
            else
            {
                // Only the main record reports an error here; a module without a packaged record
                // stays silent.
                if (moduleName == null)
                    _OnHotFixEnvError?.Invoke(HotFixError.MD5ReadFalied,moduleName);
            }

            // For the main record only, a cache whose BundleVersion versionLowerToOrigin finds
            // lower than the packaged one is dropped and all hot-fix files are deleted, so the
            // packaged record is used.
            if (moduleName == null)
            {
                if (cacheAbmd5 != null && assetsAbmd5 != null)
                {

                    CDebug.Log(DebugType.HotUpdate, "[HotFixManager ReadLocalMD5] versionLowerToOrigin cacheAbmd5 version:{0}, assetsAbmd5 version:{1}",cacheAbmd5.BundleVersion,assetsAbmd5.BundleVersion);
                    if (HotFixUtils.versionLowerToOrigin(cacheAbmd5.BundleVersion, assetsAbmd5.BundleVersion))
                    {
                        FileUtil.DeleteAllHotfixFiles();
                        cacheAbmd5 = null;
                    }
                }
            }

            // The cache wins whenever it is still set; when both are present and the cache is not
            // lower, the cached record is chosen.
            var abmd5 = (cacheAbmd5 != null ? cacheAbmd5 : assetsAbmd5);

            if (abmd5 == null)
            {
                if (moduleName == null)
                    _OnHotFixEnvError?.Invoke(HotFixError.MD5ReadFalied,moduleName);
                
            }
            else
            {
                if (moduleName != null)
                {
                    if (localModuleABMD5Dict.ContainsKey(moduleName))
                    {
                        localModuleABMD5Dict[moduleName] = abmd5;
                    }
                    else
                    {
                        localModuleABMD5Dict.Add(moduleName,abmd5);
                    }
                }
                else
                {
                    // If a main record is still set, its module list replaces the new one's, so
                    // Exist, HasFix and Forbid flags set by ModuleCheck survive. ReloadAllLocalMD5
                    // keeps the old record, while ReloadLocalMD5 clears it first, so this only
                    // happens on the former path.
                    if (localAbmd5 != null && localAbmd5.ModuleABMD5List != null)
                    {
                        abmd5.ModuleABMD5List = localAbmd5.ModuleABMD5List;
                    }
                    localAbmd5 = abmd5;
                }
            }
            
            Debug.Log("[HotFixManager ReadLocalMD5] + module name = " + moduleName);
            //MD5 ReadFinish

        }

        /// <summary>
        /// Re-reads the main record and then, when the server record is known, each module that
        /// record lists; it logs the version of every module that has a local record and skips the
        /// rest.
        /// </summary>
        public IEnumerator ReloadAllLocalMD5()
        {
            yield return ReadLocalMD5(null);
            
            // Without a server record there is no module list to walk, so only the main record is
            // refreshed.
            if (originAbmd5 == null)
            {
                yield break;
            }
            var originMuduleList =  originAbmd5.ModuleABMD5List;
            yield return null;

            for (int i = 0; i < originMuduleList.Count; i++)
            {
                var originModule = originMuduleList[i];

                yield return ReadLocalMD5(originModule.ModuleName);

                if (localModuleABMD5Dict.ContainsKey(originModule.ModuleName))
                {
                    var abmd5 = localModuleABMD5Dict[originModule.ModuleName];
                    
                    Debug.Log(string.Format("[HotFixEnv ReloadAllLocalMD5] module:{0} version={1} versionCode={2}",
                        originModule.ModuleName,
                        abmd5.BundleVersion,
                        abmd5.BundleVersionCode));
                }
                
            }
        }
        
        //热更检测请求服务器
        public IEnumerator RequestHotFixInfo()
        {
            // The request identifies the client by the uid stored under HotFixCacheUid, the
            // platform and the package identifier.
            var cacheId = PlayerPrefs.GetString("HotFixCacheUid");
            
            var form = new WWWForm();
            form.AddField("uid",  StringUtils.ToInt(cacheId));
            form.AddField("os",  Utils.GetPlatform());
            form.AddField("packageName", Application.identifier);
            var operation = HTTP.Submit(CDN_API, form);

            CDebug.Log(DebugType.HotUpdate, StringUtils.Format("Send request, url={0}\n{1}\n",CDN_API, Encoding.UTF8.GetString(form.data).Replace("&","\n")), true);
            // Transport failures report RequestFalied through the callback with the operation's
            // error text.
            operation.SetFailCallback(opt =>
            {
                Debug.Log("[HotfixManager] CDN_API HttpRequestFail");
                _OnHotFixEnvError?.Invoke(HotFixError.RequestFalied,opt.Error);
            });

            yield return operation;

            JsonData json = operation.GetJsonData();

            if (json != null)
            {
                CDebug.Log(DebugType.HotUpdate, "[HotfixManager] RequestHotFixInfo json = {0}", StringUtils.ToString(json, ""));
                // A missing or non-numeric ret becomes -1 and counts as failure; only 0 is
                // success.
                int retCode = StringUtils.ToInt(json["ret"], -1);
                if (retCode == 0)
                {
                    hotfixCDNInfo = JsonMapper.ToObject<HotFixCDNInfo>(StringUtils.ToString(json["info"],""));

                    CDebug.Log(DebugType.HotUpdate, "[HotfixManager] CDN_API GameSettings.Instance.versionCode = {0} hotfixCDNInfo.storeVersionCode = {1} ",
                        GameSettings.Instance.versionCode, hotfixCDNInfo.storeVersionCode);

                    // Review mode is on only when the server flags it and this build is newer than
                    // the store build. With isReviewEnv true, build 105 against store 104 gives
                    // true, and build 104 gives false.
                    GameGlobal.isReviewEnv = hotfixCDNInfo.isReviewEnv && GameSettings.Instance.versionCode > hotfixCDNInfo.storeVersionCode;
                }
                else
                {
                    Debug.Log("[HotfixManager] CDN_API HttpRequestFail message: "+StringUtils.ToString(json["msg"],""));
                    _OnHotFixEnvError?.Invoke(HotFixError.RequestFalied,CDN_API+StringUtils.ToString(json["msg"],""));
                }
            }
            else
            {
                Debug.Log("[HotfixManager] CDN_API HttpRequestFail No Data");
                _OnHotFixEnvError?.Invoke(HotFixError.RequestFalied,CDN_API+"json == null");
            }

        }

        public HotFixStatus ForceStoreCheck()
        {
            // _lowerThanStore is recorded before any early return. A missing local record or
            // missing CDN info falls back to MD5Download, and otherwise IsForceUpdateStore on the
            // CDN info decides whether the store update is forced.
            _lowerThanStore = hotfixCDNInfo != null && GameSettings.Instance.versionCode < hotfixCDNInfo.storeVersionCode;
            if (localAbmd5 == null || hotfixCDNInfo == null)
            {
                return HotFixStatus.MD5Download;
            }

            if (hotfixCDNInfo.IsForceUpdateStore(GameSettings.Instance.versionCode))
            {
                return HotFixStatus.ForceStore;
            }

            return HotFixStatus.MD5Download;
        }

        public IEnumerator DownloadOriginABMD5()
        {
            // The URL follows link/Upload/<version>/AssetBundles/<platform folder>/ABMD5.bytes,
            // using the server version from hotfixCDNInfo, so the CDN info must be loaded.
            var url = hotfixCDNInfo.link + CDN_LINK_PREFIX + "/" + hotfixCDNInfo.version+"/AssetBundles/" + Utils.GetPlatformFolder() + "/ABMD5.bytes";
        
            Debug.Log("HotFixManager download md5 url:"+url);
            
            var path = FileUtil.GetHotFixTmpStorePath();
            
            abmd5DownloadPath = path + "/ABMD5.bytes";
            // The downloader receives only the error callback; its other arguments are null.
            var downloader = new HotFixDownloader(null,null,null, _OnHotFixEnvError,false);
            yield return downloader.DownloadFile(url,abmd5DownloadPath);

            abmd5DownloadPath = abmd5DownloadPath.Replace("\\","/");
            
            // A file missing after the download is only logged, and originAbmd5 keeps its previous
            // value.
            if (System.IO.File.Exists(abmd5DownloadPath))
            {
                Debug.Log("[HotFixManager] download md5 file in:"+abmd5DownloadPath);
                try
                {
                    originAbmd5 = BinarySerializeOpt.BinaryDeserilize<ABMD5>(abmd5DownloadPath);
                    // A record without a module list counts as failed, because ModuleCheck and
                    // ModuleMD5Download walk that list.
                    if (originAbmd5 == null || originAbmd5.ModuleABMD5List == null)
                    {
                        _OnHotFixEnvError.Invoke(HotFixError.RequestMD5Falied,url);
                    }
                }
                catch (Exception e)
                {
                    _OnHotFixEnvError.Invoke(HotFixError.RequestMD5Falied,url+e.ToString());
                }
            }
            else
            {
                CDebug.Log(DebugType.HotUpdate,"[HotFixManager DownloadOriginABMD5] download adMd5 fail  path = {0}",abmd5DownloadPath);
            }
        }

        //如果不传任何值  originAbmd5 就是主程序的 ，传某个模块返回则返回模块的
        public ABMD5 GetOriginABMD5WithRelativePath(string relativePath)
        {

            // Paths without the module prefix belong to the main program and get originAbmd5.
            // Module paths are matched against every file of every downloaded module record, and
            // null means no record lists the path. relativePath must not be null.
            if (!relativePath.Contains(FileUtil.modulePrefix))
            {
                return originAbmd5;
            }
            else
            {
                foreach (var module in originModuleABMD5Dict.Values)
                {
                    foreach (var file in module.ABMD5FileList)
                    {
                        if (file.RelativePath == relativePath)
                        {
                            return module;
                        }
                    }
                }
            }
            return null;
        }

        public IEnumerator ModuleCheck()
        {
            // Needs both originAbmd5 and localAbmd5. Flags are set on each server module entry and
            // copied to the same-named entry in the local list.
            var originMuduleList = originAbmd5.ModuleABMD5List;
            var localModuleList = localAbmd5.ModuleABMD5List;
            Debug.Log("[HotFixManager ModuleCheck] originMuduleList  Length = " + originMuduleList.Count);

            yield return null;
            
            for (int i = 0; i < originMuduleList.Count; i++)
            {
                var originModule = originMuduleList[i];
                
                // Loads this module's local record into localModuleABMD5Dict before it is
                // compared.
                yield return ReadLocalMD5(originModule.ModuleName);

                ABMD5Module localModule = null;
                // Linear search by name; if names repeat, the last match wins.
                foreach (var local in localModuleList)
                {
                    if (local.ModuleName == originModule.ModuleName)
                    {
                        localModule = local;
                    }
                }
                
                Debug.Log("[HotFixManager ModuleCheck] localModuleABMD5Dict.ContainsKey(originModule)  localModuleABMD5Dict.ContainsKey(originModule.ModuleName) = " + localModuleABMD5Dict.ContainsKey(originModule.ModuleName) + " originModule.ModuleName = " + originModule.ModuleName);
                if (localModuleABMD5Dict.ContainsKey(originModule.ModuleName))
                {
                    var local = localModuleABMD5Dict[originModule.ModuleName];
                    Debug.Log("[HotFixManager ModuleCheck] localModuleABMD5Dict.ContainsKey(originModule)  local.BundleVersion = " + local.BundleVersion + " localAbmd5.BundleVersion = " + localAbmd5.BundleVersion);
                    // A module is current only when its own BundleVersion equals the main local
                    // BundleVersion. A module at "1.0.3" under a main record at "1.0.4" is marked
                    // not existing and needing a fix.
                    if (local.BundleVersion != localAbmd5.BundleVersion)
                    {
                        originModule.Exist = false;
                        originModule.HasFix = true;
                    }
                    else
                    {
                        originModule.Exist = true;
                        originModule.HasFix = false;
                    }

                }
                else
                {
                    // No local record at all means the module has to be fetched.
                    originModule.Exist = false;
                    originModule.HasFix = true;
                }
                // Forbidden when the module's MinVersionCode is above this build's versionCode,
                // e.g. MinVersionCode 120 on build 110.
                originModule.Forbid = originModule.MinVersionCode > GameSettings.Instance.versionCode;
                // Modules known only to the server have no local entry, so their flags stay on the
                // server list.
                if (localModule != null)
                {
                    localModule.Forbid  = originModule.Forbid;
                    localModule.Exist   = originModule.Exist;
                    localModule.HasFix  = originModule.HasFix;
                }

                localModule = null;
            }

        }

        /// <summary>
        /// 安装包不构
        /// 相同版本 app不需要热启
        /// 其他情况需要热启
        /// </summary>
        /// <returns></returns>
        public bool VersionCheck()
        {
            // True means the main program goes on without a hot restart. False means files must be
            // checked, and the UI is moved to the CheckFile step. Needs both records loaded.
            CDebug.Log(DebugType.HotUpdate, "[HotFixManager VersionCheck] new version = {0} local version = {1}", originAbmd5.BundleVersion, localAbmd5.BundleVersion);
            CDebug.Log(DebugType.HotUpdate, "[HotFixManager VersionCheck] new build apk count = {0} local build apk count = {1}", originAbmd5.BundleVersionCode,  GameSettings.Instance.versionCode);
            // A build newer than the one the server record was made for skips the update. It
            // clears HasFix on packaged, non-forbidden modules, e.g. build 110 against a
            // BundleVersionCode of 105.
            if (GameSettings.Instance.versionCode > originAbmd5.BundleVersionCode)
            {
                ChangePackagedModuleToUnfix();
                return true;
            }

            // Equal versions need nothing, and a lower local version needs files. A local version
            // that is unequal but not lower is handled like the newer-build case.
            if (originAbmd5.BundleVersion == localAbmd5.BundleVersion)
            {
                return true;
            }
            else if(IsVersionLowerThanCDN())
            {
                UISingletonWindow<UIHotFix>.Instance.SetHotfixStep(HotFixStep.CheckFile);
                return false;
            }
            else
            {
                ChangePackagedModuleToUnfix();
                return true;
            }
        }


        //下载所有md5文件 存放到
        public IEnumerator ModuleMD5Download()
        {
            // Fetches each server-listed module record at the server's BundleVersion. A module is
            // skipped when it is already loaded and its stored file is still on disk, so a rerun
            // fetches only what is missing.
            for (int i = 0; i < originAbmd5.ModuleABMD5List.Count; i++)
            {
                var module = originAbmd5.ModuleABMD5List[i];

                if (originModuleABMD5Dict.ContainsKey(module.ModuleName)&& originModleABMD5DStoragePathDict.ContainsKey(module.ModuleName) && System.IO.File.Exists(originModleABMD5DStoragePathDict[module.ModuleName]))
                {
                    continue;
                }
                yield return MD5FileDownload(module.ModuleName,originAbmd5.BundleVersion,originModuleABMD5Dict,originModleABMD5DStoragePathDict);

            }
        }
        /// <summary>
        /// 载入本地版本的模块ABmd5->存储路径等上下文环境
        /// </summary>
        /// <param name="moduleName">需要栽入的模块名称</param>
        /// <returns></returns>
        public IEnumerator LoadLocalVersionModuleABMD5(string moduleName)
        {
            // A module already loaded with a known path needs nothing. Otherwise its record for
            // the local BundleVersion is fetched from the CDN into the local dictionaries.
            if (localModuleABMD5Dict.ContainsKey(moduleName) && localModleABMD5DStoragePathDict.ContainsKey(moduleName))
            {
                yield break;
            }

            yield return MD5FileDownload(moduleName, localAbmd5.BundleVersion, localModuleABMD5Dict,localModleABMD5DStoragePathDict);


        }
        
        /// <summary>
        /// 热更服务器版本下载
        /// </summary>
        /// <param name="moduleName">模块名称</param>
        /// <param name="version">模块版本</param>
        /// <param name="moduleABMD5Dict">hotfix版本模块abmd5字典</param>
        /// <param name="moduleABMD5StoragePathDict">hotfix版本模块md5存储地址</param>
        /// <returns></returns>
        private IEnumerator MD5FileDownload(string moduleName,string version,Dictionary<string, ABMD5> moduleABMD5Dict,Dictionary<string, string> moduleABMD5StoragePathDict)
        {
            // The same relative path serves the URL and the storage path: AssetBundles/<platform
            // folder>/assets/<modulePrefix><moduleName>/ABMD5.bytes. The file therefore lands
            // under tmp/<version>/ mirroring the CDN layout, with each version in its own folder.
            var md5RelatviPath = "AssetBundles/" + Utils.GetPlatformFolder() + "/assets/" + FileUtil.modulePrefix + moduleName + "/ABMD5.bytes";

                var url =  hotfixCDNInfo.link + CDN_LINK_PREFIX + "/" + version + "/" + md5RelatviPath;
                var storePath = FileUtil.GetHotFixTmpStorePath() + "/tmp/" + version + "/" + md5RelatviPath;
                var downloader = new HotFixDownloader(null, null, null, _OnHotFixEnvError, false);
                yield return downloader.DownloadFile(url, storePath);
                if (System.IO.File.Exists(storePath))
                {
                    Debug.Log( "[HotFixManager] download md5 file from ["+url+"] and storage to ["+storePath+"]");
                    // The stored path is overwritten on every download, but the record below is
                    // added only when absent, so an existing record under that name is kept.
                    if (moduleABMD5StoragePathDict.ContainsKey(moduleName))
                    {
                        moduleABMD5StoragePathDict[moduleName] = storePath;
                    }
                    else
                    {
                        moduleABMD5StoragePathDict.Add(moduleName,storePath);
                    }

                    try
                    {
                        var abmd5 = BinarySerializeOpt.BinaryDeserilize<ABMD5>(storePath);
                        if (!moduleABMD5Dict.ContainsKey(moduleName))
                        {
                            moduleABMD5Dict.Add(moduleName, abmd5);
                        }
                    }
                    catch (Exception e)
                    {
                        // Parse failures report the module name together with the exception text.
                        _OnHotFixEnvError.Invoke(HotFixError.RequestMD5Falied, "module name = " + moduleName + e.ToString());
                    }
                }
                else
                {
                    _OnHotFixEnvError.Invoke(HotFixError.RequestMD5Falied, moduleName);
                }
        }

        public ABMD5 GetLocalVersionModuleABMD5(string moduleName)
        {
            // Both lookups return null for a module not loaded yet, so callers must handle null.
            if (localModuleABMD5Dict.ContainsKey(moduleName))
            {
                return localModuleABMD5Dict[moduleName];
            }

            return null;
        }

        public ABMD5 GetOriginVersionModuleABMD5(string moduleName)
        {
            if (originModuleABMD5Dict.ContainsKey(moduleName))
            {
                return originModuleABMD5Dict[moduleName];
            }

            return null;
        }

        public void SetModuleStatusDownloadSuccess(string moduleName)
        {
            // Marks the named entry in the local list as present and up to date. Only the first
            // match changes, and an unknown name changes nothing. Needs localAbmd5 loaded.
            var moduleList = localAbmd5.ModuleABMD5List;
            for (int i = 0; i < moduleList.Count; i++)
            {
                var module = moduleList[i];
                if (module.ModuleName == moduleName)
                {
                    module.Exist = true;
                    module.HasFix = false;
                    return;
                }
            }
        }

        //如果版本不一样 只热启已经存在的模块 不触发新模块的热启
        private void ChangeExistModuleToUnfix()
        {
            foreach (var localModule in localAbmd5.ModuleABMD5List)
            {
                // Forbidden modules and modules not yet installed keep HasFix set.
                if (localModule.Exist && localModule.HasFix && !localModule.Forbid)
                {
                    localModule.HasFix = false;
                }
            }
        }
        
        /// <summary>
        /// Clears HasFix on packaged (IsPackage), non-forbidden modules so they rely on the
        /// packaged assets, while other modules keep their pending fix. VersionCheck calls it when
        /// no main update will run.
        /// </summary>
        private void ChangePackagedModuleToUnfix()
        {
            foreach (var localModule in localAbmd5.ModuleABMD5List)
            {
                if (localModule.IsPackage && localModule.HasFix && !localModule.Forbid)
                {
                    localModule.HasFix = false;
                }
            }
        }


        public string GetOriginVersion()
        {
            // Both version getters return null until their record has loaded.
            if (originAbmd5 == null) return null;
            return originAbmd5.BundleVersion;
        }
        public string GetLocalVersion()
        {
            if (localAbmd5 == null) return null;
            return localAbmd5.BundleVersion;
        }

        public string GetDownloadLink()
        {
            // Base CDN URL with no version. GetOriginDownloadLink and GetLocalDownloadLink append
            // the server or local BundleVersion, so they need the matching record as well as the
            // CDN info.
            return hotfixCDNInfo.link + CDN_LINK_PREFIX;
        }

        public string GetOriginDownloadLink()
        {
            Debug.Log("[HotFifEnv GetOriginDownloadLink] "+originAbmd5.BundleVersion);
            return hotfixCDNInfo.link + CDN_LINK_PREFIX + "/" + originAbmd5.BundleVersion;
        }

        public string GetLocalDownloadLink()
        {
            return hotfixCDNInfo.link + CDN_LINK_PREFIX + "/" + localAbmd5.BundleVersion;
        }


        public string GetStoreLink()
        {
            return hotfixCDNInfo.storeLink;
        }

        public void SetCdnLink(string path)
        {
            Debug.Log("[HotFifEnv SetCdnLink] path = "+path);
            // Ignored until CDN info is loaded; afterwards every URL built here uses the new base.
            if (hotfixCDNInfo != null)
            {
                hotfixCDNInfo.link = path;
            }
        }

        public string GetABMD5DownloadPath()
        {
            return abmd5DownloadPath;
        }

        public bool IsSilenceDownload()
        {
            // Download is silent unless all three hold: the server record exists, it does not
            // allow a silent fix, and the CDN info demands a forced hot fix. Only then is the
            // result false.
            if (originAbmd5 != null && !originAbmd5.SilenceFix && hotfixCDNInfo.IsForceHotFix())
            {
                return false;
            }

            return true;
        }

        public bool IsVersionLowerThanStore()
        {
            return _lowerThanStore;
        }

        public bool IsShowGotoStoreTip()
        {
            // The tip is shown once per new store version. The saved value defaults to this
            // build's versionCode and is raised to the store's code when lower. With 100 saved and
            // store 102, it returns true once, then false until the store passes 102.
            int storeVersion = PlayerPrefs.GetInt(GOTO_STORE_TIP_KEY,GameSettings.Instance.versionCode);

            if (storeVersion < hotfixCDNInfo.storeVersionCode)
            {
                PlayerPrefs.SetInt(GOTO_STORE_TIP_KEY,hotfixCDNInfo.storeVersionCode);

                return true;
            }

            return false;
        }
        
        
        public bool IsVersionLowerThanCDN()
        {
            // Needs both records loaded; true when the local BundleVersion is lower than the
            // server's.
            return HotFixUtils.versionLowerToOrigin(localAbmd5.BundleVersion,originAbmd5.BundleVersion);
        }


        public IEnumerator RequestHotFixUpload(string agr, string type)
        {
            // Posts content and type to the upload API. On a non-zero ret or missing JSON, it
            // restarts itself as a new coroutine while the attempt count is below the max. The
            // retry is started, not awaited, so a caller's yield ends after this attempt.
            _hotfixUploadResetCount++;
            var cacheId = PlayerPrefs.GetString("HotFixCacheUid");
            
            var form = new WWWForm();
            form.AddField("uid",  StringUtils.ToInt(cacheId));
            form.AddField("os",  Utils.GetPlatform());
            form.AddField("packageName", Application.identifier);
            form.AddField("content", agr);
            form.AddField("type", type);
            var operation = HTTP.Submit(HOTFIX_UPLOAD_API, form);

            operation.SetFailCallback(opt =>
            {
                Debug.Log("[HotfixManager RequestHotFixUpload] HttpRequestFail");
            });

            yield return operation;

            JsonData json = operation.GetJsonData();

            if (json != null)
            {
                CDebug.Log(DebugType.HotUpdate, "[HotfixManager RequestHotFixUpload]  json = {0}", StringUtils.ToString(json, ""));
                int retCode = StringUtils.ToInt(json["ret"], -1);
                if (retCode == 0)
                    _hotfixUploadResetCount = 0;

                if (retCode != 0 && _hotfixUploadResetCount < _hotfixUploadMaxCount)
                {
                    CoroutineProxy.Start(RequestHotFixUpload(agr, type));
                }
            }
            else
            {
                if (_hotfixUploadResetCount < _hotfixUploadMaxCount)
                    CoroutineProxy.Start(RequestHotFixUpload(agr, type));
            }
        }
        
    }
}
