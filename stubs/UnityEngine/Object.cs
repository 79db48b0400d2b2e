// Stand-in for UnityEngine.Object: names, instance ids, Instantiate, Destroy, DontDestroyOnLoad and the Find queries; a destroyed object compares equal to null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;
        int instanceId = ++nextInstanceId;
        string objectName = "";
        internal bool isDestroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            // Uses the short type name, which gives "Player (GameObject)". Unity writes the full
            // type name: "Player (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && IsNull(this));
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        /// <summary>Clones a game object with its children and components (or the game object of a component), as the engine does:
        /// serialized fields are copied, references inside the copied hierarchy point at the copies, then Awake and OnEnable run.</summary>
        static T Clone<T>(T original, Transform parent, bool worldPose, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                // Makes a shallow copy in this stub, so lists and other reference fields stay
                // shared with the original. Unity copies the serialized data of such an object
                // into the new instance.
                T copy = (T)original.MemberwiseClone();
                copy.instanceId = ++nextInstanceId;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyHierarchy(sourceObject, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    SerializedFields.CopyFields(source, (Component)pair.Value, map);
                    SerializedFields.FillDefaults(pair.Value);
                }
            }
            clone.name = sourceObject.name + "(Clone)";
            Transform t = clone.transform;
            if (worldPose)
            {
                t.SetParent(parent, false, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                t.SetParent(parent, false, false);
            }
            else
            {
                t.position = sourceObject.transform.position;
                t.rotation = sourceObject.transform.rotation;
            }
            foreach (GameObject go in map.Values.OfType<GameObject>())
            {
                go.isAsset = false;
            }
            FrameLoop.Activate(clone);
            return (T)map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true, source.transform is RectTransform);
            copy.SetActiveSilently(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false, false);
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            FrameLoop.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in FrameLoop.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    found.Add(self);
                }
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }
    }
}
