// Stand-in for the Spine runtime's JSON reader: reads a plain subset of the skeleton JSON (bones, slots, skins, animations with events).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Spine
{
    internal static class SkeletonJson
    {
        /// <summary>Reads the skeleton; blank text gives an empty skeleton. A parent bone must come before its children.</summary>
        internal static SkeletonData Read(string json)
        {
            JObject root = string.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);
            var data = new SkeletonData();
            foreach (JToken map in Items(root["bones"]))
            {
                string parentName = (string)map["parent"];
                // x and y are kept as written here. The Spine reader multiplies them by its Scale,
                // which this stub does not have.
                var bone = new BoneData
                {
                    index = data.bones.Count,
                    name = (string)map["name"],
                    parent = parentName == null ? null : data.FindBone(parentName) ?? throw new FormatException("Parent bone not found: " + parentName),
                    x = Float(map, "x", 0f),
                    y = Float(map, "y", 0f),
                    rotation = Float(map, "rotation", 0f),
                    scaleX = Float(map, "scaleX", 1f),
                    scaleY = Float(map, "scaleY", 1f),
                };
                data.bones.Add(bone);
            }
            foreach (JToken map in Items(root["slots"]))
            {
                string boneName = (string)map["bone"];
                var slot = new SlotData((string)map["name"], data.FindBone(boneName) ?? throw new FormatException("Slot bone not found: " + boneName));
                string color = (string)map["color"];
                if (color != null)
                {
                    slot.color = ParseColor(color);
                }
                slot.attachmentName = (string)map["attachment"];
                data.slots.Add(slot);
            }
            if (root["skins"] is JObject skinsByName)
            {
                foreach (JProperty skin in skinsByName.Properties())
                {
                    ReadSkin(data, skin.Name, skin.Value as JObject);
                }
            }
            foreach (JProperty animation in (root["animations"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                data.animations.Add(ReadAnimation(data, animation.Name, animation.Value));
            }
            return data;
        }

        /// <summary>Only the skin named "default" is kept: no other skin is ever set on a skeleton here.</summary>
        static void ReadSkin(SkeletonData data, string name, JObject slots)
        {
            if (name != "default")
            {
                return;
            }
            var skin = new Skin();
            foreach (JProperty slot in slots?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                int slotIndex = data.FindSlotIndex(slot.Name);
                if (slotIndex < 0)
                {
                    throw new FormatException("Skin slot not found: " + slot.Name);
                }
                foreach (JProperty attachment in ((JObject)slot.Value).Properties())
                {
                    skin.SetAttachment(slotIndex, attachment.Name, new Attachment(attachment.Name));
                }
            }
            data.DefaultSkin = skin;
        }

        /// <summary>The duration is the largest "time" anywhere in the animation, or 1 second when it has none.</summary>
        static Animation ReadAnimation(SkeletonData data, string name, JToken map)
        {
            List<float> times = (map as JContainer)?.Descendants().OfType<JProperty>()
                .Where(p => p.Name == "time" && (p.Value.Type == JTokenType.Float || p.Value.Type == JTokenType.Integer))
                .Select(p => (float)p.Value).ToList() ?? new List<float>();
            // An animation with no times lasts 1 second here. The Spine reader takes the largest
            // key time over its timelines, so the same animation lasts 0 there.
            var animation = new Animation(name, times.Count == 0 ? 1f : times.Max());
            foreach (JToken e in Items(map["events"]))
            {
                animation.events.Add((Float(e, "time", 0f), data.GetEventData((string)e["name"])));
            }
            animation.events.Sort((a, b) => a.Time.CompareTo(b.Time));
            return animation;
        }

        static IEnumerable<JToken> Items(JToken token)
        {
            return token as JArray ?? Enumerable.Empty<JToken>();
        }

        static float Float(JToken map, string key, float defaultValue)
        {
            JToken value = map[key];
            return value == null || value.Type == JTokenType.Null ? defaultValue : (float)value;
        }

        /// <summary>"rrggbbaa" (or "rrggbb") in hex.</summary>
        static Color ParseColor(string hex)
        {
            // A missing channel reads as 1, so "ff0000" gives opaque red. The Spine reader accepts
            // only eight hex digits and throws on any other length.
            float Channel(int i)
            {
                return i * 2 + 2 <= hex.Length ? int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f : 1f;
            }
            return new Color(Channel(0), Channel(1), Channel(2), Channel(3));
        }
    }
}
