/*
 * Popup that presents a delivered reward. Each time it is shown it takes a UIGoodsDeliverData from
 * the open parameter, plays the "play1" Spine animation with a sound, and keeps the item and PIN
 * nodes hidden until the animation raises its "complete" event. ShowReward then fades and scales
 * the item in and shows either the phone-card PIN with a copy button or a status tip. For
 * lucky-card ("foca") orders at guide step 4_2 that deliver a card, it also shows a guide tip.
 * Copying the PIN or closing moves that guide from 4_2 to 5_1, and closing a phone-card reward
 * from the task lottery raises the lottery restart event.
 */
using System;
using System.Security.Policy;
using DG.Tweening;
using DummyWorld;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Modules_Lobby {
    // 物品领取
    public class UIGoodsDeliver : UISingletonWindow<UIGoodsDeliver> {
        public override string Bundle {
            get { return "Modules_Lobby/GoodsDeliverModule/UIGoodsDeliver"; }
        }

        public override WinType WinType {
            get { return WinType.POPUP; }
        }

        private Transform _rewardNode;  // 领取的物品
        private Transform _pinNode; // 点卡显示
        private SkeletonGraphic _rewardAnim;
        private UINetImage _rewardIcon;
        private Text _rewardName;
        private Text _pinNo;
        private Text _tipsText; // 提示领取的文案
        private Button _closeBtn;
        private Button _copyBtn; // 拷贝按钮

        /// <summary>
        /// The guide tip is created hidden in OnStart and shown only by ShowReward.
        /// </summary>
        private ExchangeGuideTipsItem _exchangeGuideTipsItem_4_2;

        private UIGoodsDeliverData _data;
        
        protected override void OnStart() {
            base.OnStart();
            Transform content = transform.Find("content");
            
            _rewardAnim = content.Find("anim").GetComponent<SkeletonGraphic>();
            
            _rewardNode = content.Find("item"); // 领取的物品
            Image iconImage = _rewardNode.Find("icon").GetComponent<Image>();
            _rewardIcon = new UINetImage(iconImage, false);
            _rewardName = _rewardNode.Find("name").GetComponent<Text>();
            
            _pinNode = content.Find("pinNode"); // 点卡显示
            _pinNo = _pinNode.Find("pinNo").GetComponent<Text>();
            _tipsText = content.Find("tips").GetComponent<Text>();
            _copyBtn = _pinNode.Find("copyBtn").GetComponent<Button>();

            _closeBtn = transform.Find("closeBtn").GetComponent<Button>();

            // The handler is attached once in OnStart, and it is the only path that calls
            // ShowReward.
            _rewardAnim.AnimationState.Event += this.AnimEvent;
            _copyBtn.onClick.AddListener(OnClickCopyBtn);
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
            
            Transform exchangeGuideStep_4_2 = content.Find("ExchangeGuideTipsItem_4_2");
            _exchangeGuideTipsItem_4_2 = new ExchangeGuideTipsItem(exchangeGuideStep_4_2);
            _exchangeGuideTipsItem_4_2.Hide();
        }

        protected override void OnShow() {
            base.OnShow();
            // The window expects a UIGoodsDeliverData as its open parameter; the as cast gives
            // null for anything else, and ShowReward, the copy handler and both close paths all
            // read _data.
            _data = this.param as UIGoodsDeliverData;
            // Moving the window to the last sibling draws it above the other windows under the
            // same parent.
            this.transform.SetAsLastSibling();
            // Clearing the tracks and resetting to the setup pose makes a repeated show replay
            // "play1" from the start instead of continuing from the last pose.
            _rewardAnim.AnimationState.ClearTracks();
            _rewardAnim.Skeleton.SetToSetupPose();
            _rewardAnim.AnimationState.SetAnimation(0, "play1", false);
            //播放获取物品的声音
            HotFixAudioPlayer.Play("CommonAudios/get_reward.ogg");
            // Both nodes stay hidden until the animation's "complete" event reveals the reward.
            _pinNode.gameObject.SetActive(false);
            _rewardNode.gameObject.SetActive(false);
        }

        private void AnimEvent(TrackEntry trackEntry, Event e) {
            // Only the event named "complete" reacts, and every other Spine event is ignored.
            if (e.Data.Name.Equals("complete")) {
                // 动画播放完了
                ShowReward();
            }
        }


        // 显示物品信息
        private void ShowReward() {
            // The guide tip needs all three conditions: a foca order, guide step 4_2 and a card
            // reward; in any other case it is hidden.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca
                && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_2
                && _data.reward.typ == (int)GoodsRewardType.card) {
                ExchangeGuideTipsItemData guideTipsItemData = 
                    new ExchangeGuideTipsItemData(Language.GetText("LuckyCard.guideTipsStep_4_2", true), false);
                guideTipsItemData.showMask = false;
                guideTipsItemData.showExecuteBtn = false;
                guideTipsItemData.showFinger = true;
                guideTipsItemData.maskClickCallback = () => {
                    _exchangeGuideTipsItem_4_2.Hide();
                };
                _exchangeGuideTipsItem_4_2.Show(guideTipsItemData);
            } else {
                _exchangeGuideTipsItem_4_2.Hide();
            }
            _rewardNode.gameObject.SetActive(true);
            // 更新图标
            _rewardIcon.ShowImage(_data.reward.pic);
            // 设置描述
            _rewardName.text = _data.reward.desc;
            // 设置pin卡
            _pinNo.text = _data.reward.cardPin;

            // Over 0.3 seconds the item fades from alpha 0 to 1 and grows from half size to full
            // with an OutBack overshoot; the item node needs a CanvasGroup, or the alpha line
            // throws.
            float dt = 0.3f;
            CanvasGroup canvasGroup = _rewardNode.gameObject.GetComponent<CanvasGroup>();
            RectTransform rtf = _rewardNode.gameObject.GetComponent<RectTransform>();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, dt);
            rtf.localScale = Vector3.one * 0.5f;
            rtf.DOScale(1, dt).SetEase(Ease.OutBack);
            
            // The name is shown and the tip cleared on every call because the phone-card branch
            // hides the name and the old tip would otherwise stay.
            _rewardName.gameObject.SetActive(true);
            _tipsText.text = "";
            // Phone cards show the PIN node in place of the name and get no tip text.
            if (_data.reward.typ == (int)GoodsRewardType.phoneCard) {
                _pinNode.gameObject.SetActive(true);
                _rewardName.gameObject.SetActive(false);
            } else {
                // 提示用户到账
                if (_data.status == GoodsDeliverStatus.phoneCard_waitPhone ||
                    _data.status == GoodsDeliverStatus.goods_waitContact) {
                    _tipsText.text = Language.GetText("GoodsDeliver.waitForFillInInfo", true);
                } else {
                    _tipsText.text = Language.GetText("GoodsDeliver.waitForDelivery", true);
                }
            }
        }


        private void OnClickCloseBtn() {
            Close();
        }

        private void OnClickCopyBtn() {
            // Copying works only for phone-card rewards, and clicks on any other reward type do
            // nothing.
            if (_data.reward.typ == (int)GoodsRewardType.phoneCard) {
                NativeInterface.CopyText(_data.reward.cardPin);
                UITopTip.Show(Language.GetText("Common.copySuccess", true));
                if (_data.orderSrc == GoodsDeliverOrderSrc.foca &&
                    LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_2) {
                    LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_5_1;
                }
                _exchangeGuideTipsItem_4_2.Hide();
            }
        }

        /// <summary>
        /// A foca order still at guide step 4_2 moves on to 5_1 even when the PIN was never copied,
        /// so closing always moves the guide past 4_2.
        /// </summary>
        public override void Close() {
            base.Close();
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca &&
                LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_4_2) {
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_5_1;
            }
            _exchangeGuideTipsItem_4_2.Hide();
            // The task lottery restart is raised only for phone-card rewards that came from the
            // task lottery.
            if (_data.reward.typ == (int)GoodsRewardType.phoneCard &&
                _data.orderSrc == GoodsDeliverOrderSrc.taskLottery
                ) {
                EventCenter.Invoke("LobbyEventNames.EVT_TASK_LOTTERY_RESTART");
            }
        }

        protected override void OnClose() {
            base.OnClose();
            // A foca order whose guide reached 5_1, through the copy button or Close, raises the
            // event that shows guide step 5_1.
            if (_data.orderSrc == GoodsDeliverOrderSrc.foca &&
                LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_5_1) {
                EventCenter.Invoke("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_1");
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }
    }
}
