// Stand-in for Spine.Unity's BoneFollower: keeps its transform on a bone of a skeleton component (and on its rotation when asked).
using UnityEngine;

namespace Spine.Unity
{
    public class BoneFollower : MonoBehaviour
    {
        [SerializeField] SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followBoneRotation = true;
        /// <summary>The followed bone, or null.</summary>
        public Bone bone;

        public SkeletonRenderer SkeletonRenderer
        {
            get { return skeletonRenderer; }
            set
            {
                skeletonRenderer = value;
                bone = null;
            }
        }

        void Awake()
        {
            Initialize();
        }

        /// <summary>Follows the named bone of the skeleton; false (and nothing changes) when the skeleton lacks it.</summary>
        public bool SetBone(string name)
        {
            Bone found = skeletonRenderer == null || skeletonRenderer.Skeleton == null ? null : skeletonRenderer.Skeleton.FindBone(name);
            if (found == null)
            {
                return false;
            }
            bone = found;
            boneName = name;
            return true;
        }

        /// <summary>Finds the bone again by name in the skeleton as it is now (after a rebuild too), then moves onto it.</summary>
        public void Initialize()
        {
            bone = null;
            Skeleton skeleton = skeletonRenderer == null ? null : skeletonRenderer.Skeleton;
            if (skeleton != null && !string.IsNullOrEmpty(boneName))
            {
                bone = skeleton.FindBone(boneName);
            }
            if (bone != null)
            {
                Follow();
            }
        }

        /// <summary>Moves onto the bone: as a child of the skeleton's object through the local pose, otherwise in world space.</summary>
        public void LateUpdate()
        {
            if (skeletonRenderer == null)
            {
                return;
            }
            if (bone == null || bone.skeleton != skeletonRenderer.Skeleton)
            {
                Initialize();
            }
            else
            {
                Follow();
            }
        }

        void Follow()
        {
            Transform skeletonTransform = skeletonRenderer.transform;
            if (transform.parent == skeletonTransform)
            {
                transform.localPosition = new Vector3(bone.WorldX, bone.WorldY, transform.localPosition.z);
                if (followBoneRotation)
                {
                    transform.localRotation = Quaternion.Euler(0f, 0f, bone.WorldRotation);
                }
                return;
            }
            Vector3 position = skeletonTransform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
            transform.position = new Vector3(position.x, position.y, transform.position.z);
            if (followBoneRotation)
            {
                transform.rotation = skeletonTransform.rotation * Quaternion.Euler(0f, 0f, bone.WorldRotation);
            }
        }
    }
}
