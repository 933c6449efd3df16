// Stand-in for the main app's UI widgets (not the app's code). Each is a component whose state is held in the
// engine stand-in's own widgets (Text, Button, Toggle, ScrollRect), which is what the screen shows.
// Missing art: sprites are blank placeholders named after what was asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;

namespace DummyWorld
{
    /// <summary>A text with markup; the stand-in keeps the text as it is given.</summary>
    public class RichText : Text
    {
        public void SetText(string value) { text = value; }
    }

    /// <summary>The art a prefab keeps at hand. Missing art: every sprite is a blank placeholder of the asked name, a
    /// skeleton a blank asset of that name, and an atlas holds as many sprites to count as its placeholder gives ("atlases").</summary>
    public class ObjectCache : MonoBehaviour
    {
        readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        Sprite Blank(string key, string name)
        {
            if (!_sprites.TryGetValue(key, out var s)) _sprites[key] = s = SpriteCache.Blank(name);
            return s;
        }

        public Sprite GetSprite(string name) => Blank(name, name);
        public Sprite GetAltasSprite(string atlas, string name) => Blank(atlas + "/" + name, name);
        internal readonly Dictionary<string, int> AtlasSpriteCounts = new Dictionary<string, int>();
        public int GetAltasSpriteCount(string atlas) => AtlasSpriteCounts.TryGetValue(atlas, out var n) ? n : 0;
        public SkeletonDataAsset GetSkeletonData(string name) => new SkeletonDataAsset { name = name };
    }

    /// <summary>The styles of NormalButton. A class of named values rather than an enum, so that the ValleZo name of
    /// the framework gives the same values (ValleZo.NormalBtnStyle.Red is a DummyWorld.NormalBtnStyle).</summary>
    public class NormalBtnStyle
    {
        readonly string _name;
        protected NormalBtnStyle() { }
        NormalBtnStyle(string name) { _name = name; }
        public override string ToString() => _name;
        public static readonly NormalBtnStyle Red = new NormalBtnStyle("Red");
        public static readonly NormalBtnStyle Highlight = new NormalBtnStyle("Highlight");
        public static readonly NormalBtnStyle Normal = new NormalBtnStyle("Normal");
        public static readonly NormalBtnStyle ImportantHighlight = new NormalBtnStyle("ImportantHighlight");
        public static readonly NormalBtnStyle Purple = new NormalBtnStyle("Purple");
        public static readonly NormalBtnStyle Gray = new NormalBtnStyle("Gray");
        public static readonly NormalBtnStyle WarningNormalStyle = new NormalBtnStyle("WarningNormalStyle");
        public static readonly NormalBtnStyle NormalNormalStyle = new NormalBtnStyle("NormalNormalStyle");
        public static readonly NormalBtnStyle Blue = new NormalBtnStyle("Blue");
        public static readonly NormalBtnStyle Green = new NormalBtnStyle("Green");
        public static readonly NormalBtnStyle green = new NormalBtnStyle("green");
        public static readonly NormalBtnStyle Middle = new NormalBtnStyle("Middle");
        public static readonly NormalBtnStyle Violet = new NormalBtnStyle("Violet");
        public static readonly NormalBtnStyle Yellow = new NormalBtnStyle("Yellow");
        public static readonly NormalBtnStyle GrayWithShadow = new NormalBtnStyle("GrayWithShadow");
        public static readonly NormalBtnStyle Special = new NormalBtnStyle("Special");
        public static readonly NormalBtnStyle GreenAndRed = new NormalBtnStyle("GreenAndRed");
        public static readonly NormalBtnStyle RedAndGreen = new NormalBtnStyle("RedAndGreen");
        public static readonly NormalBtnStyle yellow = new NormalBtnStyle("yellow");
        public static readonly NormalBtnStyle multColor3 = new NormalBtnStyle("multColor3");
        public static readonly NormalBtnStyle grey = new NormalBtnStyle("grey");
        public static readonly NormalBtnStyle ORANGE = new NormalBtnStyle("ORANGE");
        public static readonly NormalBtnStyle YELLOW = new NormalBtnStyle("YELLOW");
        public static readonly NormalBtnStyle Orange = new NormalBtnStyle("Orange");
        public static readonly NormalBtnStyle Disabled = new NormalBtnStyle("Disabled");
        public static readonly NormalBtnStyle Active3 = new NormalBtnStyle("Active3");
        public static readonly NormalBtnStyle Shrink = new NormalBtnStyle("Shrink");
    }

