/*
 * Picks Adjust event tokens for the running build, reports registration, payment and analytics
 * identifiers to Adjust, and drives lobby background music. The token properties test the app
 * package name, read once when the class is first used, for "official" and return one of two fixed
 * token sets. The reporting methods add session callback parameters or build events, and most of
 * them are gated by Global.IsReportTa. BackgroundMusic registers event listeners that stop or
 * cross-fade music, and all playback goes through SwitchMusic, which keeps the single current clip
 * name and player id.
 */
using System;
using UnityEngine;

namespace Modules_Lobby
{
    public class AdjustSDK
    {
        /// <summary>
        /// Token set used when the package name does not contain "official"; each constant is
        /// passed as the event token to AdjustEvent.
        /// </summary>
        class AdjustEventName
        {
            public const string FacebookRegister = "8ezo43";
            public const string GoogleRegister = "t7yga9";
            public const string LineRegister = "83etpn";
            public const string GuestRegister = "g28tmr";
            public const string AppleRegister = "kyawmu";
            public const string UserPay = "fqr7dc";
        }

        /// <summary>
        /// Token set used when the package name contains "official"; its members mirror
        /// AdjustEventName one to one, so a new event needs an entry in both classes.
        /// </summary>
        class AdjustEventNameOffical
        {
            public const string FacebookRegister = "tsubhr";
            public const string GoogleRegister = "v7e5v4";
            public const string LineRegister = "titg7j";
            public const string GuestRegister = "janex8";
            public const string AppleRegister = "w0fwvl";
            public const string UserPay = "k3rbsc";
        }

        static string officialPackage = "official";
        /// <summary>
        /// Read once at type initialisation, so a later change is not seen; every token getter
        /// below depends on this value.
        /// </summary>
        private static string _curPackageName = DummyWorld.NativeInterface.GetAppPackageName();


        public static string FacebookRegister
        {
            get
            {
                // IndexOf returns -1 when "official" is absent, which selects AdjustEventName; any
                // position, including 0, selects AdjustEventNameOffical. The other five getters
                // use the same test.
                return _curPackageName.IndexOf(officialPackage) < 0 ? AdjustEventName.FacebookRegister : AdjustEventNameOffical.FacebookRegister;
            }
        }

        public static string GoogleRegister
        {
            get
            {
                return _curPackageName.IndexOf(officialPackage) < 0 ? AdjustEventName.GoogleRegister : AdjustEventNameOffical.GoogleRegister;
            }
        }

        public static string LineRegister
        {
            get
            {
                return _curPackageName.IndexOf(officialPackage) < 0 ? AdjustEventName.LineRegister : AdjustEventNameOffical.LineRegister;
            }
        }

        public static string GuestRegister
        {
            get
            {
                return _curPackageName.IndexOf(officialPackage) < 0 ? AdjustEventName.GuestRegister : AdjustEventNameOffical.GuestRegister;
            }
        }

        public static string AppleRegister
        {
            get
            {
                return _curPackageName.IndexOf(officialPackage) < 0 ? AdjustEventName.AppleRegister : AdjustEventNameOffical.AppleRegister;
            }
        }


        public static string UserPay
        {
            get
            {
                return _curPackageName.IndexOf(officialPackage) < 0 ? AdjustEventName.UserPay : AdjustEventNameOffical.UserPay;
            }
        }


        /// <summary>
        /// Keys for session callback parameters, which Adjust attaches to later session and event
        /// requests.
        /// </summary>
        private const string KEY_DISTINCT_ID = "ta_distinct_id";
        private const string KEY_ACCOUNT_ID = "ta_account_id";
        private const string UID = "uid";


