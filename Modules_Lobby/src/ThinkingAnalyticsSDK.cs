/*
 * Wraps the ThinkingAnalytics API for the lobby. Init subscribes ReportEvent to a string-keyed
 * EventCenter event so other code can report through it. Login calibrates the clock, sets super
 * properties, logs in with the user id and uploads set-once user properties. The Track helpers
 * build property dictionaries keyed by ThinkingAnalyticsProperty names. A static in-memory flag,
 * set by the opt-in, opt-out and enable methods, gates the Track calls made from this class.
 */
using System.Collections.Generic;
using ValleZo;
using ThinkingAnalytics;
using UnityEngine;
using Modules_Lobby;
using System;
using DG.Tweening;

namespace Modules_Lobby
{
    /// <summary>
    /// Supplies dynamic super properties; it returns a new empty dictionary on each call, so events
    /// gain no extra properties from it.
    /// </summary>
    public class DynamicProp : IDynamicSuperProperties
    {
        public Dictionary<string, object> GetDynamicSuperProperties()
        {
            return new Dictionary<string, object>();
        }
    }

    public class ThinkingAnalyticsSDK
    {
        /// <summary>
        /// Checked only before Track calls here; it does not stop Login, Logout or property
        /// uploads.
        /// </summary>
        private static bool _isEnable = true;

        public static void Init()
        {
            // The event name is the literal string shown, so publishers must raise that exact
            // string; their payloads reach ReportEvent.
            EventCenter.AddListener("EventNames.ReportTaEvent", ReportEvent);
        }

        /// <summary>
        /// 是调用时设置的状态，并非持久化存储
        /// </summary>
        public static void OptOutTracking()
        {
            _isEnable = false;
            ThinkingAnalyticsAPI.OptOutTracking("");
        }

        public static void OptInTracking()
        {
            _isEnable = true;
            ThinkingAnalyticsAPI.OptInTracking("");
        }

        /// <summary>
        /// 是调用时设置的状态，并非持久化存储
        /// </summary>
        public static void EnableTracking(bool isEnable)
        {
            _isEnable = isEnable;
            ThinkingAnalyticsAPI.EnableTracking(isEnable, "");
        }

        /// <summary>
        /// 开启所有事件的自动采集功能， 用于采集Terminated退出，Android启动也上报appStart
        /// </summary>
        public static void EnableAutoTrack()
        {
            ThinkingAnalyticsAPI.EnableAutoTrack(AUTO_TRACK_EVENTS.ALL, "");
        }

        /// <summary>
        /// 获取Android id
        /// </summary>
        /// <returns>Android id</returns>
        public static string GetDistinctId()
        {
            // Any exception from the SDK is logged and swallowed, and null is normalized, so
            // callers get a non-null string, empty on failure.
            string androidAid = "";
            try
            {
                androidAid = ThinkingAnalyticsAPI.GetDistinctId("");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            if (string.IsNullOrEmpty(androidAid))
            {
                androidAid = "";
            }

            return androidAid;
        }

        public static void SetSuperProperties()
        {
            // Registers the Adjust id as a super property so later events carry it.
            Dictionary<string, object> dict = new Dictionary<string, object>() {
                {ThinkingAnalyticsProperty.AdjustId, AdjustSDK.GetAdjustId()}
            };
            ThinkingAnalyticsAPI.SetSuperProperties(dict, "");
        }

        public static void SetDynamicSuperProperties()
        {
            ThinkingAnalyticsAPI.SetDynamicSuperProperties(new DynamicProp(), "");
        }

        /// <summary>
        /// 立即上传用户关键信息
        /// </summary>
        public static void UserSetOnce()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>()
            {
                {ThinkingAnalyticsProperty.BundleId, NativeInterface.GetAppPackageName()},
            };
            ThinkingAnalyticsAPI.UserSetOnce(dict, "");
        }

        public static void Login()
        {
            // backendTime is multiplied by 1000 before calibration, e.g. 1500 becomes 1500000;
            // zero or a negative value skips calibration.
            if (Global.user.backendTime > 0)
            {
                ThinkingAnalyticsAPI.CalibrateTime(Global.user.backendTime * 1000);
            }
            SetSuperProperties();
            ThinkingAnalyticsAPI.Login(StringUtils.ToString(Global.user.uid), "");
            UserSetOnce();
        }

