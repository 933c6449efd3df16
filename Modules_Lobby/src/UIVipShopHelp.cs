/*
 * A help window for the VIP shop. OnStart finds the rule text and wires the close button to Close,
 * and OnShow loads the rule text from the "Vip.shopHelp" language key each time the window is
 * shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DummyWorld;

namespace Modules_Lobby
{
    //===========================================
    // vip商城帮助窗口
    //===========================================
    public class UIVipShopHelp : UISingletonWindow<UIVipShopHelp>
    {
        // 窗口类型
        public override WinType WinType { get { return WinType.Mid; } }
        // 窗口资源路径
        public override string Bundle { get { return "Modules_Lobby/VipModule/VipPrefab/UIVipShopHelp"; } }

        private Text _ruleContent;
        private Button _closeBtn;

        protected override void OnStart()
        {
            base.OnStart();

            _ruleContent = transform.Find("content/ruleContent").GetComponent<Text>();
            _closeBtn = transform.Find("content/closeBtn").GetComponent<Button>();

            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Set on every show, not once in OnStart, so the text is looked up again each time.
            _ruleContent.SetText(Language.GetText("Vip.shopHelp"));
        }
    }
}