    /// <summary>The app's standard button: its label is the child Text, its state the Button's interactable.
    /// The style picks the button's art, which is missing here.</summary>
    public class NormalButton : MonoBehaviour
    {
        public NormalBtnStyle ButtonType { get; set; }

        Text Label
        {
            get
            {
                var label = GetComponentInChildren<Text>(true);
                if (label != null) return label;
                var go = new GameObject("Text", typeof(RectTransform), typeof(Text));
                go.transform.SetParent(transform, false);
                return go.GetComponent<Text>();
            }
        }

        public void SetButtonLabel(string label) { Label.text = label; }
        public void SetButtonEnabled() { SetInteractable(true); }
        public void SetButtonDisabled() { SetInteractable(false); }

        void SetInteractable(bool value)
        {
            var button = GetComponent<Button>();
            if (button != null) button.interactable = value;
        }
    }

    /// <summary>A text outline effect; it changes only how the text is drawn.</summary>
    public class OutlineEx : MonoBehaviour
    {
        public int OutlineWidth { get; set; } = 1;
        public Color OutlineColor { get; set; } = Color.black;
        public Color EffectColor { get; set; } = Color.black;
    }

    /// <summary>A countdown on the frame clock: the Text on the same object shows the time left ("HH:mm:ss", inside the
    /// format when one is given), a second callback runs at each second, a remain callback once when the time left
    /// reaches its mark, and the end callback when it reaches zero. It pauses while the object is inactive.</summary>
    public class UIDownTimeLabel : MonoBehaviour
    {
        float _end;
        string _format;
        Action _onEnd, _onSecond;
        int _remainMark = -1;
        Action<long> _onRemain;
        bool _running, _remainCalled;

        public void StartDownTime(long seconds, Action onEnd) { StartDownTime(seconds, null, onEnd); }
        public void StartDownTime(long seconds, string format = null, Action onEnd = null, Action onSecond = null)
        {
            base.StopAllCoroutines();
            _end = Time.time + seconds;
            _format = format;
            _onEnd = onEnd;
            _onSecond = onSecond;
            _running = true;
            _remainCalled = false;
            ShowTime();
            CheckRemain();
            if (gameObject.activeInHierarchy) StartCoroutine(Count());
        }

        public void SetRemainCallback(int seconds, Action<long> callback)
        {
            _remainMark = seconds;
            _onRemain = callback;
        }

        public long GetRemainTime() => Math.Max(0L, (long)Math.Ceiling(_end - Time.time - 0.001f));

        public void SetText(string value)
        {
            var label = GetComponent<Text>();
            if (label != null) label.text = value;
        }

        /// <summary>Stops the countdown without calling back.</summary>
        public new void StopAllCoroutines()
        {
            _running = false;
            base.StopAllCoroutines();
        }

        void OnEnable()
        {
            if (!_running) return;
            base.StopAllCoroutines();
            StartCoroutine(Count());
        }

        IEnumerator Count()
        {
            for (long left = GetRemainTime(); left > 0; left = GetRemainTime())
            {
                yield return new WaitForSeconds(_end - Time.time - (left - 1));
                ShowTime();
                CheckRemain();
                _onSecond?.Invoke();
            }
            _running = false;
            _onEnd?.Invoke();
        }

        void ShowTime()
        {
            var time = DateTimeUtils.ConvertTime(GetRemainTime());
            SetText(string.IsNullOrEmpty(_format) ? time : _format.Contains("{0}") ? StringUtils.Format(_format, time) : _format + time);
        }

        void CheckRemain()
        {
            if (_onRemain == null || _remainCalled || GetRemainTime() > _remainMark) return;
            _remainCalled = true;
            _onRemain(GetRemainTime());
        }
    }

    /// <summary>Pages side by side in a scroll view: the pages are the active children of the content
    /// (Viewport/Content). Turning to a page scrolls there at once and reports the page.</summary>
    public class PageView : MonoBehaviour
    {
        public Action<int> OnPageChanged;
        public Action<bool> OnDragStatusChanged;
        public int pageIndex { get; private set; }

        Transform Content
        {
            get
            {
                var scroll = GetComponent<ScrollRect>();
                if (scroll != null && scroll.content != null) return scroll.content;
                return transform.Find("Viewport/Content") ?? transform;
            }
        }

