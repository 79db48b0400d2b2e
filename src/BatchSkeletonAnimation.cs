using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one animation on several Spine skeletons together.
/// </summary>
public class BatchSkeletonAnimation : MonoBehaviour
{
    public List<SkeletonAnimation> anims;

    bool loop;
    string animName;

    void Awake()
    {
        loop = false;
        animName = null;
    }

    public void PlayAnimation(string animName, bool loop, float speed = 1f)
    {
        // A looping animation that is already playing is not restarted by another looping play;
        // one-shot animations always restart.
        if (loop && this.loop && this.animName == animName)
        {
            return;
        }

        foreach (var anim in anims)
        {
            // Skeletons that lack this animation are skipped and keep their current one.
            if (anim.Skeleton.Data.FindAnimation(animName) != null)
            {
                anim.state.SetAnimation(0, animName, loop).TimeScale = speed;
            }
        }

        this.loop = loop;
        this.animName = animName;
    }
}
