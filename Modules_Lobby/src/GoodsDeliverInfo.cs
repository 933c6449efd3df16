/*
 * Client-side requests for delivering physical rewards: they submit and fetch a delivery address
 * or a top-up phone number, and they provide status and reward-type checks that decide which UI to
 * show. Each submit or fetch has two entry overloads, one keyed by a delivery id and one by an
 * order id with its source. These overloads only seed a WWWForm with those keys and pass it to a
 * shared form-based method. That method appends the payload fields, sets the endpoint and a
 * callback keyed on the return code, then raises the HttpPost event with the HTTPReqData, so the
 * call returns before any response arrives.
 */
using DummyWorld;
using LitJson;
using UnityEngine;

namespace Modules_Lobby {
    public class GoodsDeliverInfo {
        public static void SubmitReceiptInfo(string deliverId, GoodsDeliverReceiptInfo data,
            System.Action succeCallback = null,System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("deliverId", deliverId);
            SubmitReceiptInfo(form, data, succeCallback, failCallback);
        }

        public static void SubmitReceiptInfo(string orderId, GoodsDeliverOrderSrc orderSrc, GoodsDeliverReceiptInfo data,
            System.Action succeCallback = null, System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("orderId", orderId);
            // The enum is sent by its member name through ToString, not by its numeric value.
            form.AddField("orderSrc", orderSrc.ToString());
            SubmitReceiptInfo(form, data, succeCallback, failCallback);
        }

        /// <summary>
        /// Appends the six address fields to the caller's form, so the form carries them from then
        /// on and belongs to this request.
        /// </summary>
        static void SubmitReceiptInfo(WWWForm form, GoodsDeliverReceiptInfo data,
            System.Action succeCallback = null, System.Action failCallback = null) {
            HTTPReqData req = new HTTPReqData();
            req.url = "deliver/setReceiptInfo";
            form.AddField("receiverName", data.receiverName);
            form.AddField("phone", data.phone);
            form.AddField("palace", data.palace);
            form.AddField("city", data.city);
            form.AddField("postcode", data.postcode);
            form.AddField("detailAddress", data.detailAddress);
            req.wwwForm = form;
            // Only retCode 0 counts as success; any other code reaches the fail callback with no
            // details, and the response body is not read on either path.
            req.callback = (retCode, jsonData) => {
                if (retCode == 0) {
                    succeCallback?.Invoke();
                    // Runs after the success callback. data is serialized only at this point, so
                    // the cached JSON reflects the object as it is when the response arrives, not
                    // as it was when the form was built.
                    RemoteCacheInfo.ReqCacheUpdate("GOODS_DELIVER_RECEIPT_INFO", JsonMapper.ToJson(data));
                } else {
                    failCallback?.Invoke();
                }
            };
            // Only raises the event; both callbacks run later, from whatever handles it.
            EventCenter.Invoke("EventNames.HttpPost", req);
        }


        public static void ReqReceiptInfo(string deliverId,
            System.Action<GoodsDeliverReceiptInfo> succeCallback = null, System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("deliverId", deliverId);
            ReqReceiptInfo(form, succeCallback, failCallback);
        }

        public static void ReqReceiptInfo(string orderId, GoodsDeliverOrderSrc orderSrc, 
            System.Action<GoodsDeliverReceiptInfo> succeCallback = null, System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("orderId", orderId);
            form.AddField("orderSrc", orderSrc.ToString());
            ReqReceiptInfo(form, succeCallback, failCallback);
        }

