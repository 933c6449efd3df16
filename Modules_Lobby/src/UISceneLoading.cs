/*
 * A widget that shows a loading icon and an optional tip, configured by the SceneLoadingData
 * passed as the open parameter. OnShow always clears the label and starts the icon; when data is
 * present it shows the tip and may start two closing coroutines. One polls Global.IsGameConnected
 * every 0.5 seconds and the other closes after timeoutAutoClose seconds. OnClose stops both and
 * the icon animation, so whichever closes first ends everything.
 */
using System.Collections;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class SceneLoadingData {

        public float showDelay;

        /// <summary>
        /// Seconds before the window closes itself; 0 or less means no timeout.
        /// </summary>
        public int timeoutAutoClose;

        public bool clickClose = false;
        /// <summary>
        /// 当达成条件时自动关闭
        /// </summary>
        /// <value><c>true</c> if status; otherwise, <c>false</c>.</value>
        public bool autoCloseWhenGameConnected = false;

        public string tip = "";
    }

    public class UISceneLoading : UISingletonWindow < UISceneLoading > {

        private MiniLoading _loadingIcon;

        private Text _tipLabel;

        public override string Bundle {
            get {
                return "Modules_Lobby/CommonUI/UISceneLoading";
            }
        }

        public override WinType WinType {
            get {
                return WinType.WIDGET;
            }
        }

        protected override void OnStart () {
            base.OnStart ();
            isPlayCloseAudio = false;
            _loadingIcon = new MiniLoading (transform.Find ("MiniLoading"));
            _tipLabel = transform.Find ("tip_label").GetComponent<Text> ();
        }

        protected override void OnShow () {
            base.OnShow ();
            SceneLoadingData data = this.param as SceneLoadingData;
            _tipLabel.text = "";
            _loadingIcon.PlayLoadingAnim ();
            // With no data only the icon shows, and the window stays until something calls Close.
            if (data == null) return;

            CDebug.Log (DebugType.Altalix, "[UISceneLoading OnShow] data.status = {0} data.tip = {1}", data.clickClose, data.tip);
            _tipLabel.text = data.tip;
            if (data.autoCloseWhenGameConnected) {
                _autoCloseHandler = CoroutineProxy.Start (CheckIsConnectGame ());
            }

            if (data.timeoutAutoClose > 0) {
                _timeoutCloseHandler = CoroutineProxy.Start (CheckTimeoutClose (data.timeoutAutoClose));
            }
        }

        private IEnumerator CheckIsConnectGame () {
            // Runs until OnClose stops it; a connection made at 0.2 seconds closes the window at
            // the 0.5 second check.
            while (true) {
                yield return Yielders.GetWaitForSeconds (0.5f);
                if (Global.IsGameConnected) Close ();
            }
        }

        private IEnumerator CheckTimeoutClose (int timeout) {
            // A timeout of 3 closes the window 3 seconds after it opens, unless it has already
            // closed.
            yield return Yielders.GetWaitForSeconds (timeout);
            Close ();
        }

        private Coroutine _autoCloseHandler;
        private Coroutine _timeoutCloseHandler;
        protected override void OnClose () {
            base.OnClose ();
            if (_autoCloseHandler != null) {
                CoroutineProxy.Stop (_autoCloseHandler);
                _autoCloseHandler = null;
            }
            if (_timeoutCloseHandler != null) {
                CoroutineProxy.Stop (_timeoutCloseHandler);
                _timeoutCloseHandler = null;
            }
            if (_loadingIcon == null) return;
            _loadingIcon.StopLoadingAnim ();
        }
    }
}
