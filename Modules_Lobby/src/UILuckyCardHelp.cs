/*
 * Shows the lucky-card help window with the obtain and exchange rules as localized text inside a
 * scroll view.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UILuckyCardHelp : UISingletonWindow<UILuckyCardHelp>
    {
        private Button _closeBtn;
        private Text _obtainRule;
        private Text _exchangeRule;
        private ScrollRect _scrollRect;

        public override WinType WinType => WinType.Small;
        public override string Bundle => "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardHelp";

        protected override void OnStart()
        {
            base.OnStart();

            var contentTrans = transform.Find("content");
            _closeBtn = contentTrans.Find("closeBtn").GetComponent<Button>();
            _obtainRule = contentTrans.Find("Scroll/Viewport/Content/obtainRule/Text").GetComponent<Text>();
            _exchangeRule = contentTrans.Find("Scroll/Viewport/Content/exchangeRule/Text").GetComponent<Text>();
            _scrollRect = contentTrans.Find("Scroll").GetComponent<ScrollRect>();
            _closeBtn.onClick.AddListener(Close);
        }

        /// <summary>
        /// Setting verticalNormalizedPosition to 1 scrolls the view to the top, so each opening
        /// starts at the first rule rather than where the last one was left.
        /// </summary>
        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            _scrollRect.verticalNormalizedPosition = 1f;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Both rule texts are read again on every show, so they follow the current localized
            // strings.
            _obtainRule.SetText(Language.GetText("LuckyCard.obtainRule"));
            _exchangeRule.SetText(Language.GetText("LuckyCard.exchangeRule"));
        }
    }
}
