using ValleZo;
using WinType = DummyWorld.WinType;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// Guide of the promoter centre for PromoterCenterInfo.CurStep. A click goes on: the main steps
    /// (PromoterBind up to Done) advance one at a time and each new step is reported to the server;
    /// an extra step after Done is marked seen in the remote cache, which is what the panels that
    /// open it check, and the guide closes.
    /// </summary>
    public class UIPromoterGuide : UISingletonWindow<UIPromoterGuide>
    {
        public override string Bundle => WindowConfig.UIPromoterGuide;
        public override WinType WinType => WinType.Normal;

        private Text _tipText;
        private Button _maskBtn;

        protected override void OnStart()
        {
            base.OnStart();
            isPlayCloseAudio = false;
            var content = transform.Find("content");
            _tipText = content.Find("bubble/text").GetComponent<Text>();
            _maskBtn = content.Find("maskBg").GetComponent<Button>();
            _maskBtn.onClick.AddListener(OnClickMaskBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();
            ShowStep();
        }

        private void ShowStep()
        {
            _tipText.text = Language.GetText("PromoterGuide." + PromoterCenterInfo.CurStep);
        }

        private void OnClickMaskBtn()
        {
            string seenKey = SeenKey(PromoterCenterInfo.CurStep);
            if (seenKey != null)
            {
                RemoteCacheInfo.ReqCacheUpdate(seenKey, "1");
                Close();
                return;
            }
            PromoterCenterInfo.CurStep++;
            NoviceGuideInfo.ReportPromoterGuideStep(PromoterCenterInfo.CurStep);
            if (PromoterCenterInfo.CurStep >= PromoterGuideStep.Done)
                Close();
            else
                ShowStep();
        }

        private static string SeenKey(PromoterGuideStep step)
        {
            switch (step)
            {
                case PromoterGuideStep.InivetFriend: return RemoteCacheKeys.PROMOTER_INIVTE_FRIEND;
                case PromoterGuideStep.InivetReward: return RemoteCacheKeys.PROMOTER_INIVTE_REWARD;
                case PromoterGuideStep.TaskProfit: return RemoteCacheKeys.PROMOTER_TASK_REWARD;
                case PromoterGuideStep.MoreProfit: return RemoteCacheKeys.PROMOTER_MORE_REWARD;
                default: return null;
            }
        }
    }
}
