// Stand-in for UnityEngine.Transform: position, rotation and scale, local and in the world, through the parent chain; parent and ordered children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, whereas
            // Unity throws a UnityException saying the transform child is out of bounds.
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParent(p, worldPositionStays, true);
        }

        /// <summary>Moves this transform under p; the active state of the moved objects follows the new parent.</summary>
        internal void SetParent(Transform p, bool worldPositionStays, bool notify)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (notify && wasActive && p != null && !p.gameObject.activeInHierarchy)
            {
                FrameLoop.Deactivate(gameObject);
            }
            // Nothing here stops p from being this transform or one of its descendants, which
            // Unity refuses to do.
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (notify && !wasActive && gameObject.activeInHierarchy)
            {
                FrameLoop.Activate(gameObject);
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public int GetSiblingIndex()
        {
            // A transform without a parent always reports 0 here, whereas in Unity it gets its
            // place among the scene's root objects.
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // With no parent this returns without moving anything, whereas Unity reorders the
            // scene's root objects instead.
            if (parentTransform == null)
            {
                return;
            }
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Vector3 position
        {
            get { return TransformPoint(Vector3.zero); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }
    }
}
