// Stand-in for the Spine runtime's Skeleton, Bone and Slot: a posed instance of skeleton data with world transforms, attachments and colours.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        readonly List<Bone> bones = new List<Bone>();
        readonly List<Slot> slots = new List<Slot>();
        Color color = new Color(1f, 1f, 1f, 1f);

        /// <summary>Builds the setup pose: bones, slot colours and the slots' setup attachments.</summary>
        internal Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (BoneData bone in data.bones)
            {
                bones.Add(new Bone(bone, this, bone.parent == null ? null : bones[bone.parent.index]));
            }
            foreach (SlotData slot in data.slots)
            {
                slots.Add(new Slot(slot));
            }
            for (int i = 0; i < slots.Count; i++)
            {
                string name = slots[i].Data.attachmentName;
                slots[i].attachment = name == null ? null : GetAttachment(i, name);
            }
            UpdateWorldTransform();
        }

        public SkeletonData Data { get; }

        public IReadOnlyList<Slot> Slots
        {
            get { return slots; }
        }

        /// <summary>The skin set on this skeleton; none is set here, so attachments come from the default skin.</summary>
        public Skin Skin { get { return null; } }

        public Bone FindBone(string boneName)
        {
            return bones.Find(b => b.data.name == boneName);
        }

        /// <summary>The slot's index, or -1.</summary>
        public int FindSlotIndex(string slotName)
        {
            return slots.FindIndex(s => s.Data.Name == slotName);
        }

        /// <summary>The named attachment of the slot in the default skin, else null.</summary>
        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            return Data.DefaultSkin?.GetAttachment(slotIndex, attachmentName);
        }

        /// <summary>Shows the named attachment in the slot; null clears it. An unknown slot or attachment throws.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            int index = FindSlotIndex(slotName);
            if (index < 0)
            {
                throw new ArgumentException("Slot not found: " + slotName, nameof(slotName));
            }
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(index, attachmentName) ?? throw new ArgumentException("Attachment not found: " + attachmentName + ", for slot: " + slotName, nameof(attachmentName));
            }
            slots[index].attachment = attachment;
        }

        public Color GetColor()
        {
            return color;
        }

        public void SetColor(Color c)
        {
            color = c;
        }

        internal void UpdateWorldTransform()
        {
            foreach (Bone bone in bones)
            {
                bone.UpdateWorldTransform();
            }
        }
    }

    /// <summary>A bone in skeleton space: its world transform comes from its parent's (local x, y rotated and scaled by the parent).</summary>
    public class Bone
    {
        internal readonly BoneData data;
        internal readonly Skeleton skeleton;
        readonly Bone parent;
        // The bone's world matrix: columns (a, c) and (b, d) are its x and y axes in skeleton space.
        float a = 1f, b, c, d = 1f;

        internal Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            this.data = data;
            this.skeleton = skeleton;
            this.parent = parent;
        }

        public float ScaleX
        {
            get { return data.scaleX; }
        }

        public float ScaleY
        {
            get { return data.scaleY; }
        }

        public float WorldX { get; private set; }
        public float WorldY { get; private set; }

        /// <summary>The angle of the bone's x axis in skeleton space, in degrees.</summary>
        internal float WorldRotation
        {
            get { return (float)(Math.Atan2(c, a) * 180.0 / Math.PI); }
        }

        /// <summary>Computes the world transform from the parent's current world transform.</summary>
        public void UpdateWorldTransform()
        {
            double radians = data.rotation * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            float la = cos * data.scaleX, lb = -sin * data.scaleY, lc = sin * data.scaleX, ld = cos * data.scaleY;
            if (parent == null)
            {
                WorldX = data.x;
                WorldY = data.y;
                a = la;
                b = lb;
                c = lc;
                d = ld;
                return;
            }
            WorldX = parent.a * data.x + parent.b * data.y + parent.WorldX;
            WorldY = parent.c * data.x + parent.d * data.y + parent.WorldY;
            a = parent.a * la + parent.b * lc;
            b = parent.a * lb + parent.b * ld;
            c = parent.c * la + parent.d * lc;
            d = parent.c * lb + parent.d * ld;
        }
    }

    public class Slot
    {
        internal Attachment attachment;
        internal Color color;

        internal Slot(SlotData data)
        {
            Data = data;
            color = data.color;
        }

        public SlotData Data { get; }

        public void SetColor(Color c)
        {
            color = c;
        }
    }
}
