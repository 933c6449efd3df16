// Stand-in for the main app's native bridges and the outside services it hosts (not the app's code).
// There is no phone here: the clipboard is kept in memory, what would open in another app is logged, vibration does
// nothing and a photo is a small image made on the spot. Sign-in hands back the token from the host's settings on the next frame (as an SDK
// callback would) and fails when the settings have none. Billing answers unpaid: nothing is ever delivered, and only
// a test's own call (GooglePayManager.StandInSupported) makes the store count as supported.
using System;
using System.IO;
using UnityEngine;

namespace DummyWorld
{
    public class NativeInterface
    {
        static string s_clipboard = "";

        public static string DeviceUniqueIdentifier => SystemInfo.deviceUniqueIdentifier;
        public static string GetAppPackageName() => Application.identifier;
        public static int GetAppVersionCode() => HostSettings.Current.versionCode;
        /// <summary>When the app's code was last changed, in nanoseconds since 1970: the host's own assembly file.</summary>
        public static long GetPackageCodeLastModifyInNano()
            => (File.GetLastWriteTimeUtc(typeof(NativeInterface).Assembly.Location) - DateTime.UnixEpoch).Ticks * 100;
        public static bool ChackIsEmulator() => false;
        public static void GetJavaClass() { }

        public static void CopyText(string text) { s_clipboard = text ?? ""; }
        public static string GetClipboardContent() => s_clipboard;
        public static void ClearClipboardContent() { s_clipboard = ""; }

        public static void OpenFacebookPages(string url, string appUrl) { Debug.Log("[NativeInterface] open Facebook page " + url + " (app link " + appUrl + ")"); }
        public static void OpenChatWindowWithLineId(string lineId) { Debug.Log("[NativeInterface] open LINE chat " + lineId); }
        public static void SendMsgWithSocialApps(string text, string packageName, string appName)
        {
            Debug.Log("[NativeInterface] send with " + appName + " (" + packageName + "): " + text);
        }

        public static void VibrateShort() { }
        public static void VibrateShortTwice() { }
        public static void VibrateMiddle() { }
        public static void VibrateLong() { }

        public static void RestartAPP() { AndroidNative.RestartAPP(); }

        /// <summary>There is no camera or photo library: the photo is a small grey JPEG made in the cache folder, whose
        /// path goes to the picked callback on the next frame.</summary>
        public static void TakePhoto(Action<object> onPicked, Action<object> onFail, bool crop = false)
        {
            var texture = new Texture2D(8, 8);
            for (int i = 0; i < 64; i++) texture.SetPixel(i % 8, i / 8, Color.gray);
            Directory.CreateDirectory(Application.temporaryCachePath);
            var path = Path.Combine(Application.temporaryCachePath, "photo.jpg");
            File.WriteAllBytes(path, texture.EncodeToJPG());
            Debug.Log("[NativeInterface] took a photo: " + path);
            EngineLoop.Post(() => onPicked?.Invoke(path));
        }

        /// <summary>A picked image as a texture; missing art: a blank texture named after the file. Null when there is no such file.</summary>
        public static Texture2D LoadImageFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            var texture = new Texture2D(4, 4) { name = Path.GetFileName(path) };
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }
    }
}

namespace ValleZo
{
    public class NativeInterface : DummyWorld.NativeInterface { }
}

public enum PermissionState { NotDetermined, Authorized, Temporary, Denied, DontNotice }

public class PermissionsState
{
    /// <summary>There is no photo library to write to.</summary>
    public static PermissionState GetWritePhotoPermissionState() => PermissionState.Denied;
    public static void OpenAppSettings() { Debug.Log("[PermissionsState] open the app's settings"); }
}

/// <summary>Apple's billing: there is no store here, so a purchase is never paid.</summary>
public class IPhoneNative
{
    public static void StartApplePurchase(string productId) { Debug.Log("[IPhoneNative] purchase of " + productId + ": not paid (no store)"); }
}

/// <summary>Facebook sign-in: the token is HostSettings.facebookToken.</summary>
public class FbManager
{
    public static void FBLogin(Action<string> onSuccess, Action<bool, string> onFail)
    {
        var token = DummyWorld.HostSettings.Current.facebookToken;
        EngineLoop.Post(() =>
        {
            if (string.IsNullOrEmpty(token)) onFail?.Invoke(false, "no Facebook account on this device");
            else onSuccess?.Invoke(token);
        });
    }

    public static void FBLogout() { }

    public static void FBShare(string text, string title, string description, string imageUrl, Action onSuccess, Action<string> onFail)
    {
        Debug.Log("[FbManager] share \"" + title + "\": " + description + " " + imageUrl + "\n" + text);
    }
}

/// <summary>Google sign-in: the token is HostSettings.googleToken.</summary>
public class GoogleLoginManager
{
    public static void GoogleLogin(bool silently, Action<bool, string> callback)
    {
        var token = DummyWorld.HostSettings.Current.googleToken;
        EngineLoop.Post(() => callback?.Invoke(!string.IsNullOrEmpty(token), token ?? ""));
    }

    public static void GoogleLogout() { }
}

/// <summary>Apple sign-in: the user id is HostSettings.appleToken; error code 1 when there is none.</summary>
public class AppleLoginManager
{
    public static void AppleLogin(Action<int, string> callback)
    {
        var token = DummyWorld.HostSettings.Current.appleToken;
        EngineLoop.Post(() => callback?.Invoke(string.IsNullOrEmpty(token) ? 1 : 0, token ?? ""));
    }
}

/// <summary>Google Play billing: unsupported unless a test says otherwise; a purchase is never paid, the inventory is
/// empty and nothing is there to consume.</summary>
public class GooglePayManager
{
    /// <summary>Set only by a test's own call.</summary>
    public static bool StandInSupported { get; set; }

    public static bool IsSupport() => StandInSupported;

    public static void Purchase(string accountId, string paymentId, string productId, string uid, string type, int price, string currency, string scene)
    {
        Debug.Log("[GooglePayManager] purchase of " + productId + " (" + price + " " + currency + "): not paid");
    }

    public static void QueryIventory(string productIds) { }
    public static void Consume(string purchaseToken) { }
}

/// <summary>Firebase messaging: there is no push service, so no token.</summary>
public class FirebaseManager
{
    public static string FcmToken => "";
}
