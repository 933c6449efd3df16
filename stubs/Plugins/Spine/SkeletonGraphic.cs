// Stand-in for the Spine runtime's engine component (not its code): SkeletonGraphic, a UI component that
// plays a skeleton's animations. Its AnimationState is always there (the prefab's skeleton would have been
// set up on load, playing its starting animation if the prefab names one) and advances on the frame clock in
// Update, so only while the object is active and not frozen.
// Its skeletonDataAsset holds only the event names that a placeholder prefab gives (see SkeletonDataAsset).
// Also the DOFade shortcut of DOTween on it (the alpha of its colour).
using System.Collections.Generic;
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
        public SkeletonDataAsset skeletonDataAsset { get; set; }
        /// <summary>The animation that the prefab's skeleton plays (looping) from the start, if any.</summary>
        public string startingAnimation { get; set; }
        public AnimationState AnimationState => _state ?? (_state = NewState());
        public Skeleton Skeleton => _skeleton ?? (_skeleton = new Skeleton());

        /// <summary>Sets up the skeleton and a new animation state, if not yet done or if overwrite.</summary>
        public void Initialize(bool overwrite)
        {
            if (!overwrite && _state != null) return;
            _state = NewState();
            _skeleton = new Skeleton();
        }

        /// <summary>Adds a set-up SkeletonGraphic (the data and material have nothing to give here).</summary>
        public static SkeletonGraphic AddSkeletonGraphicComponent(GameObject gameObject, SkeletonDataAsset skeletonDataAsset, Material material)
        {
            var graphic = gameObject.AddComponent<SkeletonGraphic>();
            graphic.skeletonDataAsset = skeletonDataAsset;
            graphic.Initialize(false);
            return graphic;
        }

        AnimationState NewState()
        {
            var state = new AnimationState(() => skeletonDataAsset);
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, true);
            return state;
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

    /// <summary>The skeleton data of an animation (not shipped). Of the data it holds only what a placeholder prefab
    /// gives: the names of the events of each animation ("*" for any animation not named).</summary>
    public class SkeletonDataAsset : Object
    {
        public Dictionary<string, string[]> Events { get; } = new Dictionary<string, string[]>();

        internal string[] EventsOf(string animation)
            => Events.TryGetValue(animation, out var names) || Events.TryGetValue("*", out names) ? names : new string[0];
    }
}

namespace DG.Tweening
{
    public static class SkeletonGraphicShortcuts
    {
        public static Tweener DOFade(this SkeletonGraphic target, float endValue, float duration)
            => Tweener.Make(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, (a, b, t) => a + (b - a) * t);
    }
}
