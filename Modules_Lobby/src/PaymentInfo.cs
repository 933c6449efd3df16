/*
 * Wraps the lobby's payment server calls and the Google Play purchase delivery loop in one
 * singleton. Every server request is built as an HTTPReqData and sent by raising the
 * "EventNames.HttpPost" event, with a callback that treats retCode 0 as success and anything else
 * as failure. Channel lists and per-channel goods lists are kept in memory, and the raw reply text
 * is compared with the last one so an unchanged reply is not parsed again. Buy routes a purchase
 * by pay type to Google Play, Apple, or one of the server-backed SMS, wallet, card or bank flows.
 * Google Play deliveries arrive through an event that AddEvents subscribes, are matched against
 * the current user, and are sent to the server and retried once a second until they succeed or
 * reach the retry limit, after which the purchase is consumed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DummyWorld;
using System;
using LitJson;
using UnityEngine.Events;

namespace Modules_Lobby
{
	public class PaymentInfo : Singleton<PaymentInfo> {
        /// <summary>
        /// Goods ids from the last "pay/goods_ids" reply; QueryGooglePaymentIventory removes items
        /// from this same list while splitting it into batches.
        /// </summary>
        private List<string> _googleGoodsList;
        /// <summary>
        /// Largest number of goods ids sent in one inventory query.
        /// </summary>
        private int ONCE_QUERY_MAX_NUM = 20;

        /// <summary>
        /// Channel list parsed from the last "pay/channels" reply whose text differed from the one
        /// before; callers receive this list itself.
        /// </summary>
        private List<PaymentChannelData> _paymentChannelListCache;
        /// <summary>
        /// Chips goods info per channel name, filled by CachePaymentGoodsInfoByChannel and served
        /// from here only while chipsGoodsLoadTime is today.
        /// </summary>
        private Dictionary<string, PaymentChannelGoodsInfo> _PaymentChannelGoodsChipsList = new Dictionary<string, PaymentChannelGoodsInfo>();
        private Dictionary<string, PaymentChannelGoodsInfo> _PaymentChannelGoodsGemList = new Dictionary<string, PaymentChannelGoodsInfo>();
        /// <summary>
        /// Raw "info" text of the last channel reply, compared with each new reply to skip parsing
        /// when nothing changed.
        /// </summary>
        private string _paymentChannelStrCache;
        /// <summary>
        /// Raw "infos" text of the last goods reply per goods type; it is keyed by type only, since
        /// one reply carries the goods of every channel for that type.
        /// </summary>
        private Dictionary<PaymentGoodsType, string> _paymentCacheStringList = new Dictionary<PaymentGoodsType, string>();



        /// <summary>
        /// Pay type codes that Buy sends to the bank payment page; CheckIsBankChannel matches
        /// against exactly these five.
        /// </summary>
        private List<string> _bankChannelList = new List<string>()
        {
            "bay",
            "bbl",
            "ktb",
            "scb",
            "kbank",
        };

        /// <summary>
        /// Purchase being delivered; the retry coroutine resends this field, and when it is null a
        /// failed reply consumes the purchase instead of retrying.
        /// </summary>
        private JsonData _googlePlayDeliverJsonData;
        private int _googlePlayDeliverResetCount = 0;
        /// <summary>
        /// With a limit of 10, the first request plus 10 retries are sent: after each failure the
        /// count goes 1, 2 … 10, and the failure seen with the count at 10 consumes the purchase.
        /// </summary>
        private int _googlePlayDeliverMaxResetCount = 10;
        private Coroutine _resetGooglePlayDeliverHandle = null;

        /// <summary>
        /// Google Play deliveries only reach OnGooglePlayDeliverCallback after this is called;
        /// RemoveEvents must pass the same handler to detach it.
        /// </summary>
        public void AddEvents() {
            EventCenter.AddListener("EventNames.GooglePlayDeliverCallback", OnGooglePlayDeliverCallback);
        }

        public void RemoveEvents() {
            EventCenter.RemoveListener("EventNames.GooglePlayDeliverCallback", OnGooglePlayDeliverCallback);
        }

        /// <summary>
        /// 预加载支付列表
        /// </summary>
		public void PreLoadData() {
            // Both calls pass no callbacks, so they only fill the caches ahead of the payment
            // screen.
            GetPaymentChannelData();
            GetPaymentGoodsListByChannelTypeAndGoodsType("GooglePlay", PaymentGoodsType.Chips);
		}

        /// <summary>
        /// 获取 渠道支付信息 如果缓存有了  则先返回缓存  再网络获取
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
		public void GetPaymentChannelData( Action<List<PaymentChannelData>> succeCallback = null, Action failCallback = null ) {
            // With a non-empty cache the success callback can run twice: now with the cached list,
            // and again from the request if the reply text has changed.
            if (_paymentChannelListCache != null && _paymentChannelListCache.Count > 0) {
                succeCallback?.Invoke(_paymentChannelListCache);
            }
            RequestPaymentChannel(succeCallback, failCallback);
        }

        private void RequestPaymentChannel(Action<List<PaymentChannelData>> succeCallback = null, Action failCallback = null) {
            HTTPReqData data = new HTTPReqData();
            data.url = "pay/channels";
            data.wwwForm = new WWWForm();
            data.callback = (retCode, agr) => {
                if (retCode == 0) {
                    // An unchanged reply returns without invoking either callback; when the cached
                    // list is non-empty the caller has already received it from
                    // GetPaymentChannelData.
                    if (!string.IsNullOrEmpty(_paymentChannelStrCache) && _paymentChannelStrCache == StringUtils.ToString(agr["info"])) return;

                    _paymentChannelStrCache = StringUtils.ToString(agr["info"]);
                    _paymentChannelListCache = JsonMapper.ToObject<List<PaymentChannelData>>(StringUtils.ToString(agr["info"]["channels"]));
                    succeCallback?.Invoke(_paymentChannelListCache);
                }
                else {
                    failCallback?.Invoke();
                }
            };

            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 根据 支付channelType 商品类型 获取 商品列表   如果缓存有  则不再网络获取
        /// </summary>
        /// <param name="channelType"></param>
        /// <param name="goodsType"></param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
		public void GetPaymentGoodsListByChannelTypeAndGoodsType( string channelType, PaymentGoodsType goodsType, Action<PaymentChannelGoodsInfo> succeCallback = null, Action failCallback = null ) {

            // A cached entry is used only when the channel is present and its type's load time
            // falls today; otherwise the goods list is requested again.
            if (goodsType == PaymentGoodsType.Chips && _PaymentChannelGoodsChipsList.ContainsKey(channelType) && DateTimeUtils.IsToday(chipsGoodsLoadTime)) {
                succeCallback?.Invoke(_PaymentChannelGoodsChipsList[channelType]);
            }
            else if (goodsType == PaymentGoodsType.Gem && _PaymentChannelGoodsGemList.ContainsKey(channelType) && DateTimeUtils.IsToday(gemGoodsLoadTime)) {
                succeCallback?.Invoke(_PaymentChannelGoodsGemList[channelType]);
            }
            else  
                RequestPaymentGoodsListByGoodsType(channelType, goodsType, succeCallback, failCallback);
		}

        /// <summary>
        /// 根据 商品类型 筹码或金币  获取筹码商品比价列表
        /// </summary>
        /// <param name="goodsType"></param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        private void RequestPaymentGoodsListByGoodsType(string channelType, PaymentGoodsType goodsType, Action<PaymentChannelGoodsInfo> succeCallback = null, Action failCallback = null ) {			
			HTTPReqData data = new HTTPReqData();
			// Only Chips goes to "pay/chips_info"; every other goods type uses "pay/gem_info".
			data.url = goodsType == PaymentGoodsType.Chips ? "pay/chips_info" : "pay/gem_info";
            data.wwwForm = new WWWForm();
            data.callback = (retCode, agr) => {
				if (retCode == 0) {
					// When the reply carries enableLocalPay it is stored on the user and the lobby
					// buttons are refreshed, before any goods handling.
					if (!string.IsNullOrEmpty(StringUtils.ToString(agr["enableLocalPay"]))) {
						Global.user.enableLocalPay = StringUtils.ToInt(agr["enableLocalPay"]);
						EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyBtns");
					}
					if (goodsType == PaymentGoodsType.Chips) {
						// The load time is set on every successful reply, and it drives the today
						// check in GetPaymentGoodsListByChannelTypeAndGoodsType.
						chipsGoodsLoadTime = DateTimeUtils.GetTimeStamp();
					}
					else if (goodsType == PaymentGoodsType.Gem) {
						gemGoodsLoadTime = DateTimeUtils.GetTimeStamp();
					}
					// Same "infos" text as the last reply for this goods type: nothing is
					// re-parsed, and the cached entry is returned.
					if (_paymentCacheStringList.ContainsKey(goodsType) && _paymentCacheStringList[goodsType] == StringUtils.ToString(agr["infos"])) {
						var cachedDic = goodsType == PaymentGoodsType.Chips ? _PaymentChannelGoodsChipsList : _PaymentChannelGoodsGemList;
						succeCallback?.Invoke(cachedDic.ContainsKey(channelType) ? cachedDic[channelType] : null);
						return;
					}

					//缓存  防止  重新请求 无更新的数据   同时返回缓存数据
					if (_paymentCacheStringList.ContainsKey(goodsType)) {
						_paymentCacheStringList[goodsType] = StringUtils.ToString(agr["infos"]);
					}
					else {
						_paymentCacheStringList.Add(goodsType, StringUtils.ToString(agr["infos"]));
					}

					// All channels in the reply are cached, not only the requested one, so later
					// calls for other channels of this type can be served from memory.
					List<PaymentChannelGoodsInfo> infoList = JsonMapper.ToObject<List<PaymentChannelGoodsInfo>>(StringUtils.ToString(agr["infos"]));
					PaymentChannelGoodsInfo goodsData = CachePaymentGoodsInfoByChannel(infoList, channelType, goodsType);
					succeCallback?.Invoke(goodsData);
				}
				else {
					failCallback?.Invoke();
				}
			};

			EventCenter.Invoke("EventNames.HttpPost", data);
		}

        private PaymentChannelGoodsInfo CachePaymentGoodsInfoByChannel( List<PaymentChannelGoodsInfo> agr, string channelType, PaymentGoodsType goodsType ) {
            // Each item overwrites any entry with the same channel key, so if a reply lists a
            // channel twice the later item is kept.
            var dic = goodsType == PaymentGoodsType.Chips ? _PaymentChannelGoodsChipsList : _PaymentChannelGoodsGemList;

            foreach (var item in agr) {
                if (dic.ContainsKey(item.channel)) {
                    dic[item.channel] = item;
                }
                else {
                    dic.Add(item.channel, item);
                }
            }

            if (dic.ContainsKey(channelType)) {
                return dic[channelType];
            }
            else {
                // Reached only when the requested channel is missing from the reply; the indexer
                // throws KeyNotFoundException.
                return goodsType == PaymentGoodsType.Chips ? _PaymentChannelGoodsChipsList[channelType] : _PaymentChannelGoodsGemList[channelType];
            }
        }

        /// <summary>
        /// 获取充值记录
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
		public void RequestPaymentHistoryOrderData( Action<List<PaymentHistoryOrderData>> succeCallback = null, Action failCallback = null ) {
			HTTPReqData data = new HTTPReqData();
			data.url = "pay/history_order";
            data.wwwForm = new WWWForm();
            data.callback = (retCode, agr) => {
				if (retCode == 0) {
					// The "info.list" array of the reply is mapped into history rows and handed to
					// the caller; a non-zero retCode only invokes failCallback.
					List<PaymentHistoryOrderData> remBankListData = JsonMapper.ToObject<List<PaymentHistoryOrderData>>(StringUtils.ToString(agr["info"]["list"]));
					succeCallback?.Invoke(remBankListData);
				}
				else {
					failCallback?.Invoke();
				}
			};

			EventCenter.Invoke("EventNames.HttpPost", data);
		}

        /// <summary>
        /// 请求所有支持的商品列表
        /// </summary>
        public void RequestAllGoodsIdList() {
            CDebug.Log("[PaymentInfo RequestAllGoodsIdList]");
            HTTPReqData data = new HTTPReqData();
            data.url = "pay/goods_ids";
            data.wwwForm = new WWWForm();
            // The reply handler stores the ids and starts the Google Play inventory query; nothing
            // is done on failure.
            data.callback = OnRequestAllGoodsIdCallback;

            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        private void OnRequestAllGoodsIdCallback( int retCode, LitJson.JsonData json ) {
            if (retCode == 0) {
                //request success
                _googleGoodsList = JsonMapper.ToObject<List<string>>(json["info"]["goodsIds"].ToString());
                QueryGooglePaymentIventory(_googleGoodsList);
            }
        }

        private void QueryGooglePaymentIventory( List<string> goodsList ) {
            List<string> firstPart = new List<string>();
            // With more than 20 ids, indices 20 down to 1 are moved into firstPart and the rest is
            // queried first by recursion; for 45 ids this queries 5, then 20, then 20.
            if (goodsList.Count > ONCE_QUERY_MAX_NUM) {
                for (int i = ONCE_QUERY_MAX_NUM; i > 0; i--) {
                    if (goodsList[i] != null) {
                        firstPart.Add(goodsList[i]);
                        goodsList.RemoveAt(i);
                    }
                }

                QueryGooglePaymentIventory(goodsList);
            }
            else {
                firstPart = goodsList;
            }


            // The batch goes to GooglePayManager as one comma-joined string.
            string queryCoogleStr = string.Join(",", firstPart.ToArray());
            CDebug.Log("[QueryGooglePaymentIventory] queryCoogleStr = {0}", queryCoogleStr);
            GooglePayManager.QueryIventory(queryCoogleStr);
        }

        /// <summary>
        /// google play购买成功传递的信息
        /// </summary>
        /// <param name="agr"></param>
		public void OnGooglePlayDeliverCallback( object agr ) {
            string dataStr = StringUtils.ToString(agr);
            // The delivery is handled only if its text is non-empty and CheckIsCurrentUserForGP
            // finds the current user's uid in it; otherwise it is dropped.
            if (string.IsNullOrEmpty(dataStr))
                return;
            
            if (CheckIsCurrentUserForGP(dataStr)) {
                // Stored in the field so every retry resends the same purchase.
                _googlePlayDeliverJsonData = JsonMapper.ToObject(dataStr);

                CDebug.Log("[OnGooglePlayDeliverCallback] jsonData = {0}", _googlePlayDeliverJsonData);

                GooglePlayDeliver(_googlePlayDeliverJsonData);
            }
        }

        private bool CheckIsCurrentUserForGP( string dataStr ) {
            // Matched as a substring of the raw delivery text, not against a parsed field.
            var findStr = "uid=" + Global.user.uid;

            CDebug.Log("[CheckIsCurrentUserForGP] dataStr = {0}", dataStr);
            CDebug.Log("[CheckIsCurrentUserForGP] findStr = {0} dataStr.IndexOf(findStr) = {1}", findStr, dataStr.IndexOf(findStr));

            if (!string.IsNullOrEmpty(Global.user.uid.ToString()) && dataStr.IndexOf(findStr) >= 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 回调后台验证信息
        /// </summary>
        /// <param name="agr"></param>
		private void GooglePlayDeliver( LitJson.JsonData agr ) {
            // The "originalJson" value is itself JSON text and is parsed a second time; its
            // purchaseToken, held in sku, is what Consume receives.
            var originalJson = JsonMapper.ToObject(agr["originalJson"].ToString());
            var sku = originalJson["purchaseToken"].ToString();
            WWWForm form = new WWWForm();
            form.AddField("receipt", originalJson.ToString());
            // The receipt sent to the server is the re-serialized originalJson, together with the
            // scene that UIPayment was opened with.
            form.AddField("scene", UIPayment.Instance.enterType);

            CDebug.Log("[GooglePlayDeliver] receipt = {0}", agr["originalJson"]);
            CDebug.Log("[GooglePlayDeliver] signature = {0}", agr["signature"]);
            CDebug.Log("[GooglePlayDeliver] sku = {0}", sku);


            HTTPReqData data = new HTTPReqData();
            data.url = "pay/callback_googleplay";
            data.wwwForm = form;
            data.callback = (retCode, json) => {
                if (retCode == 0 && json != null) {
                    CDebug.Log("[OnRequestGooglePlayDeliverSucce] data = {0} sku = {1}", json.ToString(), sku);

                    // On success the retry counter is reset and the pending purchase cleared
                    // before the purchase is consumed.
                    _googlePlayDeliverResetCount = 0;
                    _googlePlayDeliverJsonData = null;
                    GooglePayManager.Consume(sku);
                }
                else {
                    // A failure consumes the purchase once the retry limit is reached or no
                    // purchase is pending; otherwise it schedules another attempt.
                    if (_googlePlayDeliverResetCount >= _googlePlayDeliverMaxResetCount || _googlePlayDeliverJsonData == null) {
                        GooglePayManager.Consume(sku);
                        _googlePlayDeliverResetCount = 0;
                        _googlePlayDeliverJsonData = null;
                    }
                    else {
                        OnRequestGooglePlayDeliverFail();
                    }
                }
            };

            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// Counts the failure and starts a coroutine that waits one second and then resends the
        /// pending purchase through GooglePlayDeliver.
        /// </summary>
        private void OnRequestGooglePlayDeliverFail() {
            _googlePlayDeliverResetCount++;
            CDebug.Log("[OnRequestGooglePlayDeliverFail] _googlePlayDeliverResetCount = {0}", _googlePlayDeliverResetCount);

            StopResetGooglePlayDeliver();
            CoroutineProxy.Start(ResetGooglePlayDeliver());
        }

        private IEnumerator ResetGooglePlayDeliver() {
            yield return new WaitForSeconds(1f);
            GooglePlayDeliver(_googlePlayDeliverJsonData);
        }

        private void StopResetGooglePlayDeliver() {
            if (_resetGooglePlayDeliverHandle != null) {
                CoroutineProxy.Stop(_resetGooglePlayDeliverHandle);
                _resetGooglePlayDeliverHandle = null;
            }
        }

        /// <summary>
        /// Timestamps of the last successful gem and chips goods replies; they stay 0 until such a
        /// reply arrives.
        /// </summary>
        private long gemGoodsLoadTime;
        private long chipsGoodsLoadTime;

        /// <summary>
        /// 卡商叮当 短信支付 获取短信支付
        /// </summary>
        public void GetMolSmsPayUrl( string paymentId ) {
            // On success the server's shortCode and smsText open the device SMS composer; a failed
            // reply shows nothing.
            WWWForm form = new WWWForm();
            form.AddField("paymentId", paymentId);
            form.AddField("scene", UIPayment.Instance.enterType);

            HTTPReqData data = new HTTPReqData();
            data.url = "pay/recharge_mol_sms";
            data.wwwForm = form;
            data.callback = (retCode, retData) => {
                if (retCode == 0) {
                    var sms = "sms:" + (string)retData["info"]["shortCode"] + "?body=" + (string)retData["info"]["smsText"];
                    DummyWorld.AndroidNative.OpenSMS((string)retData["info"]["shortCode"], (string)retData["info"]["smsText"]);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 卡商叮当 卡马荣
        /// </summary>
        /// <param name="payType"></param>
        /// <param name="pinNo"></param>
        /// <param name="paymentType"></param>
        /// <param name="paymentId"></param>
        public void PayByMolCashCard( string payType, string pinNo, MolCashcardPaymentType paymentType, string paymentId ) {
            // The cash card payment type is sent as its string form; success closes the card input
            // window and failure shows a dialog.
            WWWForm form = new WWWForm();
            form.AddField("paymentType", StringUtils.ToString(paymentType));
            form.AddField("channel", payType);
            form.AddField("pinNo", pinNo);
            form.AddField("paymentId", paymentId);
            form.AddField("scene", UIPayment.Instance.enterType);

            HTTPReqData data = new HTTPReqData();
            data.url = "pay/recharge_mol_cashcard";
            data.wwwForm = form;
            data.callback = (retCode, retData) => {
                if (retCode == 0) {
                    UIPaymentCardInput.Instance.Close();
                }
                else {
                    UIDialogNormalData dialogData = new UIDialogNormalData();
                    if (retData != null) {
                        // The dialog text uses the server's msg, or "-1" as the default value when
                        // none is given.
                        dialogData.content = Language.GetText("Shop.truemoneyFail", StringUtils.ToString(retData["msg"], "-1"));
                    }
                    else {
                        dialogData.content = Language.GetText("Shop.truemoneyFail", true);
                    }

                    dialogData.confirmText = Language.GetText("Common.confirm", true);
                    UIDialogNormal.Show(dialogData);
                }
            };

            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 卡商叮当  true钱包
        /// </summary>
        /// <param name="paymentId"></param>
        public void PayByMolTrueWallet( string paymentId ) {
            // On success the returned paymentUrl opens in the in-app webview; a failed reply shows
            // nothing.
            WWWForm form = new WWWForm();
            form.AddField("paymentId", paymentId);
            form.AddField("scene", UIPayment.Instance.enterType);

            HTTPReqData data = new HTTPReqData();
            data.url = "pay/recharge_mol_wallet";
            data.wwwForm = form;
            data.callback = (retCode, retData) => {
                if (retCode == 0) {
                    OpenWebviewParams agr = new OpenWebviewParams();
                    agr.url = (string)retData["info"]["paymentUrl"];
                    UIWebview.Instance.Open(agr);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 卡商叮当 银行卡支付
        /// </summary>
        /// <param name="paymentId"></param>
        public void PayByMolBank( string paymentId ) {
            // Same flow as PayByMolTrueWallet, posted to the bank endpoint: the returned
            // paymentUrl opens in the webview.
            WWWForm form = new WWWForm();
            form.AddField("paymentId", paymentId);
            form.AddField("scene", UIPayment.Instance.enterType);

            HTTPReqData data = new HTTPReqData();
            data.url = "pay/recharge_mol_bank";
            data.wwwForm = form;
            data.callback = (retCode, retData) => {
                if (retCode == 0) {
                    OpenWebviewParams agr = new OpenWebviewParams();
                    agr.url = (string)retData["info"]["paymentUrl"];
                    UIWebview.Instance.Open(agr);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }


        /// <summary>
        /// 购买方法  根据支付类型区分
        /// </summary>
        /// <param name="payType"></param>
        /// <param name="data"></param>
        /// <param name="goodsType"></param>
        public void Buy( string payType, PaymentGoodsItemData data, PaymentGoodsType goodsType ) {
            CDebug.Log("[PaymentInfo Buy] payType = {0} goodsType = {1}  paymentId = {2}", payType, goodsType, data.paymentId);
            
            // payType decides the flow: a store SDK (Google Play, Apple), SMS, e-wallet page, card number input, or
            // bank page. An unknown type does nothing.
            if (payType == "GooglePlay") {
                CDebug.Log("[PaymentInfo Buy] google pay IsSupport = {0}", GooglePayManager.IsSupport());
                if (!GooglePayManager.IsSupport()) {
                   UITopTip.Show(Language.GetText("Common.notSupportGooglePay", true), null, 2f, true);
                }else{
                    // Google Play receives the goods type as "shopChips" for chips and "shopGem"
                    // for anything else, with the user's uid and scene.
                    var dataType = goodsType == PaymentGoodsType.Chips ? "shopChips" : "shopGem";
                     GooglePayManager.Purchase("", data.paymentId, data.goodsId, Global.user.uid.ToString(), dataType, data.price, data.currency, UIPayment.Instance.enterType);
                }
            }
            else if (payType == "psms") { //短信
                GetMolSmsPayUrl(data.paymentId);
            }
            else if (payType == "truewallet") { //True钱包
                PayByMolTrueWallet(data.paymentId);
            }
            else if (payType == "12call" || payType == "truemoney") { //卡号输入界面
                UIPaymentCardInputData agr = new UIPaymentCardInputData();
                agr.goodsName = Language.GetText("Shop.goodsLabel", data.name);
                // The price line is the formatted price with the currency code appended after the
                // localized label.
                agr.goodsPrice = Language.GetText("Shop.priceLabel", Utils.FormatTHB(data.price)) + data.currency;
                agr.channel = payType;
                // The card input window carries the payment type, and PayByMolCashCard later sends
                // it to the server.
                MolCashcardPaymentType type = goodsType == PaymentGoodsType.Chips ? MolCashcardPaymentType.shopChips : MolCashcardPaymentType.shopGem;
                agr.paymentType = type;
                agr.paymentId = data.paymentId;
                UIPaymentCardInput.Instance.Open(agr);
            }else if (CheckIsBankChannel(payType)) {
				PayByMolBank(data.paymentId);
			}
            else if (payType == "apple") {
                // Apple purchases start with the goods id only; no server request is made here.
                IPhoneNative.StartApplePurchase(data.goodsId);
            }

        }

        public bool CheckIsBankChannel(string type) {
            // Matches exactly and with case, so "KBANK" is not treated as a bank channel.
            foreach (var item in _bankChannelList) {
                if (type == item) {
                    return true;
                }
            }
            return false;
        }

    }
}
