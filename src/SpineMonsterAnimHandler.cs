/*
 * Plays Spine animations on the body parts and torso of a Monster, choosing each part's animation
 * by its slot. A part's slot is looked up in slots, and the same index picks its name from
 * animationNames and its speed from animationSpeeds. Parts not listed get defaultAnimName at speed
 * when useDefault is set. Play(string, bool) overwrites the name list and the loop flag, then runs
 * Play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class SpineMonsterAnimHandler : MonoBehaviour
{
    public List<BodyPartSlot> slots;
    public List<string> animationNames;
    public List<float> animationSpeeds;
    public string torsoAnimationName;
    public float torsoAnimationSpeed = 1;
    public bool animateTorso = true;
    public Monster monster;
    
    public bool useDefault = true;
    public string defaultAnimName;
    public float speed = 1;
    public bool loop;

    public void Play()
    { 
        foreach (var part in monster.parts)
        {
            // Index -1 means the slot isn't configured; animationNames and animationSpeeds need an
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

        // An empty torsoAnimationName falls back to the default animation; with animateTorso off
        // the torso keeps its current animation.
        if (animateTorso)
        {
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
    }
    
    public void Play(string animName, bool loop)
    {
        // One name per speed entry keeps both lists the same length: three speeds and "idle" give
        // ["idle","idle","idle"] with the speeds unchanged. loop is stored, so later Play calls
        // reuse it.
        animationNames.Clear();
        for (int i = 0; i < animationSpeeds.Count; i++)
        {
            animationNames.Add(animName);
        }

        torsoAnimationName = animName;
        this.loop = loop;

        Play();
    }
    
    public void AddOnCompleteAnimEvent(BodyPartSlot targetSlot, Spine.AnimationState.TrackEntryDelegate onComplete)
    {
        // Nothing here unsubscribes the delegate, so it fires on every completion on that part's
        // track.
        monster.parts[targetSlot].spineAnim.state.Complete += onComplete;
    }
}
