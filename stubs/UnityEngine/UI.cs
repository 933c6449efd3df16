// Stand-in for the Unity engine's UI (not Unity's code). The state the widgets hold (texts, sprites, toggles,
// sliders, input) is what the program shows; the host's `screen` prints it and `click`/`toggle`/`input` act on it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public static long desiredTextureMemory => 0;
        Color32[] _pixels;
        /// <summary>The texels, bottom row first. Nothing is drawn into them: only camera clears, copies and SetPixel.</summary>
        internal Color32[] Pixels
        {
            get
            {
                if (_pixels == null || _pixels.Length != width * height) _pixels = new Color32[width * height];
                return _pixels;
            }
        }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>Missing art: a sprite is a blank placeholder that carries only its name and size.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// Always an empty Bounds here, and the pixelsPerUnit overload below ignores its argument.
        /// Unity derives a sprite's bounds from its rect, pivot and pixelsPerUnit.
        /// </summary>
        public Bounds bounds => new Bounds();
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "sprite" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
    public struct Bounds { public Vector3 size; public Vector3 center; }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// These setters and the following two drop their values in this stub. Unity stores each
        /// named property on the material.
        /// </summary>
        public void SetFloat(string n, float v) { }
        public void SetColor(string n, Color v) { }
        public void SetTexture(string n, Texture v) { }
        public void SetInt(string n, int v) { }
    }
    public class Shader : Object
    {
        /// <summary>
        /// Never null here: any name gives a new Shader with that name. Unity returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string n) => new Shader { name = n };
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100;
        public float scaleFactor { get; set; } = 1;
        public bool pixelPerfect { get; set; }
        /// <summary>
        /// Always the canvas itself here. For a nested canvas Unity returns the topmost canvas
        /// above it.
        /// </summary>
        public Canvas rootCanvas => this;
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Missing art: a particle effect is an empty component (nothing is emitted or drawn).</summary>
    public sealed class ParticleSystem : Component { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        /// <summary>
        /// Sets the alpha of color at once and ignores the duration. Unity fades the
        /// CanvasRenderer's colour over the duration and leaves Graphic.color alone. CrossFadeColor
        /// below does the same here and also ignores useAlpha.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) { color = target; }
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string name, int size) => new Font { name = name };
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public float lineSpacing { get; set; } = 1;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>An estimate: half the font size per character, one line per newline.</summary>
        public virtual float preferredWidth => (_text.Split('\n').Max(l => l.Length)) * fontSize * 0.5f;
        public virtual float preferredHeight => (_text.Count(ch => ch == '\n') + 1) * fontSize * 1.2f;
    }

    public enum ImageType { Simple, Sliced, Tiled, Filled }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite { get; set; }
        /// <summary>
        /// Only another name for sprite here, so setting it replaces sprite. In Unity
        /// overrideSprite is held separately and leaves sprite unchanged.
        /// </summary>
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public float fillAmount { get; set; } = 1f;
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1 };
    }

    public class Selectable : Behaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Transition transition { get; set; }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual bool IsInteractable() => interactable && enabled;
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// A copy starts with no listeners at all. Unity's Instantiate keeps the persistent
        /// listeners set up in the editor and drops only those added at runtime.
        /// </summary>
        internal protected override void OnCloned(Component source) { onClick = new ButtonClickedEvent(); }
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> Toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        public bool AnyTogglesOn() => Toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t.isOn);
        public void SetAllTogglesOff(bool sendCallback = true) { foreach (var t in Toggles.ToArray()) if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in Toggles.ToArray()) if (t != toggle && t.isOn) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        bool _isOn;
        ToggleGroup _group;
        public ToggleGroup group
        {
            get => _group;
            set
            {
                _group?.Toggles.Remove(this);
                _group = value;
                if (value != null && !value.Toggles.Contains(this)) value.Toggles.Add(this);
                if (_isOn) _group?.NotifyToggleOn(this, true);
            }
        }
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                if (!value && _group != null && !_group.allowSwitchOff && _group.Toggles.Count(t => t.isOn) <= 1 && _group.Toggles.Contains(this)) return;
                _isOn = value;
                if (value) _group?.NotifyToggleOn(this, true);
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// Stores the value only, so other toggles in the group are not switched off. Unity's
        /// version still applies the group rules and skips just the callback.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value) { _isOn = value; }
        internal protected override void OnCloned(Component source)
        {
            onValueChanged = new ToggleEvent();
            if (_group != null && !_group.Toggles.Contains(this)) _group.Toggles.Add(this);
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; } = 0;
        public float maxValue { get; set; } = 1;
        public bool wholeNumbers { get; set; }
        public Direction direction { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        float _value;
        public float value
        {
            get => _value;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
        public float normalizedValue { get => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); set => this.value = minValue + value * (maxValue - minValue); }
        /// <summary>
        /// Stores v without clamping to minValue and maxValue or rounding for wholeNumbers. Unity
        /// applies both and skips only the callback.
        /// </summary>
        public void SetValueWithoutNotify(float v) { _value = v; }
        internal protected override void OnCloned(Component source) { onValueChanged = new SliderEvent(); }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        /// <summary>
        /// A plain property here, with no clamping and no onValueChanged call. Unity clamps the
        /// value to 0 to 1 and raises the event when it changes.
        /// </summary>
        public float value { get; set; }
        public float size { get; set; }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum InputType { Standard, AutoCorrect, Password }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class EndEditEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        [Obsolete] public OnChangeEvent onValueChange { get => onValueChanged; set => onValueChanged = value; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public InputType inputType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }
        public int caretPosition { get; set; }
        public bool shouldHideMobileInput { get; set; }
        string _text = "";
        public string text
        {
            get => _text;
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == _text) return;
                _text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Neither characterLimit nor textComponent is applied here, unlike the text setter above.
        /// Unity's version applies both and skips only onValueChanged.
        /// </summary>
        public void SetTextWithoutNotify(string v) { _text = v ?? ""; }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
        public void ForceLabelUpdate() { }
        /// <summary>What typing a text and leaving the field does (the host's `input` command).</summary>
        public void Type(string value)
        {
            isFocused = true;
            text = value;
            isFocused = false;
            onEndEdit.Invoke(_text);
        }
        internal protected override void OnCloned(Component source)
        {
            onValueChanged = new OnChangeEvent(); onEndEdit = new SubmitEvent(); onSubmit = new SubmitEvent();
        }
    }

    public class ScrollRect : Behaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;
        public float elasticity { get; set; } = 0.1f;
        public MovementType movementType { get; set; }
        public float scrollSensitivity { get; set; } = 1;
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Stored apart from horizontalNormalizedPosition and verticalNormalizedPosition, and none
        /// of them moves content. In Unity normalizedPosition is made of those two values and
        /// setting it scrolls the content.
        /// </summary>
        public Vector2 normalizedPosition { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class Mask : Behaviour { public bool showMaskGraphic { get; set; } = true; }
    public class RectMask2D : Behaviour { }
    public class Shadow : Behaviour { public Color effectColor { get; set; } public Vector2 effectDistance { get; set; } }
    public class Outline : Shadow { }

    /// <summary>
    /// Layout settings here are only stored, and LayoutRebuilder is empty. Unity's layout groups
    /// position and size the child RectTransforms.
    /// </summary>
    public abstract class LayoutGroup : Behaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        internal protected override void OnCloned(Component source)
        {
            if (padding != null) padding = new RectOffset(padding.left, padding.right, padding.top, padding.bottom);
        }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; }
    }
    public class LayoutElement : Behaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }
    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(1920, 1080);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100;
        public float scaleFactor { get; set; } = 1;
    }
    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public class Camera : Behaviour
    {
        /// <summary>
        /// Always null in this stub. Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => null;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; }
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public float orthographicSize { get; set; }
        /// <summary>Nothing is drawn here: a camera that clears to a solid colour fills its target texture with its background colour.</summary>
        public void Render()
        {
            if (targetTexture == null || clearFlags != CameraClearFlags.SolidColor) return;
            var pixels = targetTexture.Pixels;
            Color32 c = backgroundColor;
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
        }
        /// <summary>
        /// Both conversions return the point unchanged. Unity projects through the camera's view
        /// and projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>Copies from the active render texture; with none active (the screen) nothing is copied.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            if (src == null) return;
            var from = src.Pixels;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < src.width && sy < src.height) SetPixel(destX + x, destY + y, from[sy * src.width + sx]);
                }
        }
        public void Apply() { }
        public byte[] EncodeToJPG() => JpegEncoder.Encode(Pixels, width, height);
        /// <summary>
        /// Gives true for any non-null array and leaves the size and pixels unchanged. Unity
        /// decodes PNG or JPG data into the texture, resizing it, and returns false on data it
        /// cannot decode.
        /// </summary>
        public bool LoadImage(byte[] data) => data != null;
        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c;
        }
    }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public Rendering.TextureDimension dimension { get; set; }
        public void Release() { }
    }
    namespace Rendering { public enum TextureDimension { Unknown = -1, None = 0, Tex2D = 2 } }
}
