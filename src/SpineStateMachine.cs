/*
 * Starts Spine animations when an Animator state is entered, so animator transitions drive Spine
 * playback. On a Monster it picks each part's animation and speed by its slot's index in slots,
 * with defaults for unlisted parts and the torso, and does nothing while CharacterRef is disabled.
 * Without a Monster it plays defaultAnimName on a BatchSkeletonAnimation if one is present.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpineStateMachine : StateMachineBehaviour
{
    public List<BodyPartSlot> slots;
    public List<string> animationNames;
    public List<float> animationSpeeds;
    public string torsoAnimationName;
    public float torsoAnimationSpeed = 1;
    public bool useDefault = true;
    public string defaultAnimName;
    public float speed = 1;
    public bool loop;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Monster monster = animator.GetComponent<Monster>();

        if (monster != null)
        {
            if(!monster.CharacterRef.enabled)
                return;
            
            foreach (var part in monster.parts)
            {
                // Index -1 means the slot isn't listed; animationNames and animationSpeeds need an
                // entry for each index in slots.
                var index = slots.IndexOf(part.Key);

                if (index != -1)
                {
                    part.Value.PlayAnimation(animationNames[index], loop, animationSpeeds[index]);
                }
                else
                {
                    if(useDefault)
                        part.Value.PlayAnimation(defaultAnimName, loop, speed);
                }
            }
            
            // The torso is always animated here, with no switch to leave it alone.
            if (string.IsNullOrEmpty(torsoAnimationName))
            {
                if(useDefault)
                    monster.torso.PlayAnimation(defaultAnimName, loop, speed);
            }
            else
            {
                monster.torso.PlayAnimation(torsoAnimationName, loop, torsoAnimationSpeed);
            }
        }
        else
        {
            BatchSkeletonAnimation fxAnim = animator.GetComponent<BatchSkeletonAnimation>();
            if (fxAnim != null)
            {
                fxAnim.PlayAnimation(defaultAnimName, loop, speed);
            }
        }
    }
}
