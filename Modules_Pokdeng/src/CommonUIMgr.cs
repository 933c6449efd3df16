/*
 * Static entry points that open or close shared UI panels by raising CommonUIEvent events on
 * EventCenter with a payload, and the panels' listeners do the rest. The overloads that take plain
 * arguments build the data object and forward it to the overload that raises the event.
 */
using System;
using ValleZo;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.Events;

namespace Modules_Pokdeng
{
    public class CommonUIMgr
    {
        public static void ShowDialogNormal(string content, Action confirmCallback = null, Action cancelCallback = null)
        {
            UIDialogNormalData uiData = new UIDialogNormalData(content, confirmCallback, cancelCallback);
            ShowDialogNormal(uiData);
        }

        public static void ShowDialogNormal(string content, bool isOnlyConfirmBtn, Action confirmCallback = null)
        {
            UIDialogNormalData uiData = new UIDialogNormalData(content, isOnlyConfirmBtn, confirmCallback);
            ShowDialogNormal(uiData);
        }

        public static void ShowDialogNormal(UIDialogNormalData data)
        {
            EventCenter.Invoke(CommonUIEvent.OPEN_DIALOG_NORMAL, data);
        }

        /// <summary>
        /// By default the tip stays for two seconds and then hides itself; the last TopTipData
        /// argument is null.
        /// </summary>
        public static void ShowTopTip(string message, float staytime = 2.0f, bool autoHide = true)
        {
            TopTipData data = new TopTipData(message, staytime, autoHide, null);
            ShowTopTip(data);
        }

        public static void ShowTopTip(TopTipData data)
        {
            EventCenter.Invoke(CommonUIEvent.OPEN_TOP_TIP, data);
        }

        public static void ShowPayment(PaymentOpenData data)
        {
            EventCenter.Invoke(CommonUIEvent.OPEN_PAYMENT, data);
        }

        public static void ShowSetting()
        {
            // The settings event carries true as its payload instead of a data object.
            EventCenter.Invoke(CommonUIEvent.OPEN_SETTING, true);
        }

        public static void ShowRoomProfile(RoomProfileOpenData data)
        {
            EventCenter.Invoke(CommonUIEvent.OPEN_ROOM_PROFILE, data);
        }

        public static void ShowRoomChat(UIRoomChatData data)
        {
            EventCenter.Invoke(CommonUIEvent.OPEN_ROOM_CHAT, data);
        }

        public static void CloseRoomChat()
        {
            // Closing needs no data, so the payload is null.
            EventCenter.Invoke(CommonUIEvent.CLOSE_ROOM_CHAT, null);
        }
    }
}
