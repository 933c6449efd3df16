/*
 * Room-scene version of the marquee, with its own static TopTipData queue, duplicate check,
 * scroll-stay-hide cycle and ShowNext chaining; it refuses to show in the lobby. Before each tip,
 * OnShow picks a short or long layout by scene type. That choice sets the active Spine background,
 * the content size, the scroll start point and the window position. ShowInternal scrolls the text
 * from TEXT_BEGIN_POS to minus its width, waits stayTime and, with autoHide, runs HideInternal.
 * HideInternal removes the head and either opens the next tip or fades out and deactivates the
 * window.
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
    public class UIRoomBroadcastTip : UISingletonWindow<UIRoomBroadcastTip>
    {
        private const string LOGTAG = "UIRoomBroadcastTip";
        private const float DEFAULT_STAY_TIME = 2;
        private const float FOREVER_TIME = 100000;

        private const float FADE_DURATION = 0.25f;
        /// <summary>
        /// Seconds per unit of width; the shortest scroll is 300 * 0.02 = 6 seconds in the short
        /// layout and 480 * 0.02 = 9.6 seconds in the long one.
        /// </summary>
        private const float MOVE_SPEED = 0.02f;

        public override WinType WinType { get { return WinType.NORMAL; } }
        public override string Bundle { get { return "Modules_Lobby/CommonUI/UIRoomBroadcastTip"; } }

        /// <summary>
        /// Not constant: UpdateLayout resets it to (300, 0) or (480, 0) for each tip, which also
        /// sets the shortest scroll time.
        /// </summary>
        private Vector2 TEXT_BEGIN_POS = new Vector2(480, 0);

        private RectTransform _textRect;

        /// <summary>
        /// The Bg node; UpdateLayout sets its width for the current layout.
        /// </summary>
        private RectTransform _contentNode;

        private RichText _text;
        private Button _button;
        private CanvasGroup _tipGroup;
        /// <summary>
        /// Refers to whichever of _bgLong or _bgShort is active; UpdateLayout assigns it, so it is
        /// null until the first show.
        /// </summary>
        private SkeletonGraphic _bg;
        private SkeletonGraphic _bgLong;
        private SkeletonGraphic _bgShort;

        /// <summary>
        /// Set during the scroll, the stay time and the final fade; HideInternal waits while it is
        /// true.
        /// </summary>
        private bool _tweening = false;

        private Coroutine _showHandler;
        private Coroutine _hideHandler;

        /// <summary>
        /// Separate from the lobby window's queue; its head is the tip currently shown.
        /// </summary>
        private static Queue _queue = new Queue();
        private static UnityEngine.Events.UnityAction _clickCallBack = null;

        private TopTipData _data;

        protected override void OnStart()
        {
            base.OnStart();
            _contentNode = transform.Find("Bg").GetComponent<RectTransform>();
            _tipGroup = transform.Find("Bg/Content").GetComponent<CanvasGroup>();

            _bgLong = transform.Find("Bg/SpineLong").GetComponent<SkeletonGraphic>();
            _bgLong.Initialize(false);
            _bgShort = transform.Find("Bg/SpineShort").GetComponent<SkeletonGraphic>();
            _bgShort.Initialize(false);

            _text = transform.Find("Bg/Content/Mask/Text").GetComponent<RichText>();
            _text.text = "ยินดีด้วยผู้เล่น<color=#DB45E$>ลมหนาว ปลายนา</color>ใน<color=#44C4FF>ห้อง1000</color>ของ<color=#3FE74F>ป๊อกเด้ง</color>เล่นไพ่รอบเดียวได้ชนะชิป<color=#EB3259><quadType=image id=0 assetId=ChipIcon assetType=globalAssets scale=0.6/>30K</color>";
            _textRect = _text.GetComponent<RectTransform>();
            _button = transform.Find("Bg/Content/Button").GetComponent<Button>();
            _button.onClick.AddListener(OnClickArea);
        }
		
        protected override void OnShow()
        {
            // In the lobby, the room queue is cleared and the window closes; base.OnShow runs only
            // when a tip will actually show.
            if(Global.CurrentSceneType == SceneType.Lobby)
            {
                _queue.Clear();
                Close();
            }else
            {
                base.OnShow();
                _data = param as TopTipData;
                // Must run before UpdateBgAnim and ShowInternal, which read _bg and
                // TEXT_BEGIN_POS.
                UpdateLayout();
                UpdateBgAnim(_data.isHitPot);
                transform.SetAsFirstSibling();
                UpdateTipPotision();
                _text.text = "";
                _clickCallBack = _data.clickCallBack;
                _showHandler = CoroutineProxy.Start(ShowInternal());
            }
        }

        private bool IsShort()
        {
            // Nineke, Baccarat, Hilo and DragonTiger use the short layout; every other scene uses
            // the long one.
            return Global.CurrentSceneType == SceneType.Nineke || Global.CurrentSceneType == SceneType.Baccarat || Global.CurrentSceneType == SceneType.Hilo || Global.CurrentSceneType == SceneType.DragonTiger;
        }

        private void UpdateLayout()
        {
            bool isShort = IsShort();
            _bgLong.gameObject.SetActive(!isShort);
            _bgShort.gameObject.SetActive(isShort);
            // Both Spine backgrounds are initialized in OnStart, so switching between them here
            // needs no setup.
            _bg = isShort ? _bgShort : _bgLong;
            if (isShort)
            {
                // Short layout: content 340 wide, text starting at x 300. Long layout: content 536
                // wide, text starting at x 480.
                _contentNode.sizeDelta = new Vector2(340, 49);
                TEXT_BEGIN_POS = new Vector2(300, 0);
            }
            else
            {
                _contentNode.sizeDelta = new Vector2(536, 49);
                TEXT_BEGIN_POS = new Vector2(480, 0);
            }
        }

        /// <summary>
        /// Sets the window's anchored position by scene, once per show; unlisted scenes stay at (0,
        /// 0), Hilo moves to (-345, -82) and WildDragon to (0, -50).
        /// </summary>
        private void UpdateTipPotision()
        {
            RectTransform rectTransform = this.transform.GetComponent<RectTransform>();
            float offsetX = 0;
            float offestY = 0;
            if (Global.CurrentSceneType == SceneType.Nineke)
            {
                offsetX = 195;
            }
            else if (Global.CurrentSceneType == SceneType.DragonTiger)
            {
                offsetX = 350;
            }
            else if (Global.CurrentSceneType == SceneType.Hilo)
            {
                offsetX = -345;
                offestY = -82;
            }
            else if (Global.CurrentSceneType == SceneType.WildDragon)
            {
                offestY = -50;
            }
            else if (Global.CurrentSceneType == SceneType.Baccarat)
            {
                offsetX = -200;
            }
            rectTransform.AnchoredPositionX(offsetX);
            rectTransform.AnchoredPositionY(offestY);
        }

        public void UpdateBgAnim(bool isHitPot)
        {
            // The long layout plays play3 or play4 and the short layout play7 or play8; isHitPot
            // selects the first of each pair.
            string animName = isHitPot ? "play3" : "play4";
            if (IsShort())
            {
                animName = isHitPot ? "play7" : "play8";
            }
            _bg.AnimationState.SetAnimation(0, animName, true);
        }
        public IEnumerator ShowInternal()
        {
            _tweening = true;
            Tween tween = null;
            _textRect.anchoredPosition = TEXT_BEGIN_POS;
            yield return new WaitForSeconds(0.1f);
            // Newlines are flattened so preferredWidth gives the width of a single scrolling line.
            _text.text = _data.message.Replace("\n", " ");
            float textWidth = _text.preferredWidth;
            _tipGroup.DOFade(1, FADE_DURATION);
            _bg.DOFade(1, FADE_DURATION);
            // A 400-wide text takes 400 * 0.02 = 8 seconds in the short layout; in the long layout
            // it is raised to 480 * 0.02 = 9.6 seconds.
            float time = textWidth < TEXT_BEGIN_POS.x ? TEXT_BEGIN_POS.x * MOVE_SPEED : textWidth * MOVE_SPEED;
            // The y of 0 matches TEXT_BEGIN_POS, so the text moves only horizontally.
            tween = _textRect.DOAnchorPos(new Vector2(-textWidth, 0), time).SetEase(Ease.Linear).OnUpdate(() =>
            {
                // Falls back to the window's transform if the text transform is gone, and kills
                // the tween without completing it if both are gone.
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
            float startTime = Time.time;
            // Hide zeroes stayTime so this loop ends on its next check.
            while (Time.time - startTime < _data.stayTime)
                yield return 0;
            _tweening = false;
            // Without autoHide the tip stays up until Hide is called.
            if (_data.autoHide)
            {
                yield return HideInternal();
            }
        }

        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                // Ending the stay time lets the queued HideInternal proceed once _tweening is
                // false.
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

            // Removes the tip only while it is still the queue head.
            if (_queue.Count > 0 && _queue.Peek() == _data)
            {
                _queue.Dequeue();
                if (_queue.Count > 0)
                {
                    // Moves straight to the next tip without fading; OnShow redoes the layout for
                    // it.
                    ShowNext();
                }
                else
                {
                    // Fades the content and background out together, waits on the content fade,
                    // then deactivates the window.
                    _tweening = true;
                    Tween tween = _tipGroup.DOFade(0, FADE_DURATION);
                    _bg.DOFade(0, FADE_DURATION);
                    yield return tween.WaitForCompletion();
                    _tweening = false;
                    UIRoomBroadcastTip.Instance.Active(false);
                }
            }
        }

        private static void ShowNext()
        {
            if (_queue.Count > 0)
            {
                var item = _queue.Peek() as TopTipData;
                // Opens the window with the head entry, which stays queued until it is hidden.
                Show(item);
            }
        }

        public static void Show(string message, bool isHitPot = false, UnityEngine.Events.UnityAction clickCallBack = null, float staytime = 0, bool autoHide = true)
        {
            // Only a tip arriving at an empty queue sets the click action here; OnShow later sets
            // it from each tip's data.
            if (_queue.Count == 0)
                _clickCallBack = clickCallBack;
            ShowTip(message, isHitPot, staytime, autoHide, clickCallBack);
        }

        private static void ShowTip(string message, bool isHitPot, float stayTime, bool autoHide, UnityEngine.Events.UnityAction clickCallBack)
        {
            stayTime = Mathf.Max(0, stayTime);
            // A message whose text matches any queued entry is dropped.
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
            // A single entry means nothing is showing, so display starts now; otherwise the tip
            // waits its turn.
            if (_queue.Count == 1)
            {
                ShowNext();
            }
        }

        public static void Show(TopTipData data)
        {
            UIRoomBroadcastTip.Instance.Open(data);
        }

        /// <summary>
        /// Clears the action after one call, so repeated clicks do not run it again.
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
        /// _bg stays null until the first show, so each field is checked before its tweens are
        /// killed.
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
        /// Stopping both coroutines keeps a hidden window from advancing the queue or fading on its
        /// own.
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
