// Stand-in for the Spine runtime (not its code): animation state, track entries and events.
// There is no skeleton data (the art is not shipped), so every animation has the same nominal length of one
// second of frame clock. A non-looping entry completes once that time has passed on its SkeletonGraphic
// (counting from the frame after it was set): its own Complete, then the state's. A looping entry never
// completes. The events that the skeleton data keys to an animation (SkeletonDataAsset.Events, from a placeholder
// prefab) are raised at its end, just before its Complete; without data none are raised.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        internal const float NominalLength = 1f;
        readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();
        readonly System.Func<SkeletonDataAsset> _data;

        internal AnimationState(System.Func<SkeletonDataAsset> data) { _data = data; }

        public event TrackEntryDelegate Complete;
        /// <summary>Raised at an animation's end for each event that the skeleton data keys to it.</summary>
        public event TrackEntryEventDelegate Event;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, new Animation(animationName), loop);
            _tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => _tracks.TryGetValue(trackIndex, out var entry) ? entry : null;

        public void ClearTracks() { _tracks.Clear(); }

        /// <summary>Called each frame by the SkeletonGraphic (while it is active and not frozen).</summary>
        internal void Update(float delta)
        {
            foreach (var entry in _tracks.Values.ToArray())
            {
                if (GetCurrent(entry.trackIndex) != entry || entry.loop || entry.completed || entry.setFrame == Time.frameCount) continue;
                entry.trackTime += delta;
                if (entry.trackTime < NominalLength) continue;
                entry.completed = true;
                foreach (var name in _data()?.EventsOf(entry.Animation.Name) ?? new string[0])
                    Event?.Invoke(entry, new Event(new EventData(name)));
                entry.RaiseComplete();
                Complete?.Invoke(entry);
            }
        }
    }

    public class TrackEntry
    {
        internal readonly int trackIndex, setFrame;
        internal readonly bool loop;
        internal float trackTime;
        internal bool completed;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            this.trackIndex = trackIndex;
            this.loop = loop;
            Animation = animation;
            setFrame = Time.frameCount;
        }

        public Animation Animation { get; }
        public event AnimationState.TrackEntryDelegate Complete;

        internal void RaiseComplete() { Complete?.Invoke(this); }
    }

    public class Animation
    {
        internal Animation(string name) { Name = name; }
        public string Name { get; }
    }

    public class Event
    {
        internal Event(EventData data) { Data = data; }
        public EventData Data { get; }
    }

    public class EventData
    {
        internal EventData(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>No bones or slots without the data: the poses have nothing to reset.</summary>
    public class Skeleton
    {
        public void SetToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }
}