        /// <summary>
        /// Sends the ThinkingAnalytics distinct id to Adjust. Unlike AddParameter it is not gated
        /// by Global.IsReportTa, and any exception is only logged.
        /// </summary>
        public static void AddDistinctId()
        {
            try
            {
                var id = ThinkingAnalyticsSDK.GetDistinctId();
                Debug.Log("distinctId===============" + id);
                com.adjust.sdk.Adjust.addSessionCallbackParameter(KEY_DISTINCT_ID, id);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

        }

        public static void AddTaProperties()
        {
            try
            {
                // The preset properties are read twice: the typed object supplies the named
                // fields, and the event dictionary supplies the screen size.
                var presetProperties = ThinkingAnalytics.ThinkingAnalyticsAPI.GetPresetProperties();
                var evPresetProperties = ThinkingAnalytics.ThinkingAnalyticsAPI.GetPresetProperties().ToEventPresetProperties();
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#os", presetProperties.OS);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#device_model", presetProperties.DeviceModel);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#bundle_id", presetProperties.BundleId);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#carrier", presetProperties.Carrier);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#manufacturer", presetProperties.Manufacturer);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#system_language", presetProperties.SystemLanguage);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#os_version", presetProperties.OSVersion);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#network_type", presetProperties.NetworkType);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#device_id", presetProperties.DeviceId);

                // Missing screen keys fall back to 0, so resolving_power can read "0x0". With
                // width 1080 and height 1920 it reads "1080x1920", width first.
                var height = evPresetProperties.ContainsKey("#screen_height") ? evPresetProperties["#screen_height"] : 0;
                var width = evPresetProperties.ContainsKey("#screen_width") ? evPresetProperties["#screen_width"] : 0;

                com.adjust.sdk.Adjust.addSessionCallbackParameter("#screen_height", height.ToString());
                com.adjust.sdk.Adjust.addSessionCallbackParameter("#screen_width", width.ToString());

                // Model and OS version are sent a second time under plain key names, alongside the
                // # keys.
                com.adjust.sdk.Adjust.addSessionCallbackParameter("equipment_model", presetProperties.DeviceModel);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("operating_system_version", presetProperties.OSVersion);
                com.adjust.sdk.Adjust.addSessionCallbackParameter("resolving_power", width + "x" + height);

                // GetAdjustId returns an empty string when no id is available yet, so this
                // parameter can be empty.
                com.adjust.sdk.Adjust.addSessionCallbackParameter("adjust_id", GetAdjustId());
            }
            catch (Exception e)
            {
                // One try covers every call, so a throw stops the remaining parameters from being
                // added, while those set before it stay set.
                Debug.Log(e.Message);
            }

        }

        public static void AddParameter()
        {
            // Skipped entirely when reporting is off. Reads Global.user without a null check, so
            // it expects a logged-in user.
            if (!Global.IsReportTa)
                return;
            var id = ThinkingAnalytics.ThinkingAnalyticsAPI.GetDistinctId();
            var account = Global.user.UidStr;
            Debug.Log("AdjustSDK AddParameter==============");
            com.adjust.sdk.Adjust.addSessionCallbackParameter(KEY_DISTINCT_ID, id);
            // Account id and uid carry the same UidStr value under two keys.
            com.adjust.sdk.Adjust.addSessionCallbackParameter(KEY_ACCOUNT_ID, account);
            com.adjust.sdk.Adjust.addSessionCallbackParameter(UID, Global.user.UidStr);
        }

        /// <summary>
        /// Expects an event token such as FacebookRegister. The uid is attached only when a user
        /// exists.
        /// </summary>
        public static void TrackEvent(string eventID)
        {
            if (!Global.IsReportTa)
                return;
            Debug.Log("AdjustSDK TrackEvent==============" + eventID);
            com.adjust.sdk.AdjustEvent ev = new com.adjust.sdk.AdjustEvent(eventID);
            if (Global.user != null)
            {
                ev.addCallbackParameter(UID, Global.user.UidStr);
            }
            com.adjust.sdk.Adjust.trackEvent(ev);
        }

        /// <summary>
        /// Records a payment under the UserPay token chosen by package name. Amount and currency
        /// become Adjust revenue, and orderId becomes the transaction id.
        /// </summary>
        public static void TrackRevenueEvent(string orderId, double amount,string currency)
        {
            if (!Global.IsReportTa)
                return;
            // 充值成功
            com.adjust.sdk.AdjustEvent ev = new com.adjust.sdk.AdjustEvent(UserPay);
            if (Global.user != null)
            {
                ev.addCallbackParameter(UID, Global.user.UidStr);
            }
            ev.setRevenue(amount, currency);
            ev.setTransactionId(orderId);
            com.adjust.sdk.Adjust.trackEvent(ev);
        }


        /// <summary>
        /// Returns the Adjust device id, or an empty string when the call throws or returns null or
        /// empty, so callers never get null.
        /// </summary>
        public static string GetAdjustId()
        {
            var result = "";
            try
            {
                result = com.adjust.sdk.Adjust.getAdid();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            if (string.IsNullOrEmpty(result))
            {
                result = "";
            }
            return result;
        }

    }

    /// <summary>
    /// Lobby music controller. Init must run once to register the stop and change listeners; it
    /// then starts lobby_bgm after a one-second delay.
    /// </summary>
    public class BackgroundMusic : Singleton<BackgroundMusic>
    {
        public void Init()
        {
            AddListener();
            DummyWorld.CoroutineProxy.Start(PlayBGMusic());
        }

        System.Collections.IEnumerator PlayBGMusic()
        {
            yield return DummyWorld.Yielders.GetWaitForSeconds(1);
            SwitchMusic("CommonAudios/lobby_bgm.mp3");
        }

        /// <summary>
        /// _audioName and _audioId describe the one clip SwitchMusic last started; an _audioId of 0
        /// means no clip is tracked.
        /// </summary>
        string _audioName;   // 当前播放
        int _audioId;


        public void AddListener()
        {
            DummyWorld.EventCenter.AddListener(LobbyEventNames.EVT_STOP_BACKGROUND_MUSIC, StopBackgroundMusic);
            DummyWorld.EventCenter.AddListener(LobbyEventNames.EVT_CHANGE_BACKGROUND_MUSIC, ChangeBackgroundMusic);
        }

        private void ChangeBackgroundMusic(object args)
        {
            var audioName = DummyWorld.StringUtils.ToString(args);
            DummyWorld.CoroutineProxy.Start(FadeInOutMusic(audioName));
        }

        /// <summary>
        /// An empty argument means the lobby track. It stops only when the named clip is the
        /// current one, so a stop request for any other clip is ignored.
        /// </summary>
        private void StopBackgroundMusic(object args)
        {
            var audioName = DummyWorld.StringUtils.ToString(args);
            if (string.IsNullOrEmpty(audioName))
            {
                audioName = "CommonAudios/lobby_bgm.mp3";
            }
            if (_audioId != 0 && audioName == _audioName)
            {
                HotFixAudioPlayer.Instance.Stop(_audioId);
                _audioId = 0;
                _audioName = null;
            }
        }

        /// <summary>
        /// 渐变切歌
        /// </summary>
        /// <param name="audioName"></param>
        /// <param name="preAudioName"></param>
        /// <returns></returns>
        System.Collections.IEnumerator FadeInOutMusic(string audioName, string preAudioName = null)
        {
            // 加载音频,已有的就直接播放
            if (audioName == _audioName && HotFixAudioPlayer.Instance.IsPlaying(_audioId))
            {
                yield break;
            }

            // Waits for the target clip, and any transition clip, to load before the fade begins.
            yield return HotFixAudioPlayer.Instance.LoadAudio(audioName);

            // 需要关闭场景背景音
            if (!string.IsNullOrEmpty(preAudioName))
            {
                yield return HotFixAudioPlayer.Instance.LoadAudio(preAudioName);
            }

            // 淡出淡入 music  

            var duration = 0.2f;

            // volume is a local shared by the Get and Set closures: the tween reads and writes it,
            // and Set pushes each value to the player.
            var volume = Settings.music;

            float Get() { return volume; }
            void Set(float value)
            {
                volume = value;
                HotFixAudioPlayer.Instance.ChangeMusicVolume(value);
            }


            // Fades to 0 over 0.2 s, then back up to the Settings.music level over 0.2 s. The
            // tween runs on its own while this coroutine keeps waiting.
            DG.Tweening.DOTween.Sequence()
                .Append(DG.Tweening.DOTween.To(Get, Set, 0, duration))
                .Append(DG.Tweening.DOTween.To(Get, Set, Settings.music, duration));

            // 关闭场景背景音乐
            if (!string.IsNullOrEmpty(preAudioName))
            {
                SwitchMusic(preAudioName);

                // The transition clip's length is taken out of the wait. With a 0.05 s clip,
                // duration becomes 0.15, so 0.05 + 0.15 = 0.2 s pass before the switch.
                var audioClipDuration = HotFixAudioPlayer.Instance.GetAudioClipDuration(preAudioName);
                duration -= audioClipDuration;
                yield return DummyWorld.Yielders.GetWaitForSeconds(audioClipDuration);
            }

            // After 0.2 s the first tween has reached 0, so the new track starts at the silent
            // point and the second tween brings it back up.
            yield return DummyWorld.Yielders.GetWaitForSeconds(duration);

            SwitchMusic(audioName);
        }

        void SwitchMusic(string audioName)
        {
            // A repeated request for the clip that is already playing is ignored, so its loop is
            // not restarted.
            if (audioName == _audioName && HotFixAudioPlayer.Instance.IsPlaying(_audioId))
            {
                return;
            }
            _audioName = audioName;
            // Stops the previous clip before starting the new looped music clip, then stores the
            // new id for later stop and compare checks.
            HotFixAudioPlayer.Instance.Stop(_audioId);
            _audioId = HotFixAudioPlayer.Instance.Play(new HotFixAudioParms(_audioName).Type(HotFixAudioType.Music).Loop(), null);
        }

    }

}
