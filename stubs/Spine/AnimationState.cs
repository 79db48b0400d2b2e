// Stand-in for the Spine runtime's AnimationState and TrackEntry: tracks of playing animations whose Start, Event and Complete callbacks fire as time advances.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        internal AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        /// <summary>Plays the animation on the track from its start, replacing what was there; an unknown name throws.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = data.FindAnimation(animationName) ?? throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            var entry = new TrackEntry(trackIndex, animation, loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>The track's entry, or null when the track is empty.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count)
            {
                tracks[trackIndex] = null;
            }
        }

        /// <summary>Advances every track by deltaTime seconds (times each entry's TimeScale).</summary>
        internal void Update(float deltaTime)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                if (tracks[i] != null)
                {
                    Advance(tracks[i], deltaTime * tracks[i].TimeScale);
                }
            }
        }

        /// <summary>Start on the entry's first update; then the events and loop ends (Complete) that the track time passes, in order.
        /// A callback that replaces or clears the entry stops the rest.</summary>
        void Advance(TrackEntry entry, float delta)
        {
            if (!entry.started)
            {
                entry.started = true;
                Start?.Invoke(entry);
                if (GetCurrent(entry.trackIndex) != entry)
                {
                    return;
                }
            }
            float from = entry.TrackTime, to = from + delta;
            entry.TrackTime = to;
            if (to <= from)
            {
                return;
            }
            float duration = entry.Animation.Duration;
            bool looping = entry.Loop && duration > 0f;
            int first = looping ? Math.Max(0, (int)Math.Floor(from / duration)) : 0;
            int last = looping ? (int)Math.Floor(to / duration) : 0;
            for (int loop = first; loop <= last; loop++)
            {
                foreach ((float time, EventData eventData) in entry.Animation.events)
                {
                    if (Passes(loop * duration + time, from, to))
                    {
                        var e = new Spine.Event(eventData);
                        Event?.Invoke(entry, e);
                        if (GetCurrent(entry.trackIndex) != entry)
                        {
                            return;
                        }
                    }
                }
                if (Passes((loop + 1) * duration, from, to) || (entry.Loop && duration <= 0f))
                {
                    Complete?.Invoke(entry);
                    if (GetCurrent(entry.trackIndex) != entry)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>Whether the track time, moving from from to to, reaches time (a time of 0 counts on the first step).</summary>
        static bool Passes(float time, float from, float to)
        {
            return time <= to && (time > from || (time == 0f && from == 0f));
        }
    }

    /// <summary>An animation playing on a track. TrackTime runs on past the end; the animation time wraps when it loops.</summary>
    public class TrackEntry
    {
        internal readonly int trackIndex;
        internal bool started;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            this.trackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; }
        public bool Loop { get; }
        public float TimeScale { get; set; } = 1f;
        public float TrackTime { get; set; }
        /// <summary>Kept only; nothing is blended here.</summary>
        public float MixTime { get; set; }
        public float MixDuration { get; set; }
    }
}