        public int GetTotalPageCount()
        {
            int count = 0;
            foreach (Transform page in Content) if (page.gameObject.activeSelf) count++;
            return count;
        }

        public void UpdatePageView() { Scroll(Math.Min(pageIndex, Math.Max(0, GetTotalPageCount() - 1))); }

        public void pageTo(int index, bool animate = true)
        {
            Scroll(Math.Max(0, Math.Min(index, GetTotalPageCount() - 1)));
            OnPageChanged?.Invoke(pageIndex);
        }

        void Scroll(int index)
        {
            pageIndex = index;
            int count = GetTotalPageCount();
            var scroll = GetComponent<ScrollRect>();
            if (scroll != null) scroll.horizontalNormalizedPosition = count > 1 ? (float)index / (count - 1) : 0f;
        }
    }

    /// <summary>The page dots under a page view: the first Show(count) children are shown, and the Toggle of the
    /// current page's dot is on.</summary>
    public class PageNumList : MonoBehaviour
    {
        int _count;

        public void Show(int count, int page)
        {
            _count = count;
            OnPageChange(page);
        }

        public void OnPageChange(int page)
        {
            int i = 0;
            foreach (Transform dot in transform)
            {
                dot.gameObject.SetActive(i < _count);
                foreach (var toggle in dot.gameObject.GetComponents<Toggle>()) toggle.isOn = i == page;
                i++;
            }
        }
    }

    /// <summary>Hands the pointer's events on the object to the handlers a caller sets (whoever stands in for the touch
    /// screen calls the handler interfaces of the touched object).</summary>
    public class EventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Action<PointerEventData> mOnPointerDownHandler;
        public Action<PointerEventData> mOnPointerUpHandler;
        public Action<PointerEventData> mOnBeginDragHandler;
        public Action<PointerEventData> mOnDragHandler;
        public Action<PointerEventData> mOnEndDragHandler;

        public void OnPointerDown(PointerEventData eventData) { mOnPointerDownHandler?.Invoke(eventData); }
        public void OnPointerUp(PointerEventData eventData) { mOnPointerUpHandler?.Invoke(eventData); }
        public void OnBeginDrag(PointerEventData eventData) { mOnBeginDragHandler?.Invoke(eventData); }
        public void OnDrag(PointerEventData eventData) { mOnDragHandler?.Invoke(eventData); }
        public void OnEndDrag(PointerEventData eventData) { mOnEndDragHandler?.Invoke(eventData); }
    }

    /// <summary>Hands the pointer's drag on the object to the handlers a caller sets.</summary>
    public class DragEventListener : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Action<PointerEventData> mOnBeginDragHandler;
        public Action<PointerEventData> mOnDragHandler;
        public Action<PointerEventData> mOnEndDragHandler;

        public void OnBeginDrag(PointerEventData eventData) { mOnBeginDragHandler?.Invoke(eventData); }
        public void OnDrag(PointerEventData eventData) { mOnDragHandler?.Invoke(eventData); }
        public void OnEndDrag(PointerEventData eventData) { mOnEndDragHandler?.Invoke(eventData); }
    }

    /// <summary>A button that also reports the finger going down (a long press shows details); a click runs onClick.</summary>
    public class LongPressButton : Button
    {
        public UnityEvent OnFingerDown = new UnityEvent();
    }

    /// <summary>A list item that slides aside to show its actions; ResetPos puts it back where it started.</summary>
    public class SlideToSide : MonoBehaviour
    {
        Vector3 _start;
        void Awake() { _start = transform.localPosition; }
        public void ResetPos() { transform.localPosition = _start; }
    }

    /// <summary>The app's native sound player. There is no audio device here: a sound is dropped.</summary>
    public class NativeAudioPlayer : MonoBehaviour
    {
        public static void Play(string name) { }
    }
}

namespace ValleZo
{
    public class ObjectCache : DummyWorld.ObjectCache { }
    public class NormalButton : DummyWorld.NormalButton { }
    public class NormalBtnStyle : DummyWorld.NormalBtnStyle { }
    public class EventListener : DummyWorld.EventListener { }
    public class DragEventListener : DummyWorld.DragEventListener { }
    public class UIDownTimeLabel : DummyWorld.UIDownTimeLabel { }
}
