// Stand-in for the main app's static utilities (not the app's code): string and JSON conversions, time,
// platform names, number formats, CDN addresses, user preferences and the hot-fix file layout under the persistent
// data folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace DummyWorld
{
    public class StringUtils
    {
        public static string ToString(JsonData data, string defaultValue = "") => data == null ? defaultValue : data.ToString();
        public static string ToString(object data, string defaultValue = "") => data == null ? defaultValue : Convert.ToString(data, CultureInfo.InvariantCulture);
        public static int ToInt(JsonData data, int defaultValue = 0) => data == null ? defaultValue : ToInt(data.ToString(), defaultValue);
        public static int ToInt(object data, int defaultValue = 0) => data == null ? defaultValue : ToInt(ToString(data), defaultValue);
        /// <summary>A character is read as the text it is (a digit gives its value), not as its char code.</summary>
        public static int ToInt(char c, int defaultValue = 0) => ToInt(c.ToString(), defaultValue);
        public static int ToInt(string s, int defaultValue = 0)
            => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v
             : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d >= int.MinValue && d <= int.MaxValue ? (int)d : defaultValue;
        public static long ToLong(JsonData data, long defaultValue = 0) => data == null ? defaultValue : ToLong(data.ToString(), defaultValue);
        public static long ToLong(object data, long defaultValue = 0) => data == null ? defaultValue : ToLong(ToString(data), defaultValue);
        public static long ToLong(string s, long defaultValue = 0)
            => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v
             : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d >= long.MinValue && d <= long.MaxValue ? (long)d : defaultValue;
        public static uint ToUint(JsonData data, uint defaultValue = 0) => data == null ? defaultValue : ToUint(data.ToString(), defaultValue);
        public static uint ToUint(object data, uint defaultValue = 0) => data == null ? defaultValue : ToUint(ToString(data), defaultValue);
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

    /// <summary>Timestamps are Unix seconds; texts are in the device's local time.</summary>
    public class DateTimeUtils
    {
        /// <summary>Unix time in seconds, or in milliseconds when asked.</summary>
        public static long GetTimeStamp(bool milliseconds = false)
            => milliseconds ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static long GetCurrentStamp() => GetTimeStamp();

        static DateTime Local(long timestamp) => DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        public static string ConvertTimestampToStr(long timestamp, string format) => Local(timestamp).ToString(format, CultureInfo.InvariantCulture);
        public static string ConvertTimestampToStrWithHM(long timestamp) => ConvertTimestampToStr(timestamp, "HH:mm");
        public static string ConvertTimestampToStrWithHMS(long timestamp) => ConvertTimestampToStr(timestamp, "HH:mm:ss");
        public static string ConvertTimestampToStrWithYMD(long timestamp) => ConvertTimestampToStr(timestamp, "yyyy/MM/dd");
        public static string ConvertTimestampToStrWithYMDHM(long timestamp) => ConvertTimestampToStr(timestamp, "yyyy/MM/dd HH:mm");
        public static string GetNowStrWithYMD() => DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        public static string GetNowStrWithMS() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        public static bool IsToday(long timestamp) => Local(timestamp).Date == DateTime.Now.Date;

        /// <summary>A duration in seconds as "HH:mm:ss" (hours not wrapped at a day), or "mm:ss" without hours.</summary>
        public static string ConvertTime(long seconds, bool withHours = true)
        {
            if (seconds < 0) seconds = 0;
            long h = seconds / 3600, m = seconds % 3600 / 60, s = seconds % 60;
            return withHours ? string.Format("{0:00}:{1:00}:{2:00}", h, m, s) : string.Format("{0:00}:{1:00}", h * 60 + m, s);
        }
    }

    public class Utils
    {
        /// <summary>The size the UI is laid out for.</summary>
        public static Vector2 DesignedResolution => new Vector2(1280, 720);

        /// <summary>The platform name the servers know ("android", "ios").</summary>
        public static string GetPlatform() => GetPlatform(Application.platform);
        public static string GetPlatform(RuntimePlatform platform) => platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
        /// <summary>The asset bundle folder of the platform.</summary>
        public static string GetPlatformFolder() => IsIPhone() ? "IOS" : "Android";
        public static bool IsIPhone() => Application.platform == RuntimePlatform.IPhonePlayer;
        public static bool IsAndroid() => Application.platform == RuntimePlatform.Android;
        public static bool IsEditor => Application.isEditor;

        /// <summary>How much wider than the designed resolution the screen is, at the designed height.</summary>
        public static float GetResolutionScale()
        {
            float scale = (float)Screen.width / Screen.height / (DesignedResolution.x / DesignedResolution.y);
            return scale < 1f ? 1f : scale;
        }

        public static void SetRectTransformSize(RectTransform rect, Vector2 size)
        {
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        public static string Format(string format, params object[] args) => StringUtils.Format(format, args);

        /// <summary>Digits with a comma between each group of three (a sign and decimals are kept).</summary>
        public static string FormatThousands(string number)
        {
            if (string.IsNullOrEmpty(number)) return number;
            int start = number[0] == '-' || number[0] == '+' ? 1 : 0;
            int end = number.IndexOf('.');
            if (end < 0) end = number.Length;
            var sb = new StringBuilder(number.Substring(0, start));
            for (int i = start; i < end; i++)
            {
                if (i > start && (end - i) % 3 == 0) sb.Append(',');
                sb.Append(number[i]);
            }
            return sb.Append(number.Substring(end)).ToString();
        }
        public static string FormatThousands(long number) => number.ToString("N0", CultureInfo.InvariantCulture);

        static readonly string[] s_bigUnits = { "K", "M", "B", "T" };
        /// <summary>1000 and up in thousands (K), millions (M), billions (B) or trillions (T), cut to two decimals: 1500 gives "1.5K".</summary>
        public static string FormatBigInt(long number)
        {
            decimal value = Math.Abs((decimal)number);
            int unit = -1;
            while (value >= 1000 && unit < s_bigUnits.Length - 1) { value /= 1000; unit++; }
            value = Math.Truncate(value * 100) / 100;
            return (number < 0 ? "-" : "") + value.ToString("0.##", CultureInfo.InvariantCulture) + (unit < 0 ? "" : s_bigUnits[unit]);
        }

        public static string FormatBigInt(ulong number) => FormatBigInt(number > long.MaxValue ? long.MaxValue : (long)number);

        /// <summary>A price in satang as baht with thousands separators: 3500 gives "35", 3550 gives "35.50".</summary>
        public static string FormatTHB(long satang)
            => (satang / 100m).ToString(satang % 100 == 0 ? "#,0" : "#,0.00", CultureInfo.InvariantCulture);

        /// <summary>Lower-case hex MD5 of the UTF-8 text.</summary>
        public static string GetMD5Hash(MD5 md5, string input)
        {
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sb = new StringBuilder();
            foreach (var b in hash) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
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

    /// <summary>Reading optional values of a JSON object: a missing key or a null value gives the default.</summary>
    public class JsonUtils
    {
        static JsonData Value(JsonData data, string key) => data != null && data.IsObject ? data[key] : null;
        public static string GetString(JsonData data, string key, string defaultValue = "") => StringUtils.ToString(Value(data, key), defaultValue);
        public static int GetInt(JsonData data, string key, int defaultValue = 0) => StringUtils.ToInt(Value(data, key), defaultValue);
        public static long GetLong(JsonData data, string key, long defaultValue = 0) => StringUtils.ToLong(Value(data, key), defaultValue);
        public static bool GetBool(JsonData data, string key, bool defaultValue = false) => StringUtils.ToBool(Value(data, key), defaultValue);
    }

    /// <summary>Addresses on the CDN (GameGlobal.cdn) and the upload CDN (GameGlobal.cdnUpload) that the login reply gives.</summary>
    public class NetUtils
    {
        /// <summary>The path on the base URL; an absolute URL stays as it is.</summary>
        internal static string Join(string baseUrl, string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                || string.IsNullOrEmpty(baseUrl)) return path;
            return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
        }
        public static string FormatCdnUrl(string path) => Join(GameGlobal.cdn, path);
        public static string FormatUploadCdnUrl(string path) => Join(GameGlobal.cdnUpload, path);
        public static bool IsWebRequestSuccess(UnityWebRequest request) => request.isDone && !request.isNetworkError && !request.isHttpError;
    }

    /// <summary>Preferences of the signed-in user: PlayerPrefs under keys scoped by GameGlobal.uid.</summary>
    public class UserPrefs
    {
        static string Key(string key) => GameGlobal.uid + "_" + key;
        public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(Key(key), defaultValue);
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(Key(key), value); }
        public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(Key(key), defaultValue);
        public static void SetString(string key, string value) { PlayerPrefs.SetString(Key(key), value); }
    }

    public class Bezier
    {
        /// <summary>The point at t (0..1) on the cubic Bezier curve from p0 to p3 with control points p1 and p2.</summary>
        public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float u = 1f - t;
            return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
        }
    }

    /// <summary>
    /// The app's key table for signing requests and encrypting the device id. The real table is not here: these
    /// are fixed stand-in keys ("stand-in-key-0" .. "stand-in-key-100"); the server stand-in does not check signatures.
    /// </summary>
    public class HashKey
    {
        public static readonly string[] key = Enumerable.Range(0, 101).Select(i => "stand-in-key-" + i).ToArray();
    }
}

namespace ValleZo
{
    public class StringUtils : DummyWorld.StringUtils { }
    public class DateTimeUtils : DummyWorld.DateTimeUtils { }
    public class Utils : DummyWorld.Utils { }
    public class JsonUtils : DummyWorld.JsonUtils { }
    public class NetUtils : DummyWorld.NetUtils { }
    public class UserPrefs : DummyWorld.UserPrefs { }
}
