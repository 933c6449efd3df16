// Stand-in for the DOTween plug-in (not its code): the DO* shortcut extension methods on engine components.
// Each makes a tween whose target is the component: it reads the start value when it starts and sets the
// value toward the end value on the frame clock (see Tween.cs). DOKill/DOPause act on the component's tweens.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * t;

        static Tweener Float(object target, Func<float> getter, Action<float> setter, float end, float duration)
            => Tweener.Make(target, getter, setter, end, duration, Lerp);

        // Transform

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Float(target, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
            => Float(target, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => Float(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration);

        /// <summary>Fast turns each axis the short way round; FastBeyond360 turns by the full difference of the angles.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Tweener.Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                (a, b, t) => t >= 1f ? b : a + new Vector3(Turn(a.x, b.x, mode), Turn(a.y, b.y, mode), Turn(a.z, b.z, mode)) * t);

        /// <summary>
        /// WorldAxisAdd and LocalAxisAdd are taken as Fast here; in DOTween they add the end value
        /// to the current rotation.
        /// </summary>
        static float Turn(float from, float to, RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360) return to - from;
            float d = Mathf.Repeat(to - from, 360f);
            return d > 180f ? d - 360f : d;
        }

        /// <summary>Moves through the waypoints (straight segments, by length, whatever the path type) and ends on the last.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
            => Path(target, () => target.position, v => target.position = v, path, duration);

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
            => Path(target, () => target.localPosition, v => target.localPosition = v, path, duration);

        static Tweener Path(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3[] path, float duration)
            => new Tweener(target, duration, () =>
            {
                var points = new Vector3[path.Length + 1];
                points[0] = getter();
                path.CopyTo(points, 1);
                return p => setter(Along(points, p));
            });

        static Vector3 Along(Vector3[] points, float p)
        {
            float total = 0;
            for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
            if (p >= 1f || total <= 0f) return points[points.Length - 1];
            float left = Mathf.Max(p, 0f) * total;
            for (int i = 1; i < points.Length; i++)
            {
                float d = Vector3.Distance(points[i - 1], points[i]);
                if (left <= d && d > 0f) return Lerp(points[i - 1], points[i], left / d);
                left -= d;
            }
            return points[points.Length - 1];
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => Tweener.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => Float(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => Float(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration);

        // Fades, text, value

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        /// <summary>Image and Text: the alpha of the colour.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Float(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => Float(target, () => target.volume, v => target.volume = v, endValue, duration);

        /// <summary>Writes the new text out progressively, whole at the end.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
            => Tweener.Make(target, () => target.text, v => target.text = v, endValue ?? "", duration,
                (a, b, t) => t >= 1f ? b : b.Substring(0, Mathf.Clamp((int)(b.Length * t), 0, b.Length)));

        public static Tweener DOValue(this Slider target, float endValue, float duration)
            => Float(target, () => target.value, v => target.value = v, endValue, duration);

        // Control by target

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOPause(this Component target) => DOTween.Pause(target);
    }
}
