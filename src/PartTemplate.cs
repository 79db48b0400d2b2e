/*
 * Drives one body part's Spine skeleton, or a plain sprite when there is no skeleton.
 * PlayAnimation applies a forced-animation lock and a movement lock that swaps move animations for
 * "off". Other methods swap skeleton data, color slots and deco attachments, pause and resume, and
 * tween a tint with DOTween. The fields loop, animSpeed, forcedAnim and afterForcedAnim are shared
 * state that LockAnimation, UnlockAnimation and Resume read back to replay animations. Awake
 * caches the components that every other method uses.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Slot = Spine.Slot;

public class PartTemplate : MonoBehaviour
{
    public const string OFF_ANIM_NAME = "off";

    public string itemCode;
    public string itemName;
    public BodyPartSize size;
    public BodyPartPedalType pedalType;
    public Monster monster;
    public SkeletonAnimation spineAnim;
    public SpriteRenderer sprite;
    public int slotSize;
    public int healthStatPoint;
    public int staminaStatPoint;
    public float speedStatPoint;
    public float jumpStatPoint;
    public int attackStatPoint;
    public int chargeStatPoint;
    public string dnaCode;
    public List<string> skills;

    /// <summary>
    /// loop and animSpeed record the flag and speed of the last animation actually started, and are
    /// reused when replaying.
    /// </summary>
    protected bool loop;
    protected bool paused;
    protected float animSpeed;
    protected float prevTimeScale;
    protected string prevItemCode;
    protected string forcedAnim;
    protected string afterForcedAnim;

    protected SpineTinter spineTinter;

    protected bool canMove = true;
    /// <summary>
    /// Names swapped for OFF_ANIM_NAME while canMove is false.
    /// </summary>
    protected List<string> moveAnims;

    /// <summary>
    /// Once set by TurnOff(true), only TurnOn(true) restores movement.
    /// </summary>
    protected bool lockOff;

    public virtual void Awake()
    {
        spineTinter = GetComponent<SpineTinter>();
        sprite = GetComponent<SpriteRenderer>();
        spineAnim = GetComponent<SkeletonAnimation>();
        loop = false;
        paused = false;
        animSpeed = 1;
        prevItemCode = null;

        moveAnims = new List<string>();
        moveAnims.Add("run");
        moveAnims.Add("idle");
        moveAnims.Add("jump");
        moveAnims.Add("attack");
    }

    /// <summary>
    /// Checks run in this order: a forced animation replaces the request, then the movement lock
    /// may turn it into "off". The call then returns without restarting if the same name is already
    /// looping, or if the skeleton lacks the animation. While paused, the new track starts with
    /// TimeScale 0.
    /// </summary>
    public void PlayAnimation(string animName, bool loop, float speed = 1)
    {
        if (spineAnim == null)
        {
            return;
        }

        if (forcedAnim != null)
        {
            animName = forcedAnim;
        }

        if (!canMove && moveAnims.Contains(animName))
        {
            animName = OFF_ANIM_NAME;
        }

        // this.loop is the previous animation's flag, so a same-named animation that did not loop
        // is restarted.
        if (this.loop && spineAnim.AnimationName == animName)
        {
            return;
        }

        if (spineAnim.Skeleton.Data.FindAnimation(animName) == null)
        {
            return;
        }

        spineAnim.state.SetAnimation(0, animName, loop).TimeScale = paused ? 0 : speed;
        this.loop = loop;
        animSpeed = speed;
    }

    /// <summary>
    /// Remembers the current animation for UnlockAnimation; every later PlayAnimation is forced
    /// until then. A second lock before unlocking records whatever is playing then, which may be
    /// the first forced animation.
    /// </summary>
    public void LockAnimation(string animName)
    {
        afterForcedAnim = spineAnim.AnimationName;
        forcedAnim = animName;

        PlayAnimation(forcedAnim, loop, animSpeed);
    }

    /// <summary>
    /// Replays the stored animation with the current loop flag and speed, which belong to the
    /// forced animation.
    /// </summary>
    public void UnlockAnimation()
    {
        forcedAnim = null;

        if (afterForcedAnim != null)
        {
            PlayAnimation(afterForcedAnim, loop, animSpeed);
            afterForcedAnim = null;
        }
    }

    /// <summary>
    /// Setting MixTime to MixDuration completes any crossfade at once, so the pose at seekTime is
    /// not blended with the previous animation.
    /// </summary>
    public void SkipToTime(float seekTime)
    {
        var track = spineAnim.state.GetCurrent(0);
        if (track == null)
        {
            return;
        }

        track.TrackTime = seekTime;
        track.MixTime = track.MixDuration;
    }

    public virtual void UpdateSkin(string assetName, int layerOrder)
    {
        UpdateSkin(assetName);

        spineAnim.GetComponent<MeshRenderer>().sortingOrder = layerOrder;
    }

    /// <summary>
    /// Loads "SkeletonData/" plus assetName and rebuilds the skeleton; nothing changes if the asset
    /// is not found. Resetting loop stops the next PlayAnimation from being skipped by the
    /// same-name check. The sprite path assigns null when the sprite is missing.
    /// </summary>
    public virtual void UpdateSkin(string assetName)
    {
        if (spineAnim != null)
        {
            var skeletonData = Resources.Load("SkeletonData/" + assetName) as SkeletonDataAsset;

            if (skeletonData != null)
            {
                spineAnim.skeletonDataAsset = skeletonData;
                spineAnim.Initialize(true);

                loop = false;
                animSpeed = 1;
            }
        }
        else if (sprite != null)
        {
            sprite.sprite = Resources.Load("Sprites/" + assetName) as Sprite;
        }
    }

    /// <summary>
    /// slotPrefixes and skinColors pair by index, and skinColors must be at least as long. The deco
    /// is applied after the skin colors.
    /// </summary>
    public void UpdateSkinColor(List<string> slotPrefixes, List<Color> skinColors, string attachmentPrefix, Color decoColor)
    {
        if (spineAnim == null) return;

        for (var i = 0; i < slotPrefixes.Count; i++)
        {
            UpdateSkinColor(slotPrefixes[i], skinColors[i], attachmentPrefix);
        }

        SetDeco(decoColor, attachmentPrefix);
    }

    /// <summary>
    /// Colors every slot whose name starts with slotPrefix.
    /// </summary>
    public void UpdateSkinColor(string slotPrefix, Color skinColor, string attachmentPrefix)
    {
        if (spineAnim == null) return;

        foreach (var slot in spineAnim.Skeleton.Slots)
        {
            if (slot.Data.Name.StartsWith(slotPrefix))
            {
                slot.SetColor(skinColor);
            }
        }
    }

    /// <summary>
    /// For each slot named with the deco prefix, shows the chosen attachment if this slot has one
    /// by that name and otherwise clears the slot. The slot color is set whenever GetAttachment
    /// found anything.
    /// </summary>
    public void SetDeco(Color decoColor, string attachmentPrefix)
    {
        foreach (var slot in spineAnim.Skeleton.Slots)
        {
            if (slot.Data.Name.StartsWith(BodyPartFactory.DECO_SLOT_PREFIX))
            {
                var attachment = GetAttachment(attachmentPrefix);
                if (attachment != null)
                {
                    var slotIdx = spineAnim.Skeleton.FindSlotIndex(slot.Data.Name);
                    var slotAttachment = spineAnim.Skeleton.GetAttachment(slotIdx, attachment.Name);

                    if (slotAttachment != null)
                    {
                        spineAnim.Skeleton.SetAttachment(slot.Data.Name, attachment.Name);
                    }
                    else
                    {
                        spineAnim.Skeleton.SetAttachment(slot.Data.Name, null);
                    }

                    slot.SetColor(decoColor);
                }
            }
        }
    }

    /// <summary>
    /// Searches the active skin, or the default skin, for attachments whose names start with
    /// attachmentPrefix. The last non-"empty" match in enumeration order wins, and "empty" is the
    /// fallback. "empty" is only considered when its name also begins with attachmentPrefix.
    /// Returns null when nothing matches.
    /// </summary>
    public Attachment GetAttachment(string attachmentPrefix)
    {
        Attachment matchAttachment = null;
        Attachment emptyAttachment = null;

        var skin = spineAnim.Skeleton.Skin;
        if (skin == null)
        {
            skin = spineAnim.Skeleton.Data.DefaultSkin;
        }

        foreach (var kvp in skin.Attachments)
        {
            if (kvp.Value.Name.StartsWith(attachmentPrefix))
            {
                if (kvp.Value.Name == BodyPartFactory.DECO_ATTACHMENT_EMPTY)
                {
                    emptyAttachment = kvp.Value;
                }
                else if (kvp.Value.Name.StartsWith(attachmentPrefix))
                {
                    matchAttachment = kvp.Value;
                }
            }
        }

        if (matchAttachment == null)
        {
            matchAttachment = emptyAttachment;
        }

        return matchAttachment;
    }

    /// <summary>
    /// Meant to pair with Resume: a second Pause stores 0 as prevTimeScale, which Resume then
    /// restores.
    /// </summary>
    public void Pause()
    {
        paused = true;

        prevTimeScale = spineAnim.timeScale;
        spineAnim.timeScale = 0;
    }

    /// <summary>
    /// Clearing the track makes AnimationName null, so PlayAnimation's same-name check passes. The
    /// animation restarts from the beginning at animSpeed instead of the 0 it may have started with
    /// while paused.
    /// </summary>
    public void Resume()
    {
        paused = false;

        spineAnim.timeScale = prevTimeScale;
        if (spineAnim.AnimationName != null)
        {
            var animName = spineAnim.AnimationName;
            spineAnim.state.ClearTrack(0);
            PlayAnimation(animName, loop, animSpeed);
        }
    }

    /// <summary>
    /// Requires "targetColor" (Color) and "duration" (float). "loopCount" defaults to -1, which
    /// DOTween treats as infinite, and "loopType" is read only when loopCount is given, defaulting
    /// to Yoyo. The four delegate keys are optional. The tween animates a local copy of the
    /// skeleton color, and that copy is written back in OnUpdate.
    /// </summary>
    public void Tint(Hashtable ht)
    {
        var loopCount = -1;
        var loopType = LoopType.Yoyo;
        if (ht.ContainsKey("loopCount"))
        {
            loopCount = (int)ht["loopCount"];

            if (ht.ContainsKey("loopType"))
            {
                loopType = (LoopType)ht["loopType"];
            }
        }

        VoidDelegate startRoutine = null;
        if (ht.ContainsKey("startRoutine"))
        {
            startRoutine = (VoidDelegate)ht["startRoutine"];
        }

        VoidDelegate updateRoutine = null;
        if (ht.ContainsKey("updateRoutine"))
        {
            updateRoutine = (VoidDelegate)ht["updateRoutine"];
        }

        VoidDelegate postStepRoutine = null;
        if (ht.ContainsKey("postStepRoutine"))
        {
            postStepRoutine = (VoidDelegate)ht["postStepRoutine"];
        }

        VoidDelegate postRoutine = null;
        if (ht.ContainsKey("postRoutine"))
        {
            postRoutine = (VoidDelegate)ht["postRoutine"];
        }

        // The instance ID makes the tween id distinct per object, so completing it cannot touch
        // other parts' tints.
        var tweenName = gameObject.name + gameObject.GetInstanceID().ToString();
        // Completes any tint still running on this object without invoking its callbacks before
        // starting the new one.
        DOTween.Complete(tweenName, false);

        var origColor = spineAnim.Skeleton.GetColor();

        DOTween.To(() => origColor, c => origColor = c, (Color)ht["targetColor"], (float)ht["duration"])
            .SetId(tweenName)
            .SetLoops(loopCount, loopType)
            .OnStart(() =>
            {
                if (startRoutine != null)
                {
                    startRoutine();
                }
            }).OnUpdate(() =>
            {
                spineAnim.Skeleton.SetColor(origColor);
                if (updateRoutine != null)
                {
                    updateRoutine();
                }
            }).OnStepComplete(() =>
            {
                if (postStepRoutine != null)
                {
                    postStepRoutine();
                }
            }).OnComplete(() =>
            {
                if (postRoutine != null)
                {
                    postRoutine();
                }
            });
    }

    public void AddSpineAnimToPauseList()
    {
        EvoManager.Instance.AddSpineAnimToPauseList(spineAnim);
    }

    public Transform TransformRef { get { return transform; } }

    /// <summary>
    /// canMove is always cleared, but lockOff can only go from false to true here; an existing lock
    /// is never dropped.
    /// </summary>
    public void TurnOff(bool lockOff = false)
    {
        canMove = false;
        if (!this.lockOff)
        {
            this.lockOff = lockOff;
        }
    }

    /// <summary>
    /// For example, after TurnOff(true), a plain TurnOn() leaves lockOff true and returns, while
    /// TurnOn(true) clears the lock and sets canMove. Without a lock, either call restores
    /// movement.
    /// </summary>
    public void TurnOn(bool unlockOff = false)
    {
        if (lockOff)
        {
            lockOff = !unlockOff;
        }

        if (lockOff)
        {
            return;
        }

        canMove = true;
    }
}
