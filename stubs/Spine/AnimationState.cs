// Stand-in for the Spine runtime (Spine): Animation, AnimationState and TrackEntry. Tracks keep the animation
// set on them and their time; Complete fires on the frame a cycle's duration is passed (an animation of
// unknown, zero, duration completes on the next update).
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A named skeletal animation and its length in seconds.</summary>
    public class Animation
    {
        public string Name { get; private set; }
        public float Duration { get; set; }

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }
    }

    /// <summary>One animation playing on one track.</summary>
    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public bool IsComplete { get; internal set; }
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete(AnimationState state)
        {
            IsComplete = true;
            if (Complete != null) Complete(this);
            state.OnComplete(this);
        }
    }

    /// <summary>Keeps the current entry of each track and advances them with Update.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Empties every track (the mix is not blended here).</summary>
        public void SetEmptyAnimations(float mixDuration)
        {
            tracks.Clear();
        }

        /// <summary>Advances every track; fires Complete for each cycle finished in this step.</summary>
        public void Update(float delta)
        {
            foreach (var entry in new List<TrackEntry>(tracks.Values))
            {
                float duration = entry.Animation != null ? entry.Animation.Duration : 0f;
                float before = entry.TrackTime;
                entry.TrackTime += delta;
                if (entry.Loop)
                {
                    if (duration <= 0f || (int)(entry.TrackTime / duration) > (int)(before / duration)) entry.OnComplete(this);
                }
                else if (!entry.IsComplete && entry.TrackTime >= duration)
                {
                    entry.OnComplete(this);
                }
            }
        }

        internal void OnComplete(TrackEntry entry)
        {
            if (Complete != null) Complete(entry);
        }
    }
}
