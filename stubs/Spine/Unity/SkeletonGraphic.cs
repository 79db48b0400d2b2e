// Stand-in for Spine.Unity.SkeletonGraphic and BoneFollowerGraphic: a skeleton shown in the UI, built like the scene's
// skeletons (nothing is drawn), and a follower of one of its bones.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : SkeletonRenderer
    {
        public string startingAnimation;

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }

    public class BoneFollowerGraphic : BoneFollower
    {
    }
}
