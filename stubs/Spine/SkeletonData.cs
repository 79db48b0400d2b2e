// Stand-in for the Spine runtime's setup data: bones, slots, skins with their attachments, animations and events, kept by name.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>A skeleton's setup data, shared by every skeleton built from one data asset.</summary>
    public class SkeletonData
    {
        internal readonly List<BoneData> bones = new List<BoneData>();
        internal readonly List<SlotData> slots = new List<SlotData>();
        internal readonly List<Animation> animations = new List<Animation>();
        internal readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();

        /// <summary>The skin named "default", or null.</summary>
        public Skin DefaultSkin { get; internal set; }

        /// <summary>The animation of that name, or null.</summary>
        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.Name == animationName);
        }

        internal BoneData FindBone(string boneName)
        {
            return bones.Find(b => b.name == boneName);
        }

        internal int FindSlotIndex(string slotName)
        {
            return slots.FindIndex(s => s.Name == slotName);
        }

        internal EventData GetEventData(string eventName)
        {
            if (!events.TryGetValue(eventName, out EventData data))
            {
                events[eventName] = data = new EventData(eventName);
            }
            return data;
        }
    }

    /// <summary>A bone's setup pose relative to its parent.</summary>
    internal class BoneData
    {
        internal int index;
        internal string name;
        internal BoneData parent;
        internal float x;
        internal float y;
        internal float rotation;
        internal float scaleX = 1f;
        internal float scaleY = 1f;
    }

    public class SlotData
    {
        internal readonly BoneData bone;
        internal Color color = new Color(1f, 1f, 1f, 1f);
        internal string attachmentName;

        internal SlotData(string name, BoneData bone)
        {
            Name = name;
            this.bone = bone;
        }

        public string Name { get; }
    }

    /// <summary>Attachments by slot index and name; iterated in the order the file lists them.</summary>
    public class Skin
    {
        readonly Dictionary<(int SlotIndex, string Name), Attachment> attachments = new Dictionary<(int SlotIndex, string Name), Attachment>();

        public IReadOnlyDictionary<(int SlotIndex, string Name), Attachment> Attachments
        {
            get { return attachments; }
        }

        internal void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[(slotIndex, name)] = attachment;
        }

        internal Attachment GetAttachment(int slotIndex, string name)
        {
            attachments.TryGetValue((slotIndex, name), out Attachment attachment);
            return attachment;
        }
    }

    /// <summary>Something a slot can show; only its name is kept, nothing is drawn.</summary>
    public class Attachment
    {
        internal Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>An animation's name, its length in seconds and its keyed events (sorted by time).</summary>
    public class Animation
    {
        internal readonly List<(float Time, EventData Data)> events = new List<(float Time, EventData Data)>();

        internal Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; }
    }

    public class EventData
    {
        internal EventData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>An event fired by a playing animation.</summary>
    public class Event
    {
        internal Event(EventData data)
        {
            Data = data;
        }

        public EventData Data { get; }
    }
}
