/*
 * Shows a web page in an embedded UniWebView inside a reused window. The caller passes an
 * OpenWebviewParams. OnShow sets the view frame, URL-decodes the address, then loads and shows it;
 * the close button closes the window.
 */
using DummyWorld;
using UDBFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using DG.Tweening;

namespace Modules_Lobby
{
    public class OpenWebviewParams
    {
        public string url;
        public Rect frame;
    }

    public class UIWebview : UISingletonWindow<UIWebview>
    {
        private UniWebView _webview;
        private Button _closeBtn;
        public override string Bundle
        {
            get
            {
                return "Modules_Lobby/CommonUI/UIWebview";
            }
        }
        public override WinType WinType
        {
            get
            {
                return WinType.TipWindow;
            }
        }

        /// <summary>
        /// Replaced in OnStart by a frame scaled to the screen.
        /// </summary>
        private Rect _defaultFrame = new Rect(((Screen.width - WIDTH) / 2), ((Screen.height - HEIGHT) / 2), WIDTH, HEIGHT);
        const int HEIGHT = 396;
        const int WIDTH = 692;
        float widthFactor;
        float heightFactor;

        protected override void OnStart()
        {
            base.OnStart();
            _webview = transform.Find("UniWebview").GetComponent<UniWebView>();
            _closeBtn = transform.Find("Button").GetComponent<Button>();
            widthFactor = Screen.width / Utils.DesignedResolution.x;
            heightFactor = Screen.height / Utils.DesignedResolution.y;
            // The 692 by 396 box is scaled by the ratio of screen to designed resolution and
            // centered. With a 2560 by 1440 screen and a 1280 by 720 design, it becomes 1384 by
            // 792 at (588, 324).
            _defaultFrame = new Rect((Screen.width - WIDTH * widthFactor) / 2, (Screen.height - HEIGHT * heightFactor) / 2, WIDTH * widthFactor, HEIGHT * heightFactor);
            _closeBtn.onClick.AddListener(this.Close);
        }

        protected override void OnShow()
        {
            base.OnShow();
            OpenWebviewParams openParam = param as OpenWebviewParams;
            // A zero Rect means no frame was chosen, so the default centered frame is used.
            _webview.Frame = openParam.frame.Equals(Rect.zero) ? _defaultFrame : openParam.frame;
            string finalUrl = HttpUrlDecode.UrlDecode(openParam.url);
            CDebug.Log(DebugType.USUAL, "[UIWebView OnShow] finalUrl = {0}", finalUrl);
            _webview.Load(finalUrl);
            _webview.Show();
            _webview.OnPageFinished += (UniWebView view, int statusCode, string url) => {
            };
            
        }
    }
}
