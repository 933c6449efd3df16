/*
 * Shows a short message in the middle of the screen, using a single reused window. The static Show
 * calls wrap the message, stay time and auto-hide flag into a UICenterTipData and open the window.
 * OnShow sets the text and starts ShowInternal, which slides the panel in, waits the stay time and
 * closes the window if auto-hide is set.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby 
{
    public class UICenterTipData
    {
        public string message;
        public float stayTime;
        public bool autoHide;

        public UICenterTipData(string message, float stayTime, bool autoHide)
        {
            this.message = message;
            this.stayTime = stayTime;
            this.autoHide = autoHide;
        }
    }

    public class UICenterTip : UISingletonWindow<UICenterTip>
    {
        private RectTransform _contentNode;
        private Text _contentText;
        private UICenterTipData _data;

        private const float TweenDuration = 0.25f;

        public override WinType WinType
        {
            get { return WinType.TipWindow; }
        }

        public override string Bundle
        {
            get { return "Modules_Lobby/CommonUI/UICenterTip"; }
        }

        Coroutine _showHandler;

        protected override void OnStart()
        {
            base.OnStart();

            _contentNode = transform.Find("content").GetComponent<RectTransform>();
            _contentText = _contentNode.Find("contentText").GetComponent<Text>();
        }
             
        protected override void OnShow() 
        {
            base.OnShow();
            _data = param as UICenterTipData;
            transform.SetAsLastSibling();
            _contentText.text = _data.message;
            
            // Stopping the previous run keeps an earlier tip's timer from closing the window while
            // a newer message is showing.
            if (_showHandler != null) CoroutineProxy.Stop(_showHandler);
            _showHandler = CoroutineProxy.Start(ShowInternal());
        }

        public IEnumerator ShowInternal()
        {
            // The panel starts 81 units below its rest position and slides up to zero over
            // TweenDuration.
            _contentNode.anchoredPosition = new Vector2(0, -81);
            Tween tween = _contentNode.DOAnchorPos(Vector2.zero, TweenDuration);
            
            yield return tween.WaitForCompletion();

            float startTime = Time.time;
            while (Time.time - startTime < _data.stayTime) yield return 0;
            // With autoHide false the tip stays after this wait until something else closes it.
            if (_data.autoHide)
            {
                _showHandler = null;
                Close();
            }
        }

        
        public static void Show(string message, float staytime = 2.0f, bool autoHide = true)
        {
            UICenterTipData data = new UICenterTipData(message, staytime, autoHide);
            Show(data);
        }
		
        public static void Show(UICenterTipData data)
        {
            Instance.Open(data);
        }
      
    }
}
