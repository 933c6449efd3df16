/*
 * Shows notices that slide down from the top of the screen one at a time, fed from a static queue.
 * ShowTopTip enqueues a TopTipData and opens the window only when the queue was empty. The head
 * stays in the queue while it is on screen. ShowInternal slides it in and waits its stay time,
 * then, with auto-hide, runs HideInternal. HideInternal slides the notice out, dequeues it, and
 * shows the next notice or deactivates the window. The _tweening flag makes a hide wait for the
 * show's slide and stay to finish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UITopTip : UISingletonWindow<UITopTip>
    {
        private const string LOGTAG = "UITopTip";
        private RectTransform _contentNode;
        private RectTransform _bgRect;
        private RectTransform _textRect;
        private Image _bg;
        private Text _text;
        private Button _button;
 
        private const float DEFAULT_STAY_TIME = 2.0f;
        private const float FOREVER_TIME = 100000.0f;
        private const float TWEEN_DURATION = 0.25f;

        /// <summary>
        /// Set from the start of the slide-in until the stay time ends, and again during the
        /// slide-out; HideInternal waits while it is set.
        /// </summary>
        private bool _tweening = false;
        public override WinType WinType
        {
            get { return WinType.TipWindow; }
        }

        public override string Bundle
        {
            get { return "Modules_Lobby/CommonUI/UITopTip"; }
        }

        protected override void OnStart()
        {
            base.OnStart();

            _contentNode = transform.GetComponent<RectTransform>();
            _bg = _contentNode.Find("Image").GetComponent<Image>();
            _bgRect = _bg.GetComponent<RectTransform>();
            _text = _contentNode.Find("Text").GetComponent<Text>();
            _textRect = _text.GetComponent<RectTransform>();
            _button = _contentNode.Find("Button").GetComponent<Button>();
            _button.onClick.AddListener(OnClickArea);
        }

        private TopTipData _data;

        protected override void OnShow()
        {
            base.OnShow();
            _data = param as TopTipData;
            transform.SetAsLastSibling();
            _text.text = _data.message;
            _clickCallBack = _data.clickCallBack;
            CoroutineProxy.Start(ShowInternal());
        }
        
        private void FixContentSize()
        {
            float tWidth = _text.preferredWidth;

            _bgRect.localScale = Vector3.one;
            _textRect.sizeDelta = new Vector2(900.0f, 65.0f);
            // Background width is the text's preferred width plus 200, kept between 512 and 1030.
            // For example, a width of 400 gives 600 and 200 gives 512. A width of 900 gives 1030,
            // with a taller background and text box so the text can wrap.
            if (tWidth + 200.0f < 1000.0f && tWidth + 200.0f > 512.0f)
                _contentNode.sizeDelta = new Vector2(tWidth + 200.0f, 65.0f);
            else if (tWidth + 200.0f > 1000.0f)
            {
                _contentNode.sizeDelta = new Vector2(1030.0f, 65.0f);
                _bgRect.localScale = new Vector3(1.0f, 1.38f);
                _textRect.sizeDelta = new Vector2(900.0f, 90.0f);
            }
            else
            {
                _contentNode.sizeDelta = new Vector2(512.0f, 65.0f);
            }
        }

        public IEnumerator ShowInternal()
        {
            HotFixAudioPlayer.Play("CommonAudios/tips_show.wav");
            
            _tweening = true;
            _contentNode.DOPause();
            _contentNode.anchoredPosition = new Vector2(0, 100);
            Tween tween = _contentNode.DOAnchorPos(Vector2.zero, TWEEN_DURATION);
            FixContentSize();
            yield return tween.WaitForCompletion();

            float startTime = Time.time;
            while (Time.time - startTime < _data.stayTime) yield return 0;

            _tweening = false;
            if (_data.autoHide)
            {
                yield return HideInternal();
            }
        }

        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                // Zero stay time ends a running show's wait loop at once, so the hide follows
                // right after the slide-in.
                _data.stayTime = 0;
                CoroutineProxy.Start(HideInternal());
            }
        }

        private IEnumerator HideInternal()
        {
            // Kept so it can be checked after waiting: if another notice became current in the
            // meantime, this hide belongs to an older one and stops.
            var data = _data;
            while (_tweening)
            {
                yield return 0;
            }
            if (data != _data) yield break;
            _tweening = true;
            _contentNode.DOPause();
            Tween tween = _contentNode.DOAnchorPos(new Vector2(0, 100), TWEEN_DURATION);
            yield return tween.WaitForCompletion();

            _tweening = false;
            // The head is dequeued only if it is the notice that just slid out; then the next one
            // is shown.
            if (_queue.Count != 0 && _queue.Peek() == data)
            {
                _queue.Dequeue();
                ShowNext();
            }
        }

        //管理消除消息的队列
        private static Queue _queue = new Queue();

        private static void ShowNext()
        {
            if (_queue.Count > 0)
            {
                // Peeked, not dequeued: the notice stays at the head until its hide finishes,
                // which keeps later calls queuing behind it.
                var data = _queue.Peek() as TopTipData;
                Show(data);
            }
            else
            {
                UITopTip.Instance.Active(false);
            }
        }

        private static UnityAction _clickCallBack = null;
        public static void Show(string message, UnityAction clickCallBack = null, float staytime = 2.0f, bool autoHide = true)
        {
            // Set only when no notice is on screen; it is overwritten again from the data in
            // OnShow.
            if (_queue.Count == 0) _clickCallBack = clickCallBack;

            ShowTopTip(message, staytime, autoHide, clickCallBack);
        }

        private static void ShowTopTip(string message, float stayTime, bool autoHide,UnityAction clickCallBack)
        {
            // Negative stay times become zero.
            stayTime = Mathf.Max(0, stayTime);

            // A message already waiting or on screen is dropped, so repeated calls do not stack
            // the same notice.
            foreach (TopTipData data in _queue)
            {
                if (data.message == message)
                {
                    //堵住频繁提示
                    return;
                }
            }

            TopTipData data1 = new TopTipData(message, stayTime, autoHide, clickCallBack);

            _queue.Enqueue(data1);
            // A count of one means nothing was showing, so the new notice opens at once; otherwise
            // it waits its turn.
            if (_queue.Count == 1){ ShowNext();}
        }

        public static void Show(TopTipData data)
        {
            Instance.Open(data);
        }

        private void OnClickArea()
        {
            // Clicks do nothing without a callback. After the callback runs it is cleared so a
            // second click cannot run it again, and the notice hides.
            if(_clickCallBack!=null)
            {
                _clickCallBack();
                _clickCallBack = null;
                Hide();
            }
        }
    }
}
