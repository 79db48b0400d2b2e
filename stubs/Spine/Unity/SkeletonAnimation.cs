// Stand-in for Spine.Unity's SkeletonRenderer, SkeletonAnimation (a skeleton and animation state built from a data asset, advanced each frame; nothing drawn) and GetWorldPosition.
using UnityEngine;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton built;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        /// <summary>The skeleton, built on first use; null without a data asset.</summary>
        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return built;
            }
        }

        public Skeleton skeleton
        {
            get { return Skeleton; }
        }

        void Awake()
        {
            Initialize(false);
        }

        /// <summary>Builds the skeleton from skeletonDataAsset in its setup pose; when already built, only if overwrite.</summary>
        public void Initialize(bool overwrite)
        {
            if (built != null && !overwrite)
            {
                return;
            }
            SkeletonData data = skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData();
            built = data == null ? null : new Skeleton(data);
            OnBuilt(data);
        }

        internal virtual void OnBuilt(SkeletonData data)
        {
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        /// <summary>Scales the time that the animation state advances by each frame; 0 freezes it.</summary>
        public float timeScale = 1f;
        Spine.AnimationState animationState;

        /// <summary>The animation state, built with the skeleton; null without a data asset.</summary>
        public Spine.AnimationState state
        {
            get
            {
                Initialize(false);
                return animationState;
            }
        }

        /// <summary>The name of track 0's animation, or null.</summary>
        public string AnimationName
        {
            get { return state?.GetCurrent(0)?.Animation.Name; }
        }

        internal override void OnBuilt(SkeletonData data)
        {
            animationState = data == null ? null : new Spine.AnimationState(data);
        }

        void Update()
        {
            if (Skeleton == null)
            {
                return;
            }
            animationState.Update(Time.deltaTime * timeScale);
            Skeleton.UpdateWorldTransform();
        }
    }

    public static class SkeletonExtensions
    {
        /// <summary>The bone's position in the world, given the transform of the skeleton's game object.</summary>
        public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform)
        {
            return spineGameObjectTransform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
        }
    }
}
