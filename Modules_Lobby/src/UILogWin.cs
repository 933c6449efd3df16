/*
 * Singleton popup that lists log text newest first. Each Show or Append prepends a timestamp
 * header and the message to a static StringBuilder, then resizes the scroll content to the text's
 * preferred height. Because the builder is static, the log outlives closing the window and is
 * emptied only by the Clear button.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UILogWin : UISingletonWindow<UILogWin>
    {
        /// <summary>
        /// Shared by every open of the window and grows until ClearBtn empties it.
        /// </summary>
        private static System.Text.StringBuilder s_builder = new System.Text.StringBuilder();
        
        public override string Bundle => "Modules_Lobby/CommonUI/UILogWin";
        public override DummyWorld.WinType WinType => DummyWorld.WinType.Popup;

        private Text _text;
        private ScrollRect _scroll;
        private RectTransform _scrollContent;
        private Button _close;
        private Button _clear;

        protected override void OnStart()
        {
            base.OnStart();
            isPlayCloseAudio = false;

            var c = transform.Find("Content");
            _scroll = c.Find("Scroll").GetComponent<ScrollRect>();
            // Scrolling stays off until the first OnShow enables it.
            _scroll.enabled = false;
            _scrollContent = c.Find("Scroll/Viewport/Content").GetComponent<RectTransform>();
            _text = _scrollContent.Find("Text").GetComponent<Text>();

            _close = c.Find("Button").GetComponent<Button>();
            _close.onClick.AddListener(OnCloseBtnClicked);

            _clear = c.Find("ClearBtn").GetComponent<Button>();
            _clear.onClick.AddListener(OnClearBtnClicked);
        }

        private void OnWinShowComplete()
        {
        }

        private void OnCloseBtnClicked()
        {
            Close();
        }

        private void OnClearBtnClicked()
        {
            s_builder.Clear();
            _text.text = s_builder.ToString();
        }

        protected override void OnShow()
        {
            base.OnShow();
            _scroll.enabled = true;

            var str = StringUtils.ToString(param);
            // Inserting at index 0 puts the newest entry on top; each entry is a newline, the time
            // with milliseconds, a blank line, then the text.
            s_builder.Insert(0, $"\n{DateTimeUtils.GetNowStrWithMS()}\n\n" + str);
            _text.text = s_builder.ToString();
            // Height follows the text's preferred height so the ScrollRect can reach all of it.
            _scrollContent.sizeDelta = new Vector2(0, _text.preferredHeight);
        }

        public void Append(object str)
        {
            // Appends are dropped once the shown text passes 2000 characters; Show has no such
            // limit.
            if (_text.text.Length > 2000)
            {
                return;
            }

            var content = StringUtils.ToString(str);
            // Empty or null results add no entry.
            if (string.IsNullOrEmpty(content)) return;
            s_builder.Insert(0, $"\n{DateTimeUtils.GetNowStrWithMS()}\n\n" + content);
            _text.text = s_builder.ToString();
            _scrollContent.sizeDelta = new Vector2(0, _text.preferredHeight);
        }


        public static void Show(object data)
        {
            Instance.Open(data);
        }
    }
}
