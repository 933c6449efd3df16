/*
 * Shows the first-charge gift offer. On each show it hides the info block, asks for a delayed
 * loading indicator and requests the first-charge package. When the package data arrives it fills
 * in the price, rebate and chip counts. Displaying the data also stores a timestamp under
 * IsOpenFirstChargeToday and clears the lobby red dot. The buy button hands the package's payment
 * list to the payment-select window. On the Spine side, AnimEvent reveals the info through its
 * CanvasGroup and OnAnimComplete switches to a looping play_2.
 */
using DG.Tweening;
using DummyWorld;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Modules_Lobby {
    public class FirshChargePanel : UIPanel
    {
        private Transform _infoNode;
        private Button _buyBtn;
        private Text _originalChips; // 原价筹码
        private Text _chipsText; // 优惠后筹码
        private Text _percent; // 优惠百分比
        private SkeletonGraphic _bgAnim;
        private MiniLoading _miniLoading;
        
        public override string Bundle  => "Modules_Lobby/FirstChargeModule/FirstChargePrefab/FirstChargePanel";

        public FirshChargePanel(Transform parent) : base(parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            // Each lookup assumes this child path exists in the prefab; a missing node gives null
            // and the chained Find or GetComponent then throws.
            _infoNode = transform.Find("info");
            _buyBtn = _infoNode.Find("buyBtn").GetComponent<Button>();
            _originalChips = _infoNode.Find("originalChips").GetComponent<Text>();
            _chipsText = _infoNode.Find("chipsNode/chipsText").GetComponent<Text>();
            _percent = _infoNode.Find("percentNode/percent").GetComponent<Text>();
            _bgAnim = transform.Find("bgAnim").GetComponent<SkeletonGraphic>();
            
            _buyBtn.onClick.AddListener(OnClickBuyBtn);
            var loadingTrans = _infoNode.Find("MiniLoading");
            _miniLoading = new MiniLoading(loadingTrans);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Kept hidden until ShowInfo has data, so values from an earlier show are not visible
            // while the request is running.
            _infoNode.gameObject.SetActive(false);
            // Asks for the loading indicator with a 0.5 second delay.
            _miniLoading.DelayShowLoading(0.5f);
            // ShowInfo is the success callback; on failure the loading indicator is only stopped
            // and the info stays hidden.
            GiftPackageInfo.ReqPackageInfoByType(GiftPackageType.FirstCharge, ShowInfo, () =>
            {
                _miniLoading.StopLoadingAnim();
            });
        }

        private void AnimEvent(TrackEntry trackEntry, Event e)
        {
            // Only the Spine event named showContent makes the info visible, by raising its
            // CanvasGroup alpha to 1.
            if ("showContent".Equals(e.Data.Name))
            {
                _infoNode.GetComponent<CanvasGroup>().alpha = 1;
            }
           
            
        }
        private void OnAnimComplete(TrackEntry trackEntry)
        {
            // Once the current track finishes, track 0 switches to play_2 and loops.
            _bgAnim.AnimationState.SetAnimation(0,"play_2",true);
        }

        private void ShowInfo()
        {
            // The reply can arrive after the panel has closed, and then nothing is touched.
            if (!IsOpened) return;
            _miniLoading?.StopLoadingAnim();
            var data = GiftPackageInfo.GetPackageDetailByType(GiftPackageType.FirstCharge) as FirstChargePackageDetail;
            // A missing detail, or one of another type that makes the cast give null, leaves the
            // info hidden.
            if (data == null) return;
            _infoNode.gameObject.SetActive(true);
            // 设置各种参数
            _buyBtn.GetComponentInChildren<Text>().text = Utils.FormatTHB(data.price) + data.currency;
            _percent.text = data.rebate + "%";
            _originalChips.text = data.originChips.FormatThousands();
            _chipsText.text = data.currentChips.FormatThousands();
            // 打开首充面板，清理红点
            UserPrefs.SetString("IsOpenFirstChargeToday", StringUtils.ToString(DateTimeUtils.GetTimeStamp(false), ""));
            LobbyMgr.Instance.UpdateFirstChargeRedDot(false);
        }

        private void OnClickBuyBtn()
        {
            // Reads the cached detail again instead of keeping the one ShowInfo used.
            var data = GiftPackageInfo.GetPackageDetailByType(GiftPackageType.FirstCharge) as FirstChargePackageDetail;
            UIPaymentSelectData uipsd = new UIPaymentSelectData();
            uipsd.payments = data.paymentList;
            uipsd.goodsName = Language.GetText("GiftPackCenter.packName_" + GiftPackageType.FirstCharge);
            uipsd.paymentType = MolCashcardPaymentType.shopGiftPkg;
            UIPaymentSelect.Instance.Open(uipsd);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Stops the indicator in case the panel closes before the reply arrives.
            _miniLoading?.StopLoadingAnim();
        }
    }
}
