/*
 * Runs the small window where a player picks a mobile operator tab and enters a phone number for a
 * won phone-card order. Each OnShow resets the three operator toggles and the input, then
 * pre-fills the number either from a cached JSON entry (status phoneCard_waitPhone) or from a
 * server request keyed by deliverId or by orderId plus orderSrc. The toggles feed a single
 * _currentPhoneType, whose enum name is sent as the ISP string. A successful submit marks the
 * shared UIGoodsDeliverData as waiting to ship and advances the guide before closing, and OnClose
 * uses both to choose between reopening UIGoodsDeliver and moving the guide to step 5_2.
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
    public class UIDeliverEditPhone : UISingletonWindow<UIDeliverEditPhone>
    {
        private UIToggleExt _moveTab;
        private UIToggleExt _aisTab;
        private UIToggleExt _dtacTab;
        private InputField _phoneInput;
        private Button _submitBtn;
        private Button _closeBtn;
        private Button _fillInLaterBtn;
        private Text _phoneInputText;

        private MiniLoading _miniLoading;

        private ExchangeGuideTipsItem _exchangeGuideTipsItem;
        private UIGoodsDeliverData _data;

        /// <summary>
        /// Operator picked through the tabs; none means no tab is selected, and submit refuses to
        /// send while it stays none.
        /// </summary>
        private PhoneType _currentPhoneType = PhoneType.none;

        public override WinType WinType => WinType.Small;
        public override string Bundle => "Modules_Lobby/GoodsDeliverModule/UIDeliverEditPhone";
        protected override void OnStart()
        {
            base.OnStart();
            var contentTrans = transform.Find("content");
            _phoneInput = contentTrans.Find("phoneInput").GetComponent<InputField>();
            var tabsTrans = contentTrans.Find("Tabs");
            _moveTab = new UIToggleExt(tabsTrans.Find("moveTab"), 1);
            _aisTab = new UIToggleExt(tabsTrans.Find("aisTab"), 1);
            _dtacTab = new UIToggleExt(tabsTrans.Find("dtacTab"), 1);
            _phoneInputText = contentTrans.Find("phoneInputText").GetComponent<Text>();
            _submitBtn = contentTrans.Find("submitBtn").GetComponent<Button>();
            _closeBtn = contentTrans.Find("closeBtn").GetComponent<Button>();
            _fillInLaterBtn = contentTrans.Find("fillInLater").GetComponent<Button>();
            // Each tab reports into OnToggleChange with its own operator value, so the three
            // toggles share one selection field.
            _moveTab.OnValueChanged((isOn) => OnToggleChange(isOn, PhoneType.move));
            _aisTab.OnValueChanged((isOn) => OnToggleChange(isOn, PhoneType.ais));
            _dtacTab.OnValueChanged((isOn) => OnToggleChange(isOn, PhoneType.dtac));
            _phoneInput.onValueChanged.AddListener(PhoneInputValueChange);
            _submitBtn.onClick.AddListener(OnClickSubmitBtn);
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
            _fillInLaterBtn.onClick.AddListener(OnClickFillInLaterBtn);
            var miniLoadingTrans = contentTrans.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingTrans);
            var exchangeGuideTipsItemTran = contentTrans.Find("ExchangeGuideTipsItem");
            _exchangeGuideTipsItem = new ExchangeGuideTipsItem(exchangeGuideTipsItemTran);
            _exchangeGuideTipsItem.Hide();
        }

        /// <summary>
        /// Member names double as ISP strings: ToString writes them on submit and Enum.Parse reads
        /// them back in ShowInfo, so renaming a member changes what is sent and which stored values
        /// parse.
        /// </summary>
        enum PhoneType
        {
            none,
            move,
            ais,
            dtac,
        }

        protected override void OnShow()
        {
            base.OnShow();
            _data = param as UIGoodsDeliverData;

            // Toggles and selection are reset together so that an operator from a previous order
            // is not left selected.
            _moveTab.IsOn = false;
            _aisTab.IsOn = false;
            _dtacTab.IsOn = false;
            _currentPhoneType = PhoneType.none;
            _phoneInput.text = "";

            if (_data.status == GoodsDeliverStatus.phoneCard_waitPhone)
            {
                string str = RemoteCacheInfo.GetCacheByKey("GOODS_DELIVER_RECEIPT_PHONE");
                if (!string.IsNullOrEmpty(str))
                {
                    GoodsDeliverReceiptPhone info = JsonMapper.ToObject<GoodsDeliverReceiptPhone>(str);
                    // The cached entry supplies only the number: its ISP is forced to "none",
                    // which parses to PhoneType.none, so no tab is preselected and the player must
                    // pick the operator again.
                    info.ISP = PhoneType.none.ToString();
                    ShowInfo(info);
                }
            }
            else
            {
                // Server path mirrors the address window: lookup by deliverId when present,
                // otherwise by orderId plus orderSrc, with the loading indicator stopped by either
                // callback.
                ShowMiniLoad();
                if (!string.IsNullOrEmpty(_data.deliverId))
                {
                    GoodsDeliverInfo.ReqReceiptPhone(_data.deliverId, ShowInfo, () => { StopMiniLoad(); });
                }
                else
                {
                    GoodsDeliverInfo.ReqReceiptPhone(_data.orderId, _data.orderSrc, ShowInfo, () => { StopMiniLoad(); });
                }
            }
            CheckGuide();
        }

        private void ShowInfo(GoodsDeliverReceiptPhone info)
        {
            StopMiniLoad();

            _phoneInput.text = StringUtils.Trim(info.phone);
            // Enum.Parse is case-sensitive and throws on a null or unknown ISP string; the
            // exception is only logged, leaving _currentPhoneType as it was (none unless a tab was
            // picked in the meantime), so no tab is switched on.
            try
            {
                _currentPhoneType = (PhoneType)Enum.Parse(typeof(PhoneType), info.ISP);
            }
            catch (Exception e)
            {
                CDebug.Log(e);
            }
            if (_currentPhoneType == PhoneType.move)
            {
                _moveTab.IsOn = true;
            }
            else if (_currentPhoneType == PhoneType.ais)
            {
                _aisTab.IsOn = true;
            }
            else if (_currentPhoneType == PhoneType.dtac)
            {
                _dtacTab.IsOn = true;
            }
        }

        private void CheckGuide()
        {
            // Guide tip for step 4_1 of foca orders; unlike the address window it shows the
            // execute button, and tapping the mask only hides it.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_1)
            {
                ExchangeGuideTipsItemData data = new ExchangeGuideTipsItemData(Language.GetText("LuckyCard.guideTipsStep_4_1"), false);
                data.showMask = true;
                data.showExecuteBtn = true;
                data.showFinger = true;
                data.maskClickCallback = () =>
                {
                    _exchangeGuideTipsItem.Hide();
                };
                _exchangeGuideTipsItem.Show(data);
            }
            else
            {
                _exchangeGuideTipsItem.Hide();
            }
        }

        /// <summary>
        /// Turning a tab off clears the selection only if that tab was the selected one, so after
        /// choosing move and then ais the selection stays ais even if move's off event arrives
        /// after ais's on event.
        /// </summary>
        private void OnToggleChange(bool isOn, PhoneType phoneType)
        {
            if (isOn)
            {
                _currentPhoneType = phoneType;
            }
            else
            {
                if (_currentPhoneType == phoneType)
                {
                    _currentPhoneType = PhoneType.none;
                }
            }
        }

        private void OnClickSubmitBtn()
        {
            // Checks run in the order operator, empty number, number format, and stop at the first
            // failure with its own tip.
            if (_currentPhoneType == PhoneType.none)
            {
                UITopTip.Show(Language.GetText("GoodsDeliver.inputOperator"));
                return;
            }

            string phone = StringUtils.Trim(_phoneInput.text);
            if (string.IsNullOrEmpty(phone))
            {
                UITopTip.Show(Language.GetText("GoodsDeliver.receiptInfoNotEmpty"));
                return;
            }
            // Same rule as the address form: a leading '0' and exactly 10 characters, so
            // "0891234567" passes and "891234567" does not.
            if (phone.IndexOf('0') != 0 || phone.Length != 10)
            {
                UITopTip.Show(Language.GetText("Profile.enterCorrectPhoneNumber"));
                return;
            }

            GoodsDeliverReceiptPhone data = new GoodsDeliverReceiptPhone();
            data.ISP = _currentPhoneType.ToString();
            data.phone = phone;
            if (!string.IsNullOrEmpty(_data.deliverId))
            {
                // The failure callback is null, so a failed submit leaves the window open with the
                // entered values.
                GoodsDeliverInfo.SubmitReceiptPhone(_data.deliverId, data, () => SubmitSuccess(), null);
            }
            else
            {
                GoodsDeliverInfo.SubmitReceiptPhone(_data.orderId, _data.orderSrc, data, () => SubmitSuccess(), null);
            }
        }

        private void SubmitSuccess()
        {
            // Advancing to 5_1 before Close keeps OnClose from seeing step 4_1 and sending the
            // guide to 5_2 as well.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_1)
            {
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_5_1;
            }

            // Written before Close because OnClose hands this status to GoodsDeliverInfo.WaitShip
            // to decide whether UIGoodsDeliver reopens.
            _data.status = GoodsDeliverStatus.phoneCard_waitShip;
            Close();
            // Only orders that are not new, or come from luckyCharge, refresh the record lists and
            // get the success dialog here.
            if (!_data.newGet || _data.orderSrc == GoodsDeliverOrderSrc.luckyCharge)
            {
                EventCenter.Invoke("LobbyEventNames.EvtLuckyCardRefreshMyRecord", null);
                EventCenter.Invoke("LobbyEventNames.EVT_TASK_LOTTERY_EXCHANGE_HISTORY", null);
                UIDialogNormalData data = new UIDialogNormalData();
                data.content = Language.GetText("GoodsDeliver.receiptInfoSubmitSuccess");
                UIDialogNormal.Show(data);
            }
            EventCenter.Invoke("LobbyEventNames.OnSubmitPhoneSuccess", null);
        }

        /// <summary>
        /// Display copy gets a space at index 3 and then at index 8 of the lengthened string:
        /// "0891234567" shows as "089 1234 567".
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
            // Both this button and the close button go through the confirmation dialog rather than
            // closing directly.
            FillInLaterTips();
        }

        private void FillInLaterTips()
        {
            string text = Language.GetText("GoodsDeliver.FillInLaterTips");
            // Closing happens only inside the dialog callback; taskLottery orders raise the
            // restart event first.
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

        protected override void OnClose()
        {
            base.OnClose();
            // A newly won order not from luckyCharge is shown again in UIGoodsDeliver when
            // WaitShip accepts its status, which after a successful submit is phoneCard_waitShip.
            if (_data.newGet && _data.orderSrc != GoodsDeliverOrderSrc.luckyCharge)
            {
                if (GoodsDeliverInfo.WaitShip(_data.status))
                {
                    UIGoodsDeliver.Instance.Open(_data);
                }
            }
            // Still being at step 4_1 means no successful submit happened during this showing, so
            // the guide jumps to 5_2 instead.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_1)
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
            // Clearing the reference turns the loading helpers into no-ops after destruction.
            _miniLoading = null;
        }
    }
}