        static void ReqReceiptInfo(WWWForm form,
            System.Action<GoodsDeliverReceiptInfo> succeCallback = null, System.Action failCallback = null) {
            HTTPReqData req = new HTTPReqData();
            req.url = "deliver/getReceiptInfo";
            req.wwwForm = form;
            req.callback = (retCode, jsonData) => {
                if (retCode == 0) {
                    // The payload sits under the info key as JSON text and is deserialized by
                    // LitJson into a new object; reads write nothing to the cache, unlike the
                    // submit path.
                    var info = JsonMapper.ToObject<GoodsDeliverReceiptInfo>(StringUtils.ToString(jsonData["info"], ""));
                    succeCallback?.Invoke(info);
                } else {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", req);
        }

        public static void SubmitReceiptPhone(string deliverId, GoodsDeliverReceiptPhone data,
            System.Action succeCallback = null, System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("deliverId", deliverId);
            SubmitReceiptPhone(form, data, succeCallback, failCallback);
        }

        public static void SubmitReceiptPhone(string orderId, GoodsDeliverOrderSrc orderSrc, GoodsDeliverReceiptPhone data,
            System.Action succeCallback = null, System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("orderId", orderId);
            form.AddField("orderSrc", orderSrc.ToString());
            SubmitReceiptPhone(form, data, succeCallback, failCallback);
        }

        /// <summary>
        /// Same flow as the address submit, but it posts the phone number and ISP to the phone
        /// endpoint and caches under its own key. Unlike the other form-based methods it is public,
        /// so a caller may pass a form that already carries its own identifying keys.
        /// </summary>
        public static void SubmitReceiptPhone(WWWForm form, GoodsDeliverReceiptPhone data,
            System.Action succeCallback = null, System.Action failCallback = null) {
            HTTPReqData req = new HTTPReqData();
            req.url = "deliver/setPhone";
            form.AddField("phone", data.phone);
            form.AddField("ISP", data.ISP);
            req.wwwForm = form;
            req.callback = (retCode, jsonData) => {
                if (retCode == 0) {
                    succeCallback?.Invoke();
                    RemoteCacheInfo.ReqCacheUpdate("GOODS_DELIVER_RECEIPT_PHONE", JsonMapper.ToJson(data));
                } else {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", req);
        }


        public static void ReqReceiptPhone(string deliverId,
            System.Action<GoodsDeliverReceiptPhone> succeCallback = null, System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("deliverId", deliverId);
            ReqReceiptPhone(form, succeCallback, failCallback);
        }

        public static void ReqReceiptPhone(string orderId, GoodsDeliverOrderSrc orderSrc, 
            System.Action<GoodsDeliverReceiptPhone> succeCallback = null, System.Action failCallback = null) {
            WWWForm form = new WWWForm();
            form.AddField("orderId", orderId);
            form.AddField("orderSrc", orderSrc.ToString());
            ReqReceiptPhone(form, succeCallback, failCallback);
        }

        static void ReqReceiptPhone(WWWForm form,
            System.Action<GoodsDeliverReceiptPhone> succeCallback = null, System.Action failCallback = null) {
            HTTPReqData req = new HTTPReqData();
            req.url = "deliver/getPhone";
            req.wwwForm = form;
            req.callback = (retCode, jsonData) => {
                if (retCode == 0) {
                    var info = JsonMapper.ToObject<GoodsDeliverReceiptPhone>(StringUtils.ToString(jsonData["info"], ""));
                    succeCallback?.Invoke(info);
                } else {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", req);
        }

        /// <summary>
        /// Each status predicate is a plain equality test against one or two statuses, so a new
        /// status must be added to whichever of them should include it.
        /// </summary>
        public static bool WaitReward(GoodsDeliverStatus status) {
            return status == GoodsDeliverStatus.common_wait;
        }

        public static bool WaitFillInfo(GoodsDeliverStatus status) {
            return status == GoodsDeliverStatus.phoneCard_waitPhone || status == GoodsDeliverStatus.goods_waitContact;
        }

        public static bool WaitShip(GoodsDeliverStatus status) {
            return status == GoodsDeliverStatus.phoneCard_waitShip || status == GoodsDeliverStatus.goods_waitShip;
        }

        public static bool CanLookUp(GoodsDeliverStatus status) {
            return status == GoodsDeliverStatus.card_waitShip || status == GoodsDeliverStatus.card_ok;
        }

        public static bool IsClose(GoodsDeliverStatus status) {
            return status == GoodsDeliverStatus.phoneCard_close;
        }

        public static bool IsHandBack(GoodsDeliverStatus status) {
            return status == GoodsDeliverStatus.phoneCard_back;
        }

        /// <summary>
        /// Checks the same six types as GoodsRewardItem.IsGameProp; the two lists must be kept in
        /// step.
        /// </summary>
        public static bool IsGameProp(int typ) {
            return typ == (int)GoodsRewardType.chips || typ == (int)GoodsRewardType.gem || typ == (int)GoodsRewardType.foca
                || typ == (int)GoodsRewardType.magic || typ == (int)GoodsRewardType.luckyStar || typ == (int)GoodsRewardType.crystal;
        }

        /// <summary>
        /// Picks the follow-up window by reward type: a phone card opens the phone editor, goods
        /// open the address editor and a card opens the delivery window. Any other type, including
        /// the in-game ones, opens nothing.
        /// </summary>
        public static void GetGoodsRewardOpenWindow(UIGoodsDeliverData data) {
          if (data.reward.typ == (int)GoodsRewardType.phoneCard) {
                UIDeliverEditPhone.Instance.Open(data);
            } else if (data.reward.typ == (int)GoodsRewardType.goods) {
                UIDeliverEditAddress.Instance.Open(data);
            } else if (data.reward.typ == (int)GoodsRewardType.card) {
                UIGoodsDeliver.Instance.Open(data);
            }
        }
    }

  
}
