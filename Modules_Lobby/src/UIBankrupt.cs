/*
 * The bankruptcy grant window. On each show it hides the claim button, starts a loading spinner
 * after a delay and asks BankruptInfo for fresh grant info. ShowInfo then fills in the counts and
 * rewards and shows the button. Clicking the button claims the grant, and the window closes
 * whether the claim succeeds or fails.
 */
using ValleZo;
using WinType = DummyWorld.WinType;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIBankrupt : UISingletonWindow<UIBankrupt>
    {
        public override string Bundle => "Modules_Lobby/BankruptModule/BankruptPrefab/UIBankrupt";

        public override WinType WinType => WinType.NonFullScreen;

        private Button _getBtn;
        private Button _closeBtn;
        private Text _normalChips;
        private Text _vipChips;
        private Text _vipLevel;
        private Text _remainCount;
        private GameObject _vipRewardNode;

        private MiniLoading _miniLoading;

        /// <summary>
        /// Runs once; the content children must exist under these paths.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            Transform content = transform.Find("content");
            _getBtn = content.Find("getBtn").GetComponent<Button>();
            _normalChips = content.Find("rewards/rewardNormal/chips").GetComponent<Text>();
            _vipChips = content.Find("rewards/rewardVip/chips").GetComponent<Text>();
            _vipLevel = content.Find("rewards/rewardVip/vipLevel").GetComponent<Text>();
            _remainCount = content.Find("remainCount").GetComponent<Text>();

            _vipRewardNode = content.Find("rewards/rewardVip").gameObject;
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();

            Transform miniLoadingTransform = content.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingTransform);

            _getBtn.onClick.AddListener(OnClickGetBtn);
            _closeBtn.onClick.AddListener(Close);

        }

        protected override void OnShow()
        {
            base.OnShow();

            // The button stays hidden until ShowInfo runs, so no claim can be sent before the
            // grant info has loaded.
            _getBtn.gameObject.SetActive(false);
            _miniLoading.DelayShowLoading(0.5f);
            // No fail callback is given, so after an error only OnClose stops the spinner.
            BankruptInfo.ReqGrantInfo(ShowInfo);
        }

        private void ShowInfo()
        {
            _miniLoading.StopLoadingAnim();
            BankruptGrantInfo bankruptGrant = BankruptInfo.GetGrantInfo();
            // Shown as claimed/total, e.g. 1 claimed of 3 gives "1/3".
            _remainCount.text = $"{bankruptGrant.receivedTimes}/{bankruptGrant.totalTimes}";
            long chips = bankruptGrant.GetRewardDatas().GetRewardCountByType(RewardItemType.chips);
            _normalChips.text = chips.FormatThousands();

            RewardDatas vipRewards = bankruptGrant.GetVipRewardDatas();
            // The VIP block is shown only when the VIP reward string holds at least one reward.
            if (vipRewards.Count > 0)
            {
                long vipChipsCount = vipRewards.GetRewardCountByType(RewardItemType.chips);
                _vipChips.text = vipChipsCount.FormatThousands();
                _vipLevel.text = "V" + Global.user.vipLevel;
                _vipRewardNode.SetActive(true);
            }
            else
            {
                _vipRewardNode.SetActive(false);
            }

            _getBtn.gameObject.SetActive(true);
        }

        private void OnClickGetBtn()
        {
            BankruptInfo.GrantReceive(GrantReceiveSuccess, () =>
            {
                Close();
            });
        }

        private void GrantReceiveSuccess()
        {
            Close();
        }

        /// <summary>
        /// Stops the spinner in case the window closes before the grant info arrives.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            if(_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }
    }
}
