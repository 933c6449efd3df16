// Stand-in for the ThinkingAnalytics SDK (not its code): accepts and drops every call. Only the device's
// preset properties (from SystemInfo, Application and Screen) and stable ids are handed back.
using System.Collections.Generic;
using UnityEngine;

namespace ThinkingAnalytics
{
    public enum AUTO_TRACK_EVENTS { ALL }

    public interface IDynamicSuperProperties
    {
        Dictionary<string, object> GetDynamicSuperProperties();
    }

    public class TDFirstEvent
    {
        internal readonly string EventName;
        public TDFirstEvent(string eventName, Dictionary<string, object> properties) { EventName = eventName; }
        public void SetFirstCheckId(string firstCheckId) { }
    }

    public class TDPresetProperties
    {
        public string DeviceId => SystemInfo.deviceUniqueIdentifier;
        public string DeviceModel => SystemInfo.deviceModel;
        /// <summary>
        /// Carrier and Manufacturer are always empty here, and SystemLanguage below knows only
        /// Thai, Chinese and English; the SDK reads these from the device.
        /// </summary>
        public string Carrier => "";
        public string Manufacturer => "";
        public string OS => Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : Application.platform == RuntimePlatform.Android ? "Android" : Application.platform.ToString();
        public string OSVersion => SystemInfo.operatingSystem;
        public string BundleId => Application.identifier;
        public string SystemLanguage => Application.systemLanguage == UnityEngine.SystemLanguage.Thai ? "th" : Application.systemLanguage == UnityEngine.SystemLanguage.Chinese ? "zh" : "en";
        public string NetworkType => Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? "WIFI"
            : Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ? "4G" : "NULL";

        /// <summary>The properties under the event keys; callers read the screen size from it.</summary>
        public Dictionary<string, object> ToEventPresetProperties()
            => new Dictionary<string, object> { { "#screen_width", Screen.width }, { "#screen_height", Screen.height } };
    }

    public static class ThinkingAnalyticsAPI
    {
        static void Drop(string what) { Debug.Log("[ThinkingAnalytics stand-in] dropped " + what); }

        public static TDPresetProperties GetPresetProperties(string appId = "") => new TDPresetProperties();
        public static string GetDistinctId(string appId = "") => "ta-" + SystemInfo.deviceUniqueIdentifier;
        public static string GetDeviceId() => SystemInfo.deviceUniqueIdentifier;

        /// <summary>
        /// Every Track overload only logs the event name and drops its properties; the SDK sends
        /// events to its server.
        /// </summary>
        public static void Track(string eventName, string appId) { Drop("event " + eventName); }
        public static void Track(string eventName, Dictionary<string, object> properties, string appId) { Drop("event " + eventName); }
        public static void Track(TDFirstEvent firstEvent, string appId) { Drop("first event " + firstEvent.EventName); }

        public static void OptOutTracking(string appId) { }
        public static void OptInTracking(string appId) { }
        public static void EnableTracking(bool enabled, string appId) { }
        public static void EnableAutoTrack(AUTO_TRACK_EVENTS events, string appId) { }
        public static void SetSuperProperties(Dictionary<string, object> properties, string appId) { }
        public static void SetDynamicSuperProperties(IDynamicSuperProperties dynamicProperties, string appId) { }
        public static void UserSetOnce(Dictionary<string, object> properties, string appId) { }
        public static void CalibrateTime(long timestampMillis) { }
        public static void Login(string accountId, string appId) { }
        public static void Logout(string appId) { }
    }
}
