/*
 * Mirrors a player's monster on UI SkeletonGraphic objects. CopyPlayerSpineAnim gives each UI
 * skeleton the skeleton data of the part in the matching slot and of the torso, and copies the
 * torso rotation. It then tints slots by name prefix with the skin colors. Finally it
 * re-initializes the child bone followers so they bind to the rebuilt skeletons.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SpineUIHandler : MonoBehaviour
{
    public List<BodyPartSlot> slots;
    public List<SkeletonGraphic> spineAnims;
    public SkeletonGraphic torsoSpineAnim;
    private UIMover mover;

    private void Awake()
    {
        mover = GetComponent<UIMover>();
    }

    public void CopyPlayerSpineAnim(Player player)
    {
        // spineAnims[i] pairs with slots[i], and the player needs a part in every listed slot.
        for (int i = 0; i < slots.Count; i++)
        {
            UpdateSpineAnim(spineAnims[i], player.Monster.parts[slots[i]].spineAnim);
        }

        var torso = player.Monster.torso;
        UpdateSpineAnim(torsoSpineAnim, torso.spineAnim);
        torsoSpineAnim.rectTransform.localEulerAngles = torso.TransformRef.localEulerAngles;
        
        // slotPrefixes[i] pairs with skinColors[i], and each UI skeleton, torso included, receives
        // every prefix's color.
        for (int i = 0; i < player.Monster.slotPrefixes.Count; i++)
        {
            foreach (var anim in spineAnims)
            {
                CopyColor(anim, player.Monster.slotPrefixes[i], player.Monster.skinColors[i]);
            }

            CopyColor(torsoSpineAnim, player.Monster.slotPrefixes[i], player.Monster.skinColors[i]);
        }

        UpdateBones();
    }

    public void UpdateSpineAnim(SkeletonGraphic spineAnim, SkeletonAnimation reference)
    {
        // Clearing startingAnimation before Initialize(true) rebuilds the skeleton from the new
        // data without starting an animation.
        spineAnim.skeletonDataAsset = reference.SkeletonDataAsset;
        spineAnim.startingAnimation = null;
        spineAnim.Initialize(true);
    }

    public void UpdateSpineAnim(SkeletonGraphic spineAnim, string assetName)
    {
        // Loads from the Resources "SkeletonData" folder; an unknown name leaves the graphic
        // unchanged.
        var reference = Resources.Load<SkeletonDataAsset>("SkeletonData/" + assetName);
        if (reference == null)
            return;
        
        spineAnim.skeletonDataAsset = reference;
        spineAnim.startingAnimation = null;
        spineAnim.Initialize(true);
    }
    
    public void UpdateBones()
    {
        // Must run after the skeletons are rebuilt, so each follower binds to bones of the new
        // skeleton.
        var bones = GetComponentsInChildren<BoneFollowerGraphic>();
        foreach (var bone in bones)
        {
            bone.Initialize();
        }
    }

    public void CopyColor(SkeletonGraphic spineAnim, string slotPrefix, Color skinColor)
    {
        foreach (var slot in spineAnim.Skeleton.Slots)
        {
            // Every slot whose name starts with the prefix gets the color; for example, prefix
            // "skin" matches "skin_arm".
            if (slot.Data.Name.StartsWith(slotPrefix))
            {
                slot.SetColor(skinColor);
            }
        }
    }

    public UIMover MoverRef
    {
        get { return mover; }
    }
}
