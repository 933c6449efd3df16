/*
 * Wraps the slot room HTTP calls. Each method builds an HTTPReqData with a relative url and a
 * callback, then hands it to the HTTP layer through EventCenter. On retCode 0 the callback reads
 * the response's "info" node into a typed class with LitJson's JsonMapper and passes it to the
 * success callback. Help info is fetched once and kept in a static field for later calls.
 * ClearData cancels the two requests that are posted through the cancellable event.
 */
using System;
using cst;
using DummyWorld;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class RoomSlotInfo : Singleton<RoomSlotInfo>
    {
        /// <summary>
        /// Stays null until the first successful helpInfo response. A failed request leaves it
        /// null, so the next call sends the request again.
        /// </summary>
        private static System.Collections.Generic.List<RoomSlotOddData> s_oddInfoList;
        public static void RequestSlotHelpInfo(Action<System.Collections.Generic.List<RoomSlotOddData>> successCallback = null)
        {
            // Once the list is cached, the callback runs at once with the same list and no request
            // is sent.
            if (s_oddInfoList != null) {
                successCallback?.Invoke(s_oddInfoList);
                return;
            }

            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "slotroom/helpInfo";
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    s_oddInfoList = JsonMapper.ToObject<System.Collections.Generic.List<RoomSlotOddData>>(jsonData["info"]["oddsInfo"].ToString(""));
                    successCallback?.Invoke(s_oddInfoList);
                }
            };
            // This is posted through the non-cancelling event. ClearData cancels only the start
            // and jackpotHistory urls.
            EventCenter.Invoke("EventNames.HTTP_POST_WITHOUT_CANCEL", reqData);
        }

        public static void RequestSlotInfo(Action<RoomSlotData> successCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "slotroom/info";
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    RoomSlotData data = JsonMapper.ToObject<RoomSlotData>(jsonData["info"].ToString(""));
                    successCallback?.Invoke(data);
                }
            };
            EventCenter.Invoke("EventNames.HTTP_POST_WITHOUT_CANCEL", reqData);
        }

        public static void StartRollSlot(long betBlind, int betType, Action<RoomSlotRollData> successCallback = null, Action failCallback = null)
        {
            WWWForm form = new WWWForm();
            // Both values are sent as decimal text in the form body.
            form.AddField("betBlind", betBlind.ToString());
            form.AddField("betType", betType.ToString());

            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "slotroom/start";
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    RoomSlotRollData data = JsonMapper.ToObject<RoomSlotRollData>(jsonData["info"].ToString(""));
                    successCallback?.Invoke(data);
                }
                else if (retCode == 10008)
                {
                    EventCenter.Invoke("CommonUIEvent.OpenTopTip", Language.GetText("Nineke.notEnoughChipsOutOfSeat"));
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static void RequestSlotJackpotHistory(Action<RoomSlotJackpotData> successCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "slotroom/jackpotHistory";
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    RoomSlotJackpotData data = JsonMapper.ToObject<RoomSlotJackpotData>(jsonData["info"].ToString(""));
                    successCallback?.Invoke(data);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public void ClearData()
        {
            // Cancellation is by url, so every pending request to that url is addressed and not
            // one particular call.
            EventCenter.Invoke("EventNames.CancelHttpRequest", "slotroom/start");
            EventCenter.Invoke("EventNames.CancelHttpRequest", "slotroom/jackpotHistory");
        }
    }
}
