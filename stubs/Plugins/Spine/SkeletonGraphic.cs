// Stand-in for the Spine runtime's engine component (not its code): SkeletonGraphic, a UI component that
// plays a skeleton's animations. Its AnimationState is always there (the prefab's skeleton would have been
// set up on load) and advances on the frame clock in Update, so only while the object is active and not frozen.
// Also the DOFade shortcut of DOTween on it (the alpha of its colour).
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        AnimationState _state;
        Skeleton _skeleton;

        public Color color { get; set; } = Color.white;
        public bool freeze { get; set; }
        public AnimationState AnimationState => _state ?? (_state = new AnimationState());
        public Skeleton Skeleton => _skeleton ?? (_skeleton = new Skeleton());

        /// <summary>Sets up the skeleton and a new animation state, if not yet done or if overwrite.</summary>
        public void Initialize(bool overwrite)
        {
            if (!overwrite && _state != null) return;
            _state = new AnimationState();
            _skeleton = new Skeleton();
        }

        /// <summary>Adds a set-up SkeletonGraphic (the data and material have nothing to give here).</summary>
        public static SkeletonGraphic AddSkeletonGraphicComponent(GameObject gameObject, SkeletonDataAsset skeletonDataAsset, Material material)
        {
            var graphic = gameObject.AddComponent<SkeletonGraphic>();
            graphic.Initialize(false);
            return graphic;
        }

        void Update()
        {
            if (!freeze) _state?.Update(Time.deltaTime);
        }

        protected override void OnCloned(Component source)
        {
            base.OnCloned(source);
            _state = null;
            _skeleton = null;
        }
    }

    /// <summary>The skeleton data of an animation (not shipped).</summary>
    public class SkeletonDataAsset : Object { }
}

namespace DG.Tweening
{
    public static class SkeletonGraphicShortcuts
    {
        public static Tweener DOFade(this SkeletonGraphic target, float endValue, float duration)
            => Tweener.Make(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, (a, b, t) => a + (b - a) * t);
    }
}
