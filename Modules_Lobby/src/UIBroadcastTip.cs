/*
 * Shows lobby broadcast messages one at a time as a scrolling marquee, fed by a static queue that
 * all callers share. Show(string, ...) skips any message whose text is already queued, enqueues a
 * TopTipData, and opens the singleton window when that entry is the only one. OnShow starts
 * ShowInternal, which scrolls the text leftward, waits stayTime and, with autoHide, runs
 * HideInternal. HideInternal dequeues the finished tip, then either opens the next one or fades
 * out and deactivates the window. The _tweening flag makes any hide wait until the scroll and stay
 * time are over.
 */
using System;
using System.Collections;
using DG.Tweening;
using DummyWorld;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 大厅跑马灯控件
    /// </summary>
    public class UIBroadcastTip : UISingletonWindow<UIBroadcastTip>
    {
        private const string LOGTAG = "UIBroadcastTip";
        private const float DEFAULT_STAY_TIME = 2;
        private const float FOREVER_TIME = 100000;

        private const float FADE_DURATION = 0.25f;
        /// <summary>
        /// Seconds of scrolling per unit of text width; a 1000-wide message scrolls for 1000 *
        /// 0.015 = 15 seconds.
        /// </summary>
        private const float MOVE_SPEED = 0.015f;

        public override WinType WinType { get { return WinType.NORMAL; } }
        public override string Bundle { get { return "Modules_Lobby/CommonUI/UIBroadcastTip"; } }

        /// <summary>
        /// Anchored start point of every message; its x also sets the shortest scroll time, 774 *
        /// 0.015 = 11.61 seconds.
        /// </summary>
        private Vector2 TEXT_BEGIN_POS = new Vector2(774, -5);
        private RectTransform _tipRect;
        private RectTransform _textRect;
        private RichText _text;
        private Button _button;
        private CanvasGroup _tipGroup;
        private SkeletonGraphic _bg;

        /// <summary>
        /// True from the start of the scroll to the end of the stay time, and again during the
        /// final fade-out; HideInternal waits for it to clear.
        /// </summary>
        private bool _tweening = false;

        private Coroutine _showHandler;
        private Coroutine _hideHandler;

        /// <summary>
        /// The head of the queue is the tip on screen, and it leaves the queue only when that tip
        /// finishes hiding.
        /// </summary>
        private static Queue _queue = new Queue();
        /// <summary>
        /// Click action of the tip on screen; OnClickArea clears it after one use, so a tip reacts
        /// to a single click.
        /// </summary>
        private static UnityEngine.Events.UnityAction _clickCallBack = null;

        private TopTipData _data;

        protected override void OnStart()
        {
            base.OnStart();
            _tipRect = transform.GetComponent<RectTransform>();

            _tipGroup = transform.Find("Bg/Content").GetComponent<CanvasGroup>();
            _bg = transform.Find("Bg").GetComponent<SkeletonGraphic>();
            _bg.Initialize(false);
            _text = transform.Find("Bg/Content/Mask/Text").GetComponent<RichText>();
            // Text set at startup; OnShow clears it and ShowInternal replaces it, so queued tips
            // never show it.
            _text.text = "ยินดีด้วยผู้เล่น<color=#DB45E$>ลมหนาว ปลายนา</color>ใน<color=#44C4FF>ห้อง1000</color>ของ<color=#3FE74F>ป๊อกเด้ง</color>เล่นไพ่รอบเดียวได้ชนะชิป<color=#EB3259><quadType=image id=0 assetId=ChipIcon assetType=globalAssets scale=0.6/>30K</color>";
            _textRect = _text.GetComponent<RectTransform>();
            _button = transform.Find("Bg/Content/Button").GetComponent<Button>();
            _button.onClick.AddListener(OnClickArea);

            isEnabledUpate = true;
        }
		
        protected override void OnShow()
        {
            base.OnShow();
            // Outside the lobby, or while UIPromoterCenter is open, the whole queue is dropped and
            // the window closes without showing anything.
            if(Global.CurrentSceneType != SceneType.Lobby || UIPromoterCenter.Instance.IsOpened)
            {
                _queue.Clear();
                Close();
            }else
            {
                // param is the TopTipData that Show(TopTipData) passes to Open.
                _data = param as TopTipData;
                UpdateBgAnim(_data.isHitPot);
                transform.SetAsFirstSibling();
                // Cleared so the previous message is not visible during the 0.1 second wait before
                // ShowInternal sets the new text.
                _text.text = "";
                _clickCallBack = _data.clickCallBack;
                _showHandler = CoroutineProxy.Start(ShowInternal());
                UpdateTipPosition();
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            UpdateTipPosition();
        }

        private void UpdateTipPosition()
        {
            // WildDragon table lists place the tip at y -25, all others at -55; OnUpdate reapplies
            // this every frame while the tip is shown.
            float posY = Global.CurrentTableListType == TableListType.WildDragon ? -25 : -55;
            _tipRect.AnchoredPositionY(posY);
        }

        public void UpdateBgAnim(bool isHitPot)
        {
            string animName = isHitPot ? "play1" : "play2";
            _bg.AnimationState.SetAnimation(0, animName, true);
        }
        public IEnumerator ShowInternal()
        {
            Tween tween = null;
            _tweening = true;
            _textRect.anchoredPosition = TEXT_BEGIN_POS;
            yield return new WaitForSeconds(0.1f);
            // Newlines become spaces so the message scrolls as one line and preferredWidth
            // measures its full length.
            _text.text = _data.message.Replace("\n", " ");
            float textWidth = _text.preferredWidth;
            _tipGroup.DOFade(1, FADE_DURATION);
            _bg.DOFade(1, FADE_DURATION);
            // The time scales with text width but never drops below the start x: a 300-wide text
            // still takes 774 * 0.015 = 11.61 seconds, while a 1200-wide one takes 18 seconds.
            float time = textWidth < TEXT_BEGIN_POS.x ? TEXT_BEGIN_POS.x * MOVE_SPEED : textWidth * MOVE_SPEED;
            // Moves the text linearly from x 774 to minus its own width, so the speed is constant.
            tween = _textRect.DOAnchorPos(new Vector2(-textWidth, -5), time).SetEase(Ease.Linear).OnUpdate(() =>
            {
                // If the text transform is gone mid-tween, it falls back to the window's own
                // RectTransform; if that is gone too, the tween is killed without completing.
                if (null == _textRect && null != transform)
                {
                    CDebug.Log("[UIBroadcastTip] DOAnchorPos _textRect is null");
                    _textRect = transform as RectTransform;
                }

                if (null == _textRect)
                {
                    CDebug.Log("[UIBroadcastTip] DOAnchorPos transform is null either");
                    tween.Kill(false);
                }
            });
            yield return tween.WaitForCompletion();
            // The stay time counts from the end of the scroll; Hide sets stayTime to 0 to end this
            // wait early.
            float startTime = Time.time;
            while (Time.time - startTime < _data.stayTime)
                yield return 0;
            _tweening = false;
            // Without autoHide the tip stays until Hide is called, and the queue does not advance.
            if (_data.autoHide)
            {
                yield return HideInternal();
            }
        }

        /// <summary>
        /// Acts only while the window is active; zeroing stayTime lets HideInternal continue once
        /// _tweening clears.
        /// </summary>
        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                _data.stayTime = 0;
                _hideHandler = CoroutineProxy.Start(HideInternal());
            }
        }

        private IEnumerator HideInternal()
        {
            while (_tweening)
            {
                yield return 0;
            }

            // Dequeues only while the tip shown here is still the head of the queue.
            if (_queue.Count > 0 && _queue.Peek() == _data)
            {
                _queue.Dequeue();
                if (_queue.Count > 0)
                {
                    // Reopens the same window with the next tip and does not fade out; OnShow
                    // restarts the scroll.
                    ShowNext();
                }
                else
                {
                    // Last tip: fades the content and background out, then deactivates the window.
                    _tweening = true;
                    Tween tween = _tipGroup.DOFade(0, FADE_DURATION);
                    _bg.DOFade(0, FADE_DURATION);
                    yield return tween.WaitForCompletion();
                    _tweening = false;
                    UIBroadcastTip.Instance.Active(false);
                }
            }
        }

        /// <summary>
        /// Opens the window with the queue head, which stays queued until it is hidden.
        /// </summary>
        private static void ShowNext()
        {
            if (_queue.Count > 0)
            {
                var item = _queue.Peek() as TopTipData;
                Show(item);
            }
        }

        /// <summary>
        /// Sets _clickCallBack only when the queue is empty; OnShow sets it again from each tip's
        /// own data.
        /// </summary>
        public static void Show(string message, bool isHitPot = false, UnityEngine.Events.UnityAction clickCallBack = null, float staytime = 0, bool autoHide = true)
        {
            if (_queue.Count == 0)
            {
                _clickCallBack = clickCallBack;
            }
            ShowTip(message, isHitPot, staytime, autoHide, clickCallBack);
        }

        private static void ShowTip(string message, bool isHitPot, float stayTime, bool autoHide, UnityEngine.Events.UnityAction clickCallBack)
        {
            // A negative stay time becomes 0.
            stayTime = Mathf.Max(0, stayTime);
            // Returns early if any queued tip, including the one on screen, has the same text.
            foreach (TopTipData item in _queue)
            {
                if (item.message == message)
                {
                    return;
                }
            }

            var data = new TopTipData(message, stayTime, autoHide, clickCallBack);
            data.isHitPot = isHitPot;
            _queue.Enqueue(data);
            // Only the first entry starts the display; later entries wait until HideInternal calls
            // ShowNext.
            if (_queue.Count == 1)
            {
                ShowNext();
            }
        }

        public static void Show(TopTipData data)
        {
            UIBroadcastTip.Instance.Open(data);
        }

        /// <summary>
        /// Runs the click action once, then hides the tip; when no action is set, a click does
        /// nothing.
        /// </summary>
        private void OnClickArea()
        {
            if (_clickCallBack != null)
            {
                _clickCallBack();
                _clickCallBack = null;
                Hide();
            }
        }

        /// <summary>
        /// Stops tweens on the text, content group and background without jumping them to their end
        /// values; fields not yet found are skipped.
        /// </summary>
        private void KillAllTween()
        {
            if(_textRect != null)
            {
                _textRect.DOKill(false);
            }
            
            if(_tipGroup != null)
            {
                _tipGroup.DOKill(false);
            }

            if(_bg != null)
            {
                _bg.DOKill(false);
            }
        }

        /// <summary>
        /// Stops the show and hide coroutines and the tweens; the static queue is not touched.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            if (_showHandler != null)
            {
                CoroutineProxy.Stop(_showHandler);
                _showHandler = null;
            }
            if (_hideHandler != null)
            {
                CoroutineProxy.Stop(_hideHandler);
                _hideHandler = null;
            }
            KillAllTween();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KillAllTween();
        }
    }
}
