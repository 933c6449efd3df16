/*
 * Drives two lobby reward screens: a daily time-limited gift pack offer and a three-day novice
 * reward panel. UIJoyPlayGiftPack is a singleton window that builds a JoyPlayGiftPackPanel under
 * its "content/panel" node and opens, closes and destroys it along with itself. The panel requests
 * the JoyPlay package, fills in the price, chip and magic amounts and a description, and passes
 * the payment list to UIPaymentSelect when the buy button is clicked. UINoviceReward creates three
 * NoviceRewardItem views, binds each one to the day data returned by NoviceRewardInfo, and ticks
 * every item's countdown once per second until the reward can be claimed.
 */
using System;
using DG.Tweening;
using DummyWorld;
using DummyWorld.Structures;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = System.Object;

namespace Modules_Lobby
{
    /// <summary>
    /// 游客每日限时礼包
    /// </summary>
    public class JoyPlayGiftPackPanel : DummyWorld.UIPanel
    {
        public override string Bundle
        {
            get { return "Modules_Lobby/JoyPlayGiftPackModule/JoyPlayGiftPackPrefab/JoyPlayGiftPackPanel"; }
        }

        public JoyPlayGiftPackPanel(Transform parent) : base(parent)
        {
        }

        private Button _buyBtn;
        private Text _chipsValue;
        private Text _magicValue;
        private Text _desc;
        private MiniLoading _miniLoading;

        protected override void OnStart()
        {
            base.OnStart();

            _buyBtn = transform.Find("buyBtn").GetComponent<Button>();

            _chipsValue = transform.Find("chipsValue").GetComponent<Text>();
            _magicValue = transform.Find("magicValue").GetComponent<Text>();

            _desc = transform.Find("desc").GetComponent<Text>();

            var miniLoadingNode = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingNode);
            _buyBtn.onClick.AddListener(OnClickBuyBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The loading indicator starts after a 0.5 second delay. The success path (ShowInfo)
            // and the failure callback both stop it.
            _miniLoading.DelayShowLoading(0.5f);
            GiftPackageInfo.ReqPackageInfoByType(GiftPackageType.JoyPlay, ShowInfo, () => { _miniLoading.StopLoadingAnim(); });
        }

        private void ShowInfo()
        {
            // The response can arrive after the panel has closed. In that case nothing is updated,
            // and OnClose has already stopped the loader.
            if (!IsOpened) return;
            _miniLoading.StopLoadingAnim();
            var package = GiftPackageInfo.GetPackageDetailByType(GiftPackageType.JoyPlay) as JoyPlayPackageDetail;
            var priceStr = Utils.FormatTHB(package.price);
            // The button label is the formatted price followed directly by the currency code. For
            // example, if FormatTHB returns "99" and the currency is "USD", the label reads
            // "99USD".
            _buyBtn.GetComponentInChildren<Text>().text = $"{priceStr}{package.currency}";

            var rewards = package.GetRewardDatas();

            //筹码
            long chipsValue = rewards.GetRewardCountByType(RewardItemType.chips);
            //魔术币
            long magicValue = rewards.GetRewardCountByType(RewardItemType.magicEmoji);

            _chipsValue.text = chipsValue.FormatThousands() + "C";
            _magicValue.text = magicValue.FormatThousands() + "M";

            string msg = Language.GetText("LoopGiftPack.worthDesc", package.worth, Utils.FormatTHB(package.price));
            // The localized template contains the literal "THB". Every occurrence is replaced with
            // the package's own currency, so one text serves every currency.
            msg = msg.Replace("THB", package.currency);

            _desc.text = msg;
        }

        private void OnClickBuyBtn()
        {
            // The package detail is read again at click time. The goods name key is built from the
            // enum name, giving "GiftPackCenter.packName_JoyPlay".
            var package = GiftPackageInfo.GetPackageDetailByType(GiftPackageType.JoyPlay) as JoyPlayPackageDetail;
            UIPaymentSelectData data = new UIPaymentSelectData();
            data.payments = package.paymentList;
            data.goodsName = Language.GetText($"GiftPackCenter.packName_{GiftPackageType.JoyPlay}");
            data.paymentType = MolCashcardPaymentType.shopGiftPkg;
            UIPaymentSelect.Instance.Open(data);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Guards against OnClose running before OnStart has created the loader.
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }
    }

