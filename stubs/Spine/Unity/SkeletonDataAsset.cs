// Stand-in for Spine.Unity's SkeletonDataAsset: a data asset holding a skeleton's JSON text, read into SkeletonData when first asked for.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        string json = "";
        SkeletonData data;

        internal override void LoadText(string text)
        {
            json = text;
            data = null;
        }

        internal SkeletonData GetSkeletonData()
        {
            return data ?? (data = SkeletonJson.Read(json));
        }
    }
}
