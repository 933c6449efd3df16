// Stand-in for the main app's static utilities (not the app's code): string and JSON conversions, time,
// platform names and the hot-fix file layout under the persistent data folder.
using System;
using System.Globalization;
using System.IO;
using LitJson;
using UnityEngine;

namespace DummyWorld
{
    public class StringUtils
    {
        public static string ToString(JsonData data, string defaultValue = "") => data == null ? defaultValue : data.ToString();
        public static string ToString(object data, string defaultValue) => data == null ? defaultValue : data.ToString();
        public static int ToInt(JsonData data, int defaultValue = 0) => data == null ? defaultValue : ToInt(data.ToString(), defaultValue);
        public static int ToInt(string s, int defaultValue = 0)
            => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v
             : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d >= int.MinValue && d <= int.MaxValue ? (int)d : defaultValue;
        public static long ToLong(JsonData data, long defaultValue = 0) => data == null ? defaultValue : ToLong(data.ToString(), defaultValue);
        public static long ToLong(string s, long defaultValue = 0)
            => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v
             : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d >= long.MinValue && d <= long.MaxValue ? (long)d : defaultValue;
        public static uint ToUint(JsonData data, uint defaultValue = 0) => data == null ? defaultValue : ToUint(data.ToString(), defaultValue);
        public static uint ToUint(string s, uint defaultValue = 0) => uint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static bool ToBool(JsonData data, bool defaultValue = false) => data == null ? defaultValue : ToBool(data.ToString(), defaultValue);
        public static bool ToBool(string s, bool defaultValue = false)
            => string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || s == "1" ? true
             : string.Equals(s, "false", StringComparison.OrdinalIgnoreCase) || s == "0" ? false : defaultValue;
        public static string Format(string format, params object[] args)
        {
            try { return string.Format(format, args); }
            catch (FormatException) { return format; }
        }
        public static string Trim(string s) => s?.Trim();
    }

    public class DateTimeUtils
    {
        /// <summary>Unix time in seconds, or in milliseconds when asked.</summary>
        public static long GetTimeStamp(bool milliseconds = false)
            => milliseconds ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static long GetCurrentStamp() => GetTimeStamp();
    }

    public class Utils
    {
        /// <summary>The platform name the servers know ("android", "ios").</summary>
        public static string GetPlatform() => IsIPhone() ? "ios" : "android";
        /// <summary>The asset bundle folder of the platform.</summary>
        public static string GetPlatformFolder() => IsIPhone() ? "IOS" : "Android";
        public static bool IsIPhone() => Application.platform == RuntimePlatform.IPhonePlayer;
        public static bool IsAndroid() => Application.platform == RuntimePlatform.Android;
        public static bool IsEditor() => Application.isEditor;
    }

    /// <summary>
    /// Hot-fix files live under the persistent data folder: downloaded files in HotFixTmp/, accepted files in
    /// AssetBundles/&lt;platform&gt;/ (the same layout as the shipped StreamingAssets/AssetBundles).
    /// Module manifests sit in AssetBundles/&lt;platform&gt;/assets/&lt;modulePrefix&gt;&lt;module&gt;/.
    /// </summary>
    public class FileUtil
    {
        public const string modulePrefix = "subpackages/";

        public static string GetHotFixPath() => Application.persistentDataPath;
        public static string GetHotFixTmpStorePath()
        {
            var path = Path.Combine(Application.persistentDataPath, "HotFixTmp").Replace("\\", "/");
            Directory.CreateDirectory(path);
            return path;
        }

        static string ManifestRelativePath(string moduleName)
            => "AssetBundles/" + Utils.GetPlatformFolder() + (moduleName == null ? "" : "/assets/" + modulePrefix + moduleName) + "/ABMD5.bytes";

        /// <summary>Where an earlier hot fix leaves the manifest (the file may not exist).</summary>
        public static string GetLocalABMD5FilePath(string moduleName)
            => (GetHotFixPath() + "/" + ManifestRelativePath(moduleName)).Replace("\\", "/");

        /// <summary>The manifest shipped with the app.</summary>
        public static string GetBundleABMD5FilePath(string moduleName)
            => (Application.streamingAssetsPath + "/" + ManifestRelativePath(moduleName)).Replace("\\", "/");

        public static void CreatePathDirectory(string filePath)
        {
            var dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        }

        public static void DeleteAllHotfixFiles()
        {
            DeleteDir(Path.Combine(GetHotFixPath(), "AssetBundles"));
            DeleteDir(Path.Combine(Application.persistentDataPath, "HotFixTmp"));
        }

        public static void DeleteDir(string path)
        {
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }

        /// <summary>Copies the folder into the target folder (target/&lt;folder name&gt;/...), overwriting.</summary>
        public static void CopyFolder(string source, string target)
        {
            if (!Directory.Exists(source)) return;
            var dest = Path.Combine(target, Path.GetFileName(source.TrimEnd('/', '\\')));
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(dest, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
        }

        /// <summary>True when a file or folder under the folder has the name part in its path.</summary>
        public static bool FolderContained(string folder, string namePart)
        {
            if (!Directory.Exists(folder)) return false;
            foreach (var entry in Directory.GetFileSystemEntries(folder, "*", SearchOption.AllDirectories))
                if (Path.GetRelativePath(folder, entry).Replace("\\", "/").Contains(namePart)) return true;
            return false;
        }

        /// <summary>Normalises a URL: forward slashes and no doubled slash after the scheme.</summary>
        public static string UrlFormat(string url)
        {
            url = url.Replace("\\", "/");
            int start = url.IndexOf("://", StringComparison.Ordinal);
            start = start < 0 ? 0 : start + 3;
            var head = url.Substring(0, start);
            var rest = url.Substring(start);
            while (rest.Contains("//")) rest = rest.Replace("//", "/");
            return head + rest;
        }
    }
}
