// Stand-in of spine-csharp's runtime state (Spine.AnimationState, TrackEntry, Animation, Skeleton, Skin, SkeletonData): tracks play named animations on the virtual clock.
using System;
using System.Collections.Generic;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public float Duration { get; set; }
        public override string ToString() { return Name; }
    }

    /// <summary>The skeleton's data. No skeleton file is shipped: an animation asked for by name gets DefaultAnimationDuration unless set.</summary>
    public class SkeletonData
    {
        public static float DefaultAnimationDuration = 1f;
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        public string Name { get; set; }

        /// <summary>
        /// An unknown name makes and keeps a new Animation lasting DefaultAnimationDuration, so a
        /// non-null name never gives null here. spine-csharp returns null for a name the skeleton
        /// data does not hold.
        /// </summary>
        public Animation FindAnimation(string name)
        {
            if (name == null) throw new ArgumentNullException("animationName");
            Animation a;
            if (!animations.TryGetValue(name, out a)) animations[name] = a = new Animation(name, DefaultAnimationDuration);
            return a;
        }

        /// <summary>
        /// An unknown name makes and keeps a new empty Skin. spine-csharp returns null when the
        /// skeleton data has no skin of that name.
        /// </summary>
        public Skin FindSkin(string name)
        {
            if (name == null) throw new ArgumentNullException("skinName");
            Skin s;
            if (!skins.TryGetValue(name, out s)) skins[name] = s = new Skin(name);
            return s;
        }
    }

    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; private set; }
        public override string ToString() { return Name; }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, string> attachments = new Dictionary<string, string>();

        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }

        /// <summary>
        /// Any non-null name gives a skin here, through FindSkin. spine-csharp throws an
        /// ArgumentException for a skin the data does not hold.
        /// </summary>
        public void SetSkin(string skinName) { Skin = skinName == null ? null : Data.FindSkin(skinName); }

        public void SetSkin(Skin newSkin) { Skin = newSkin; }

        /// <summary>Puts an attachment on a slot (null empties it).</summary>
        public void SetAttachment(string slotName, string attachmentName) { attachments[slotName] = attachmentName; }

        public string GetAttachment(string slotName)
        {
            string a;
            return attachments.TryGetValue(slotName, out a) ? a : null;
        }

        /// <summary>Slots go back to the setup pose: the attachments set by hand are dropped.</summary>
        public void SetSlotsToSetupPose() { attachments.Clear(); }

        public void SetToSetupPose() { SetSlotsToSetupPose(); }
    }

    public class TrackEntry
    {
        internal TrackEntry next;

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public TrackEntry Next { get { return next; } }
        public bool IsComplete { get { return TrackTime >= Animation.Duration; } }

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;

        internal void OnStart() { if (Start != null) Start(this); }
        internal void OnEnd() { if (End != null) End(this); }
        internal void OnComplete() { if (Complete != null) Complete(this); }

        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    /// <summary>Plays animations on tracks: Complete fires each time an animation reaches its end, queued ones follow.</summary>
    public class AnimationState
    {
        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { this.data = data; }

        public float TimeScale { get; set; } = 1f;

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        /// <summary>
        /// Any animation name plays here, because FindAnimation makes one on demand. spine-csharp
        /// throws an ArgumentException when the name is not in the skeleton data.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = data.FindAnimation(animationName), Loop = loop };
            TrackEntry old = GetCurrent(trackIndex);
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            if (old != null) Fire(old, 1);
            Fire(entry, 0);
            return entry;
        }

        /// <summary>Queues an animation after the track's last one; a delay of 0 or less counts from that one's end.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) {
                TrackEntry first = SetAnimation(trackIndex, animationName, loop);
                first.Delay = delay;
                return first;
            }
            while (last.next != null) last = last.next;
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = data.FindAnimation(animationName), Loop = loop };
            if (delay <= 0) delay = Math.Max(delay + last.Animation.Duration, 0f);
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            TrackEntry[] old = tracks.ToArray();
            tracks.Clear();
            foreach (TrackEntry e in old) if (e != null) Fire(e, 1);
        }

        /// <summary>Advances every track by delta seconds (scaled by TimeScale and the entry's TimeScale).</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++) {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                float before = e.TrackTime;
                e.TrackTime += delta * TimeScale * e.TimeScale;
                float d = e.Animation.Duration;
                int completions;
                if (d <= 0) completions = before == 0 || e.Loop ? 1 : 0;
                else if (e.Loop) completions = (int)Math.Min(Math.Floor(e.TrackTime / d) - Math.Floor(before / d), 100);
                else completions = before < d && e.TrackTime >= d ? 1 : 0;
                for (int c = 0; c < completions && tracks[i] == e; c++) Fire(e, 2);
                TrackEntry next = e.next;
                if (tracks[i] == e && next != null && e.TrackTime >= next.Delay) {
                    next.TrackTime = e.TrackTime - next.Delay;
                    tracks[i] = next;
                    Fire(e, 1);
                    Fire(next, 0);
                }
            }
        }

        // 0 start, 1 end, 2 complete: the entry's listeners, then the state's
        private void Fire(TrackEntry e, int kind)
        {
            if (kind == 0) { e.OnStart(); if (Start != null) Start(e); }
            else if (kind == 1) { e.OnEnd(); if (End != null) End(e); }
            else { e.OnComplete(); if (Complete != null) Complete(e); }
        }
    }
}
