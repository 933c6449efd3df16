/*
 * Popup that reports the player's daily rank reward. On show it reads the day's rank record and
 * closes at once if there is none. Otherwise it claims today's reward through RankListInfo and
 * shows the rank and chip amount. The get button jumps to the email screen and closes, and
 * PendingShow defers the window while another popup is active.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class UIRankRewardNotif : UISingletonWindow<UIRankRewardNotif> {
        public override string Bundle {
            get { return "Modules_Lobby/RankListModule/RankListPrefab/UIRankRewardNotif"; }
        }

        public override WinType WinType {
            get { return WinType.POPUP; }
        }

        //当前排名
        private Text _rankNo;

        //奖励筹码
        private Text _rewardChipsValue;

        //领取按钮
        private Button _getBtn;

        //关闭按钮
        private Button _closeBtn;

        protected override void OnStart() {
            base.OnStart();
            Transform t = this.transform.Find("content");
            _rankNo = t.Find("rankNo").GetComponent<Text>();
            _rewardChipsValue = t.Find("rewardChips/rewardChipsValue").GetComponent<Text>();
            _getBtn = t.Find("getBtn").GetComponent<Button>();
            _closeBtn = t.Find("closeBtn").GetComponent<Button>();
            _getBtn.onClick.AddListener(OnClickGetBtn);
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow() {
            base.OnShow();
            // With no record for the day, nothing is claimed and the window closes straight away.
            RankWinChipsDay rankWinChipsDay = RankListInfo.GetRankWinChipsDay();
            if (rankWinChipsDay == null) {
                Close();
                return;
            }

            // The claim is sent every time the window is shown with a record, before the values
            // are displayed.
            RankListInfo.RankGetReward(RankType.Today);
            //当前排名
            _rankNo.text = (rankWinChipsDay.rankNo + 1).ToString("");
            //奖励筹码
            long rewardCountByType = rankWinChipsDay.GetRewardDatas().GetRewardCountByType(RewardItemType.chips);
            _rewardChipsValue.text = rewardCountByType.FormatThousands();
        }

        private void OnClickGetBtn() {
            JumpToActionMgr.JumpTo(JumpToActionType.Email);
            Close();
        }

        public static void PendingShow(object param = null) {
            // While another popup is open, the window is queued with PopupMgr instead of opening
            // on top.
            if (PopupMgr.Instance.IsPopupActive()) {
                PopupMgr.Instance.AddToPendingQueue(UIRankRewardNotif.Instance, UIRankRewardNotif.Instance.param);
            }
            else {
                UIRankRewardNotif.Instance.Open(param);
            }
        }
    }
}
