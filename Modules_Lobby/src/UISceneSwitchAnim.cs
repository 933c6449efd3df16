/*
 * A full-screen mask shown during scene switches. OnShow fades a black image from clear to the
 * requested alpha, 0.8 when no data is given. If that alpha is above zero, it then shows the load
 * animation and cycles the loading tips. Every 5 seconds the tip advances through four text keys
 * and the close button appears; clicking it runs the caller's cleanCallback and closes. OnClose
 * fades the mask back to clear and resets the button, animation and label.
 */
using System;
using System.Collections;
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
 {
	public class SceneSwitchData {
		
		/// <summary>
		/// Run when the close button is clicked, before the window closes.
		/// </summary>
		public System.Action cleanCallback;

		/// <summary>
		/// Target mask opacity; 0 fades in nothing and skips the load animation and tips.
		/// </summary>
		public float alpha;
	}

    public class UISceneSwitchAnim : UISingletonWindow<UISceneSwitchAnim>
    {
        public override string Bundle { get { return "Modules_Lobby/CommonUI/UISceneSwitchAnim"; } }

        public override WinType WinType { get { return WinType.WIDGET; } }

		private Image _blackMask;
		private GameObject _sceneLoadAnim;
		private Text _loadLabel;
		private Button _closeBtn;

		private Coroutine _updateLabelHandle;
		private Coroutine _delayHandle;
		private System.Action _cleanCallback;

		private float _fadeTime = 0.2f;

		protected override void OnStart() {
			base.OnStart();
			isPlayCloseAudio = false;
			_blackMask = transform.Find ("Image").GetComponent<Image> ();
			_loadLabel = transform.Find("load_text").GetComponent<Text>();
			_closeBtn = transform.Find("close_btn").GetComponent<Button>();
			_sceneLoadAnim = transform.Find ("scene_load_anim").gameObject;
			_closeBtn.onClick.AddListener(OnCloseCkick);
		}
        protected override void OnShow()
        {
            base.OnShow();
			SceneSwitchData data = (SceneSwitchData)this.param;
			if(null == data) {
				data = new SceneSwitchData();
				data.alpha = 0.8f;
			}
			_cleanCallback = data.cleanCallback;
			float targetAlpha = data.alpha;

            _blackMask.color = new Color32(0, 0, 0, 0);
			// Pauses any fade still running on the mask, such as the close fade-out, before the
			// new fade starts.
			_blackMask.DOPause();
            _blackMask.DOFade(targetAlpha, _fadeTime).OnComplete(() =>
            {
                // Runs only after the fade-in ends, so the animation and tips appear over a fully
                // faded mask.
                _sceneLoadAnim.SetActive(targetAlpha > 0);
                // Stops any earlier tip cycle so that only one runs at a time.
                StopUpdateLoadLabel();
                if(targetAlpha > 0)
                {
                    _updateLabelHandle = CoroutineProxy.Start(UpdateLoadLabel());
                }
            });
        }

		private IEnumerator UpdateLoadLabel()
		{
			int index = 0;
			_loadLabel.text = Language.GetText("Common.loadSceneTip_" + index, true);
			while (true) {
				yield return Yielders.GetWaitForSeconds(5f);
				// The close button appears only after the first 5 seconds and stays until OnClose
				// hides it.
				_closeBtn.gameObject.SetActive(true);
				index++;
				// The index cycles 0, 1, 2, 3, 0, so the keys Common.loadSceneTip_0 to _3 are
				// shown in turn.
				index = (index > 3)? 0 : index; 
				_loadLabel.text = Language.GetText("Common.loadSceneTip_" + index, true);
			}
		}

		private void StopUpdateLoadLabel() {
			if(null != _updateLabelHandle) {
				CoroutineProxy.Stop(_updateLabelHandle);
				_updateLabelHandle = null;
			}
		}

		private void OnCloseCkick()
		{
            if(_cleanCallback != null) {
                // The callback runs before Close, so it happens while the mask is still fully
                // shown.
                _cleanCallback();
			}
			Close();
		}

        protected override void OnClose()
        {
            base.OnClose();
			StopUpdateLoadLabel();
            _blackMask.DOPause();
            // Fades the mask to clear over 0.2 seconds, while the animation, button and label are
            // hidden at once.
            _blackMask.DOFade(0, _fadeTime);
			_sceneLoadAnim.SetActive(false);
			_closeBtn.gameObject.SetActive(false);
			_loadLabel.text = "";
		}

		public static void Show (SceneSwitchData agr) {
			UISceneSwitchAnim.Instance.Open(agr);
		}

		public static void Hide () {
			UISceneSwitchAnim.Instance.Close();
		}
    }
}
