/*
 * Runs the small window where a player enters a postal address for a won goods order. Each OnShow
 * clears the six inputs, then fills them either from a cached JSON receipt (for orders waiting for
 * contact details) or from a server request keyed by deliverId, or by orderId plus orderSrc when
 * there is no deliverId. A submit trims and validates every field, sends the receipt, and on
 * success marks the shared UIGoodsDeliverData as waiting to ship before closing. OnClose reads
 * that status and the exchange guide step to decide whether to reopen UIGoodsDeliver or move the
 * guide to step 5_2, so the order of writes before Close matters.
 */
using Foundation.Tasks;
using DummyWorld;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIDeliverEditAddress : UISingletonWindow<UIDeliverEditAddress>
    {
        private InputField _receiverNameInput;
        private InputField _phoneInput;
        private InputField _palaceInput;
        private InputField _postcodeInput;
        private InputField _cityInput;
        private InputField _detailInput;
        private Button _submitBtn;
        private Button _closeBtn;
        private Button _fillInLaterBtn;
        /// <summary>
        /// Display-only text that mirrors the phone input with spaces added by
        /// PhoneInputValueChange; the input field's own text is never rewritten, so validation and
        /// submit see it without those spaces.
        /// </summary>
        private Text _phoneInputText;

        private MiniLoading _miniLoading;
        private ExchangeGuideTipsItem _exchangeGuideTipsItem_4_3;
        /// <summary>
        /// Order being edited, taken from the window param on each OnShow; its status is
        /// overwritten on a successful submit and read again by OnClose.
        /// </summary>
        private UIGoodsDeliverData _data;

        public override WinType WinType => WinType.Small;
        public override string Bundle => "Modules_Lobby/GoodsDeliverModule/UIDeliverEditAddress";
        protected override void OnStart()
        {
            base.OnStart();
            var contentTrans = transform.Find("content");
            // Children are looked up by path under "content"; a renamed child makes Find return
            // null and the GetComponent call throw.
            _receiverNameInput = contentTrans.Find("receiverNameInput").GetComponent<InputField>();
            _phoneInput = contentTrans.Find("phoneInput").GetComponent<InputField>();
            _palaceInput = contentTrans.Find("palaceInput").GetComponent<InputField>();
            _postcodeInput = contentTrans.Find("postcodeInput").GetComponent<InputField>();
            _cityInput = contentTrans.Find("cityInput").GetComponent<InputField>();
            _detailInput = contentTrans.Find("detailInput").GetComponent<InputField>();
            _phoneInputText = contentTrans.Find("phoneInputText").GetComponent<Text>();
            _submitBtn = contentTrans.Find("submitBtn").GetComponent<Button>();
            _closeBtn = contentTrans.Find("closeBtn").GetComponent<Button>();
            _fillInLaterBtn = contentTrans.Find("fillInLater").GetComponent<Button>();
            _phoneInput.onValueChanged.AddListener(PhoneInputValueChange);
            _submitBtn.onClick.AddListener(OnClickSubmitBtn);
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
            _fillInLaterBtn.onClick.AddListener(OnClickFillInLaterBtn);
            var miniLoadingTrans = contentTrans.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingTrans);

            var exchangeGuideTipsItemTran = contentTrans.Find("ExchangeGuideTipsItem");
            _exchangeGuideTipsItem_4_3 = new ExchangeGuideTipsItem(exchangeGuideTipsItemTran);
            _exchangeGuideTipsItem_4_3.Hide();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The cast yields null for any other param type, and _data is dereferenced below
            // without a check, so the window must be opened with a UIGoodsDeliverData.
            _data = param as UIGoodsDeliverData;
            // Fields are cleared first so values from an earlier order do not linger while a
            // request is pending or when the cache holds nothing.
            _receiverNameInput.text = "";
            _phoneInput.text = "";
            _palaceInput.text = "";
            _postcodeInput.text = "";
            _cityInput.text = "";
            _detailInput.text = "";

            // For an order still waiting for contact details, the receipt kept in the remote cache
            // pre-fills the form; an empty or missing entry leaves every field blank and starts no
            // loading indicator.
            if (_data.status == GoodsDeliverStatus.goods_waitContact)
            {
                string str = RemoteCacheInfo.GetCacheByKey("GOODS_DELIVER_RECEIPT_INFO");
                if (!string.IsNullOrEmpty(str))
                {
                    GoodsDeliverReceiptInfo info = JsonMapper.ToObject<GoodsDeliverReceiptInfo>(str);
                    ShowInfo(info);
                }
            }
            else
            {
                // Otherwise the saved receipt comes from the server; ShowInfo stops the loading
                // indicator when it receives data, and the extra callback stops it too.
                ShowMiniLoad();
                if (!string.IsNullOrEmpty(_data.deliverId))
                {
                    GoodsDeliverInfo.ReqReceiptInfo(_data.deliverId, ShowInfo, () => { StopMiniLoad(); });
                }
                else
                {
                    GoodsDeliverInfo.ReqReceiptInfo(_data.orderId, _data.orderSrc, ShowInfo, () => { StopMiniLoad(); });
                }
            }
            CheckGuide();
        }

        /// <summary>
        /// Also serves as the server callback, which is why it stops the loading indicator before
        /// filling each input with a trimmed value.
        /// </summary>
        private void ShowInfo(GoodsDeliverReceiptInfo info)
        {
            StopMiniLoad();
            _receiverNameInput.text = StringUtils.Trim(info.receiverName);
            _phoneInput.text = StringUtils.Trim(info.phone);
            _palaceInput.text = StringUtils.Trim(info.palace);
            _postcodeInput.text = StringUtils.Trim(info.postcode);
            _cityInput.text = StringUtils.Trim(info.city);
            _detailInput.text = StringUtils.Trim(info.detailAddress);
        }

        private void CheckGuide()
        {
            // The guide tip appears only for foca orders while the guide is at step 4_3; tapping
            // its mask hides the tip without changing the step.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_3)
            {
                ExchangeGuideTipsItemData data = new ExchangeGuideTipsItemData(Language.GetText("LuckyCard.guideTipsStep_4_3"), false);
                data.showMask = true;
                data.showExecuteBtn = false;
                data.showFinger = true;
                data.maskClickCallback = () =>
                {
                    _exchangeGuideTipsItem_4_3.Hide();
                };
                _exchangeGuideTipsItem_4_3.Show(data);
            }
            else
            {
                _exchangeGuideTipsItem_4_3.Hide();
            }
        }

        private void OnClickSubmitBtn()
        {
            string receiverName = StringUtils.Trim(_receiverNameInput.text);
            string phone = StringUtils.Trim(_phoneInput.text);
            string palace = StringUtils.Trim(_palaceInput.text);
            string postCode = StringUtils.Trim(_postcodeInput.text);
            string city = StringUtils.Trim(_cityInput.text);
            string detail = StringUtils.Trim(_detailInput.text);
            bool result = !string.IsNullOrEmpty(receiverName) && !string.IsNullOrEmpty(phone) && !string.IsNullOrEmpty(palace) && !string.IsNullOrEmpty(postCode) && !string.IsNullOrEmpty(city) && !string.IsNullOrEmpty(detail);
            if (!result)
            {
                UITopTip.Show(Language.GetText("GoodsDeliver.receiptInfoNotEmpty"));
            }
            else
            {
                // The phone must start with '0' and be exactly 10 characters: "0812345678" passes,
                // while "812345678" or "08123456789" shows the wrong-number tip.
                if (phone.IndexOf('0') != 0 || phone.Length != 10)
                {
                    UITopTip.Show(Language.GetText("Profile.enterCorrectPhoneNumber"));
                }
                else
                {
                    GoodsDeliverReceiptInfo data = new GoodsDeliverReceiptInfo();
                    data.receiverName = receiverName;
                    data.phone = phone;
                    data.palace = palace;
                    data.city = city;
                    data.postcode = postCode;
                    data.detailAddress = detail;
                    // The endpoint is chosen the same way as the request in OnShow; the failure
                    // callback is null, so nothing here closes the window when a submit fails.
                    if (!string.IsNullOrEmpty(_data.deliverId))
                    {
                        GoodsDeliverInfo.SubmitReceiptInfo(_data.deliverId, data, () => OnSubmitSuccess(), null);
                    }
                    else
                    {
                        GoodsDeliverInfo.SubmitReceiptInfo(_data.orderId, _data.orderSrc, data, () => OnSubmitSuccess(), null);
                    }
                }
            }
        }

        private void OnSubmitSuccess()
        {
            // The guide moves to 5_1 before Close so that OnClose no longer sees step 4_3 and does
            // not also jump the guide to 5_2.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_3)
            {
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_5_1;
            }

            // Set before Close because OnClose passes this status to GoodsDeliverInfo.WaitShip to
            // decide whether to reopen the delivery window.
            _data.status = GoodsDeliverStatus.goods_waitShip;
            Close();
            // Orders that are not newly won, and luckyCharge orders, get refreshed record lists
            // and a success dialog here; other new orders may instead be reopened in
            // UIGoodsDeliver by OnClose.
            if (!_data.newGet || _data.orderSrc == GoodsDeliverOrderSrc.luckyCharge)
            {
                EventCenter.Invoke("LobbyEventNames.EvtLuckyCardRefreshMyRecord", null);
                EventCenter.Invoke("LobbyEventNames.EVT_TASK_LOTTERY_EXCHANGE_HISTORY", null);
                UIDialogNormalData data = new UIDialogNormalData();
                data.content = Language.GetText("GoodsDeliver.receiptInfoSubmitSuccess");
                UIDialogNormal.Show(data);
            }
            EventCenter.Invoke("LobbyEventNames.OnSubmitAddressSuccess", null);
        }

        /// <summary>
        /// A space goes at index 3 and then at index 8 of the already lengthened string, so
        /// "0812345678" becomes "081 2345678" and then "081 2345 678"; "0812" only gets the first
        /// space, as "081 2".
        /// </summary>
        private void PhoneInputValueChange(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Length > 3)
                {
                    value = value.Insert(3, " ");
                }
                if (value.Length > 8)
                {
                    value = value.Insert(8, " ");
                }
                _phoneInputText.text = value;
            }
            else
            {
                _phoneInputText.text = "";
            }
        }

        private void OnClickFillInLaterBtn()
        {
            // Close and fill-in-later both lead to the same dialog; the window closes only from
            // that dialog's callback, after a taskLottery order raises its restart event.
            OnClickCloseBtn();
        }

        private void FillInLaterTips()
        {
            string text = Language.GetText("GoodsDeliver.FillInLaterTips");
            UIDialogNormal.Show(text, true, () =>
            {
                if (_data.orderSrc == GoodsDeliverOrderSrc.taskLottery)
                {
                    EventCenter.Invoke("LobbyEventNames.EVT_TASK_LOTTERY_RESTART", null);
                }
                Close();
            });
        }

        private void OnClickCloseBtn()
        {
            FillInLaterTips();
        }

        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        private void ShowMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.DelayShowLoading(0.5f);
            }
        }

        /// <summary>
        /// Runs on every close, including after a successful submit; a newly won order not from
        /// luckyCharge whose status WaitShip accepts is shown again in UIGoodsDeliver.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            if (_data.newGet && _data.orderSrc != GoodsDeliverOrderSrc.luckyCharge)
            {
                if (GoodsDeliverInfo.WaitShip(_data.status))
                {
                    UIGoodsDeliver.Instance.Open(_data);
                }
            }

            // Still being at step 4_3 here means the window closed without a successful submit,
            // since OnSubmitSuccess would have moved the guide to 5_1.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_3)
            {
                //进入引导5-2
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_5_2;
                EventCenter.Invoke("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_2", null);
            }

            StopMiniLoad();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // With the reference dropped, StopMiniLoad and ShowMiniLoad do nothing if they are
            // reached after destruction.
            _miniLoading = null;
        }
    }
}