        public static void Logout()
        {
            ThinkingAnalyticsAPI.Logout("");
        }

        /// <summary>
        /// 当前登录用户上报事件
        /// </summary>
        /// <param name="data">事件信息</param>
        public static void ReportEvent(object data)
        {
            // A dictionary is sent only when it holds the event_name key. That key is removed from
            // the caller's own dictionary before tracking, so the call changes it. A string is
            // sent as an event name with no properties, and any other payload is ignored.
            if (data is Dictionary<string, object>)
            {
                Dictionary<string, object> property = data as Dictionary<string, object>;
                if (property.ContainsKey(ThinkingAnalyticsProperty.EventName))
                {
                    string eventName = StringUtils.ToString(property[ThinkingAnalyticsProperty.EventName]);
                    property.Remove(ThinkingAnalyticsProperty.EventName);
                    TrackEvent(eventName, property);
                }
            }
            else if (data is string)
            {
                string eventName = StringUtils.ToString(data);
                TrackEvent(eventName);
            }
        }

        public static void TrackNewDevice()
        {
            string adjustId = AdjustSDK.GetAdjustId();
            string deviceId = ThinkingAnalyticsAPI.GetDeviceId();
            var properties = new Dictionary<string, object>()
            {
                {ThinkingAnalyticsProperty.AdjustId, adjustId},
            };
            // The device id is passed as the event's first-check id, so the first-event check is
            // keyed per device.
            var firstEvent = new TDFirstEvent(ThinkingAnalyticsEvent.NewDevice, properties);
            firstEvent.SetFirstCheckId(deviceId);
            if (_isEnable)
            {
                ThinkingAnalyticsAPI.Track(firstEvent, "");
            }
        }

        /// <summary>
        /// 点击商品
        /// </summary>
        public static void TrackClickProduct(string scene, string productId, string channel, int price)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>()
            {
                {ThinkingAnalyticsProperty.Channel, scene},
                {ThinkingAnalyticsProperty.ItemId, productId},
                {ThinkingAnalyticsProperty.PaymentMethod, channel},
                {ThinkingAnalyticsProperty.PaymentAmount, price},
            };
            TrackEvent(ThinkingAnalyticsEvent.ClickProduct, dict);
        }

        /// <summary>
        /// 下单购买
        /// </summary>
        public static void TrackOrderInit(string scene, string productId, int price, string currency, string channel,
            string orderId = "", int orderState = 0, string errorMsg = "", bool isFirstRecharge = false)
        {
            // All fields are sent even at their defaults, so an order with no id or error still
            // reports empty strings, state 0 and false for first recharge.
            Dictionary<string, object> dict = new Dictionary<string, object>()
            {
                {ThinkingAnalyticsProperty.Channel, scene},
                {ThinkingAnalyticsProperty.ItemId, productId},
                {ThinkingAnalyticsProperty.OrderId, orderId},
                {ThinkingAnalyticsProperty.Currency, currency},
                {ThinkingAnalyticsProperty.PaymentMethod, channel},
                {ThinkingAnalyticsProperty.PaymentAmount, price},
                {ThinkingAnalyticsProperty.ErrorMsg, errorMsg},
                {ThinkingAnalyticsProperty.CallbackStatusReceived, orderState},
                {ThinkingAnalyticsProperty.IsFirstRecharge, isFirstRecharge},
            };
            TrackEvent(ThinkingAnalyticsEvent.OrderInit, dict);
        }

        /// <summary>
        /// 自定义事件埋点
        /// </summary>
        /// <param name="eventName">事件名</param>
        /// <param name="properties">事件属性, 有key限定规则，详见技术接入文档</param>
        public static void TrackEvent(string eventName, Dictionary<string, object> properties)
        {
            // Events are dropped silently while tracking is disabled through this class.
            if (_isEnable)
            {
                ThinkingAnalyticsAPI.Track(eventName, properties, "");
            }
        }

        /// <summary>
        /// 自定义事件埋点
        /// </summary>
        /// <param name="eventName">事件名</param>
        public static void TrackEvent(string eventName)
        {
            if (_isEnable)
            {
                ThinkingAnalyticsAPI.Track(eventName, "");
            }
        }
    }
}