    public class UIJoyPlayGiftPack : UISingletonWindow<UIJoyPlayGiftPack>
    {
        public override string Bundle => "Modules_Lobby/JoyPlayGiftPackModule/JoyPlayGiftPackPrefab/UIJoyPlayGiftPack";

        public override WinType WinType => WinType.Normal;

        /// <summary>
        /// Set from the show parameter, and cleared both by the close button and by OnClose, so it
        /// never carries over to a later opening.
        /// </summary>
        private bool _isBankrupt = false;

        private Transform _panelParent;
        private JoyPlayGiftPackPanel _loopGiftPanel;
        private Button _closeBtn;

        protected override void OnStart()
        {
            base.OnStart();
            Transform content = transform.Find("content");
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _panelParent = content.Find("panel");
            _loopGiftPanel = new JoyPlayGiftPackPanel(_panelParent);
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // A delivered payment closes the window through Close, which does not raise the
            // bankrupt-quit event.
            EventCenter.AddListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, OnPayDeliverd);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, OnPayDeliverd);
        }

        private void OnPayDeliverd(object data)
        {
            Close();
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (param != null)
            {
                // The parameter is unboxed, so any non-null value that is not a bool throws. A
                // null parameter leaves the flag at false, because OnClose reset it.
                _isBankrupt = (bool) param;
            }

            _loopGiftPanel.Open();
        }

        private void OnClickCloseBtn()
        {
            // The quit event is raised only when the window was opened for bankruptcy and the
            // player dismisses it with the button.
            if (_isBankrupt)
            {
                EventCenter.Invoke(LobbyEventNames.EVT_BANKRUPT_QUIT_GAME);
            }

            _isBankrupt = false;
            Close();
        }

        protected override void OnClose()
        {
            base.OnClose();
            _isBankrupt = false;
            // Closing the panel also stops its loading indicator.
            _loopGiftPanel.Close();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _loopGiftPanel.Destroy();
            _loopGiftPanel = null;
        }
    }

    /// <summary>
    /// View for one day's reward slot. It wraps an existing transform and switches child nodes
    /// according to the claim status.
    /// </summary>
    public class NoviceRewardItem
    {
        private const string LOGTAG = "NoviceRewardItem";

        public Transform transform;
        public GameObject gameObject;

        private Transform _hasGotMask;
        private Transform _hasGotTick;

        private Transform _hasGotTextNode;
        private Text _prizeText;
        private Text _hasGotText;
        private Button _getBtn;

        private SkeletonGraphic _highLightSp;

        private NoviceRewardSingleDayData _dayData;

        public NoviceRewardItem(Transform t)
        {
            transform = t;
            gameObject = transform.gameObject;
            BindUI();
        }

        private void BindUI()
        {
            _prizeText = transform.Find("PrizeText").GetComponent<Text>();
            // Initial placeholder text, with an inline image tag and a zero. UpdatePrizeText
            // restores it when there are no chips.
            _prizeText.text = "<quadType=image id=0 assetId=LuckyCardIcon assetType=globalAssets scale=0.6/>0";

            _getBtn = transform.Find("GetBtn").GetComponent<Button>();

            _hasGotTextNode = transform.Find("HasGotText");
            _hasGotText = _hasGotTextNode.Find("Text").GetComponent<Text>();

            _hasGotMask = transform.Find("HasGotMask");
            _hasGotTick = transform.Find("HasGotTick");

            _highLightSp = transform.Find("Highlight").GetComponent<SkeletonGraphic>();

            _getBtn.onClick.AddListener(OnGetBtnClicked);
        }

        public void BindData(NoviceRewardSingleDayData data)
        {
            _dayData = data;
            UpdatePrizeText(_dayData.RewardDatas);
            // Status is cast to the enum. A value outside the three handled cases leaves the view
            // exactly as it was.
            switch ((NoviceRewardStatus) _dayData.Status)
            {
                case NoviceRewardStatus.CannotGet:
                    SetItemCannotGet();
                    break;
                case NoviceRewardStatus.CanGet:
                    SetItemCanGet();
                    break;
                case NoviceRewardStatus.Got:
                    SetItemHasGot();
                    break;
            }
        }

        private void UpdatePrizeText(RewardDatas rewards)
        {
            // Chips replace the placeholder text and the other parts are appended with " + ". With
            // no chips, the gem or magic text is appended to the placeholder, which is reset here.
            if (rewards.Chips > 0)
                _prizeText.text = Language.GetText("NoviceReward.rewardChips", rewards.Chips.FormatBigInt());
            else
                _prizeText.text = "<quadType=image id=0 assetId=LuckyCardIcon assetType=globalAssets scale=0.6/>0";
            if (rewards.Gems > 0)
                _prizeText.text += " + " + Language.GetText("NoviceReward.rewardGems", rewards.Gems.FormatBigInt());
            if (rewards.Magic > 0)
                _prizeText.text += " + " + Language.GetText("NoviceReward.rewardMagic", rewards.Magic.FormatBigInt());
            // The Foca part is shown only when the lucky card feature is enabled.
            if (LobbyMgr.Instance.IsShowLuckyCardFunc())
            {
                if (rewards.Foca > 0)
                    _prizeText.text += " + " + Language.GetText("NoviceReward.rewardFoca", rewards.Foca.FormatBigInt());
            }

            // preferredWidth is measured at the current font size. Text wider than 212 drops to
            // size 24, and anything else uses size 30.
            if (_prizeText.preferredWidth > 212f)
            {
                _prizeText.fontSize = 24;
            }
            else
            {
                _prizeText.fontSize = 30;
            }
        }

        private void SetItemCannotGet()
        {
            // Only the countdown node is switched on here. The mask, tick, highlight and button
            // are left in whatever state they already have.
            _hasGotTextNode.gameObject.SetActive(true);
            _hasGotText.text = DateTimeUtils.ConvertTime(_dayData.LeftTime);
        }

        private void SetItemCanGet()
        {
            _hasGotMask.gameObject.SetActive(false);
            _hasGotTick.gameObject.SetActive(false);
            _hasGotTextNode.gameObject.SetActive(false);

            _highLightSp.gameObject.SetActive(true);
            _getBtn.gameObject.SetActive(true);
        }

        /// <summary>
        /// Public so that UINoviceReward can mark a day as claimed when its event fires.
        /// </summary>
        public void SetItemHasGot()
        {
            HideCanGetElements();
            _hasGotMask.gameObject.SetActive(true);
            _hasGotTick.gameObject.SetActive(true);
            _hasGotTextNode.gameObject.SetActive(true);
            _hasGotText.text = Language.GetText("Common.hadGet");
        }

        private void HideCanGetElements()
        {
            _highLightSp.gameObject.SetActive(false);
            _getBtn.gameObject.SetActive(false);
        }

        private void OnGetBtnClicked()
        {
            // Sends the claim for this item's day. The success callback shows the rewards and then
            // marks the item as claimed.
            NoviceRewardInfo.RequestGetReward(_dayData.Day, OnRequestNoviceRewardSucceCallback);
        }

        private void OnRequestNoviceRewardSucceCallback(RewardDatas rewardDatas)
        {
            var chips = rewardDatas.Chips;

            if (chips > 0)
            {
                var anim = new ChipsAnimData()
                {
                    openWindow = "Modules_Lobby/NoviceRewardModule/NoviceRewardPrefab/UINoviceReward",
                    moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos,
                    isShow = true,
                    startChips = Global.user.chips - chips,
                    endChips = Global.user.chips
                };
                UIReward.Show(rewardDatas, anim);
            }
            else
            {
                UIReward.Show(rewardDatas);
            }
            SetItemHasGot();
        }

        public void Count()
        {
            // Called once per second by UINoviceReward. An item already at zero or below is left
            // alone. When LeftTime goes from 1 to 0, the item switches to claimable and the text
            // is no longer updated.
            if (_dayData.LeftTime <= 0) return;
            _dayData.LeftTime--;
            if (_dayData.LeftTime <= 0)
            {
                SetItemCanGet();
                return;
            }

            _hasGotText.text = DateTimeUtils.ConvertTime(_dayData.LeftTime);
        }

        public void SetIcon(Sprite sp)
        {
            // A null sprite keeps the icon already set on the node.
            if (sp == null) return;
            var icon = transform.Find("PrizeIcon").GetComponent<Image>();
            icon.sprite = sp;
        }
    }

    public class UINoviceReward : UIPanel
    {
        public override string Bundle { get; } = "Modules_Lobby/NoviceRewardModule/NoviceRewardPrefab/UINoviceReward";

        public override string Name => Language.GetText("NoviceReward.noviceReward");
        
        private NoviceRewardItem[] _dayItems;

        private ObjectCache _objectCache;

        private Coroutine _countDownHandler;
        
        private MiniLoading _miniLoading;

        public UINoviceReward(Transform parent) : base(parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            BindUI();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The loader is stopped only in OnRequestSuccess.
            _miniLoading.DelayShowLoading(1);
            NoviceRewardInfo.GetRewardData(OnRequestSuccess);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            EventCenter.AddListener(LobbyEventNames.EVT_SET_NOVICE_ITEM_HAS_GOT, OnSetItemHasGot);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener(LobbyEventNames.EVT_SET_NOVICE_ITEM_HAS_GOT, OnSetItemHasGot);
        }

        private void BindUI()
        {
            _miniLoading = new MiniLoading(transform.Find("Content/MiniLoading"));
            
            _objectCache = transform.GetComponent<ObjectCache>();
            // Exactly three slots, bound to nodes "Content/Day1" through "Content/Day3". All slots
            // share one icon, and the review icon replaces the normal one in the review
            // environment.
            _dayItems = new NoviceRewardItem[3];
            var sp = _objectCache.GetSprite("normalIcon");
            if (GameGlobal.isReviewEnv)
            {
                sp = _objectCache.GetSprite("reviewIcon");
            }

            for (var i = 0; i < 3; i++)
            {
                _dayItems[i] = new NoviceRewardItem(transform.Find($"Content/Day{i + 1}"));
                _dayItems[i].SetIcon(sp);
            }
        }

        private void OnRequestSuccess(System.Collections.Generic.List<NoviceRewardSingleDayData> data)
        {
            _miniLoading.StopLoadingAnim();
            // Indexes data by slot, so the list needs at least three entries. Any extra entries
            // are ignored.
            for (int i = 0; i < _dayItems.Length; i++)
            {
                _dayItems[i].BindData(data[i]);
            }

            // Any running countdown is stopped before a new one starts, so repeated shows or
            // responses never run two tickers at once.
            if (_countDownHandler != null) CoroutineProxy.Stop(_countDownHandler);
            _countDownHandler = CoroutineProxy.Start(StartCountDown());
        }

        private System.Collections.IEnumerator StartCountDown()
        {
            while (true)
            {
                // One-second waits match Count's decrement of one per call.
                yield return Yielders.GetWaitForSeconds(1);
                for (int i = 0; i < _dayItems.Length; i++)
                {
                    _dayItems[i].Count();
                }
            }
        }

        private void OnSetItemHasGot(System.Object agr)
        {
            // The event argument is a zero-based slot index. Values outside 0 to 2 are ignored.
            var day = StringUtils.ToInt(agr);
            if (_dayItems.Length <= day || day < 0) return;

            _dayItems[day].SetItemHasGot();
        }

        public Transform GetFirstRewardNode()
        {
            // Returns the Day1 slot's transform.
            return _dayItems[0].transform;
        }

        protected override void OnDestroy()
        {
            // The countdown coroutine is stopped when the panel is destroyed, so it no longer
            // ticks the items.
            if (_countDownHandler != null) CoroutineProxy.Stop(_countDownHandler);
            _countDownHandler = null;
        }
        
    }
}
