/*
 * Shows one lucky-card goods item with its image, name, description, stock, daily exchange count
 * and price, and lets the player exchange it after local checks and a confirmation dialog. When
 * the exchange guide is at step 2, a guide tip is shown and isGuide is set; a successful guided
 * exchange picks the next step from the reward type, while closing without one moves the guide to
 * step 3_1, a move OnClose makes only if the step is still 2.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UILuckyCardGoodsDetail : UISingletonWindow<UILuckyCardGoodsDetail>
    {
        private Button _closeBtn;
        private Button _exchangeBtn;
        private UINetImage _goodsIcon;
        private Text _goodsName;
        private Text _desc;
        private Text _stock;
        private Text _remainTime;
        private Text _price;
        private LuckyCardGoodsItemData _data;
        /// <summary>
        /// True for a showing opened during guide step 2; read by the exchange callback and
        /// OnClose, and cleared on close.
        /// </summary>
        private bool isGuide = false;

        private ExchangeGuideTipsItem _exchangeGuideTipsItem;

        public override WinType WinType => WinType.Small;
        public override string Bundle => "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardGoodsDetail";

        protected override void OnStart()
        {
            base.OnStart();

            var contentTrans = transform.Find("content");
            _exchangeBtn = contentTrans.Find("exchangeBtn").GetComponent<Button>();
            _closeBtn = contentTrans.Find("closeBtn").GetComponent<Button>();
            _goodsIcon = new UINetImage(contentTrans.Find("goodsIcon").GetComponent<Image>(), false, null);
            _goodsName = contentTrans.Find("name").GetComponent<Text>();
            _desc = contentTrans.Find("desc").GetComponent<Text>();
            _stock = contentTrans.Find("stock").GetComponent<Text>();
            _remainTime = contentTrans.Find("remainTime").GetComponent<Text>();
            _price = contentTrans.Find("exchangeBtn/price").GetComponent<Text>();

            var exchangeGuideTipsItemTran = contentTrans.Find("ExchangeGuideTipsItem");
            _exchangeGuideTipsItem = new ExchangeGuideTipsItem(exchangeGuideTipsItemTran);

            _closeBtn.onClick.AddListener(Close);
            _exchangeBtn.onClick.AddListener(OnClickExchangeBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // A null param keeps the item from the previous showing; the first showing needs a
            // param because _data is read right below.
            if (param != null)
            {
                _data = (LuckyCardGoodsItemData)param;
            }
            
            isGuide = false;
            _goodsIcon.ShowImage(_data.imageUrl);
            _goodsName.text = _data.name;
            _desc.SetText(_data.remark);
            _price.text = _data.foca.FormatBigInt();
            _stock.text = Language.GetText("LuckyCard.stock", new object[] { _data.stock });
            // The remaining-time text is built from how many exchanges were made and the daily
            // limit.
            _remainTime.text = Language.GetText("LuckyCard.remainTime", new object[] { _data.exchange, _data.dailyLimit });

            isGuide = (LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_2);
            if (isGuide)
            {
                // The tip's callback closes the window, which OnClose turns into a move to guide
                // step 3_1.
                ExchangeGuideTipsItemData data = new ExchangeGuideTipsItemData(Language.GetText("LuckyCard.guideTipsStep_2"), true, () =>
                {
                    Close();
                });
                _exchangeGuideTipsItem.Show(data);
            }
            else
            {
                _exchangeGuideTipsItem.Hide();
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            // After a successful guided exchange the step has already moved past 2, so this branch
            // is skipped.
            if (isGuide && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_2)
            {
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_3_1;
                EventCenter.Invoke("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_3_1", null);
            }
            isGuide = false;
        }

        private void OnClickExchangeBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // Local checks stop at the first failure: no stock, the daily limit reached (exchange
            // 3 with dailyLimit 3 fails), then the player's foca below the price.
            if (_data.stock <= 0)
            {
                UITopTip.Show(Language.GetText("LuckyCard.exchangeFail_10022"));
                return;
            }
            if (_data.exchange >= _data.dailyLimit)
            {
                UITopTip.Show(Language.GetText("LuckyCard.exchangeFail_10016"));
                return;
            }
            if (Global.user.foca < _data.foca)
            {
                UITopTip.Show(Language.GetText("LuckyCard.exchangeFail_10008"));
                return;
            }

            UIDialogNormalData data = new UIDialogNormalData();
            data.content = Language.GetText("LuckyCard.exchangeCostConfirm", new object[] { "LuckyCardIcon", _data.foca });
            data.confirmCallback = () =>
            {
                // The exchange request is sent only from the dialog's confirm callback; its
                // failure callback is null, so on failure the window stays open.
                LuckyCardInfo.LuckyCardExchange(_data.id, () =>
                {
                    if (isGuide)
                    {
                        // The reward type selects the next guide step: phoneCard goes to 4_1
                        // (checked by UIDeliverEditPhone), card to 4_2, goods to 4_3 (checked by
                        // UIDeliverEditAddress), anything else to 5_1. Setting it before Close
                        // keeps OnClose from choosing 3_1.
                        GoodsRewardItem item = _data.GetRewardItem();
                        if (item.typ == (int)GoodsRewardType.phoneCard)
                        {
                            LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_4_1;
                        }
                        else if (item.typ == (int)GoodsRewardType.card)
                        {
                            LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_4_2;
                        }
                        else if (item.typ == (int)GoodsRewardType.goods)
                        {
                            LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_4_3;
                        }
                        else
                        {
                            //进入引导5-1
                            LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_5_1;
                        }
                    }
                    Close();
                }, null);
            };
            UIDialogNormal.Show(data);

        }
    }
}
