/*
 * Builds and drives a creature made of body parts in named slots plus a torso, each set from a
 * factory Hashtable. Awake caches Corgi components, maps partSlots to partRefs and installs the
 * torso's arm-replacement routine. EquipParts sends each hash to its slots and tracks the largest
 * part size to pick a torso unless one is forced; EquipBodyPart copies stats and skins and builds
 * weapons for front slots only. Other members fan animation, tint and color calls to all parts and
 * the torso, and handle damage pauses, the alert icon, collider size and a locked Corgi toggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using Spine.Unity;

public class Monster : MonoBehaviour 
{
    [Header("Damage Response")]
    public bool applyKnockBack = true;
    /// <summary>
    /// Seconds between a DamagePause call and the animation freeze; zero or less freezes at once.
    /// </summary>
    public float damagePauseDelay;
    /// <summary>
    /// Seconds the animations stay frozen before ResumeAnim runs.
    /// </summary>
    public float damagePauseDuration = 0.5f;

    /// <summary>
    /// Final stat values that ResetStats pushes into the Corgi components; health and stamina
    /// become both the maximum and the initial value.
    /// </summary>
    [Header("Actual Stat Values")]
	[ReadOnly] public int health;
    [ReadOnly] public int stamina;
    [ReadOnly] public float speed;
    [ReadOnly] public float jump;
    [ReadOnly] public int attack;
    [ReadOnly] public int charge;

    [Header("Body Parts")]
    public List<BodyPartSlot> partSlots;
    public List<BodyPart> partRefs;
    public Torso torso;
    /// <summary>
    /// Paired by index with skinColors, which needs at least as many entries for RandomizeColor;
    /// both lists go to every part's UpdateSkinColor.
    /// </summary>
    public List<string> slotPrefixes;
    public List<Color> skinColors;
    /// <summary>
    /// Deco skin name sent along with the colors; EquipParts can replace it with a random deco from
    /// the factory.
    /// </summary>
    public string skinDeco = "empty";
    public Color decoColor;
    /// <summary>
    /// When set, EquipParts uses this torso whatever the part sizes, and EquipTorso skips the DNA
    /// restrictions.
    /// </summary>
    public string forcedTorsoCode;
    public GameObject alertIcon;

    [Header("Stat References")]
    [ReadOnly] public Health healthRef;
    [ReadOnly] public CharacterJump jumpRef;
    [ReadOnly] public CharacterHorizontalMovement speedRef;
    [ReadOnly] public CharacterHandlePartWeapon weaponRef;
    [ReadOnly] public Stamina staminaRef;
    
    /// <summary>
    /// Item codes the arm-replacement routine may not pick; each replacement adds the outgoing arm,
    /// and equipping a new torso empties the list.
    /// </summary>
    [ReadOnly] public List<string> bannedTorsoParts;
    /// <summary>
    /// Built once in InitBodyParts; every lookup below throws KeyNotFoundException for a slot not
    /// listed in partSlots.
    /// </summary>
    public Dictionary<BodyPartSlot, BodyPart> parts;

    protected CharacterPause pauseRef;
    protected Character characterRef;
    protected CorgiController controllerRef;
    protected BoxCollider2D boxCollider;

    /// <summary>
    /// Set in Awake from whether a Player, Enemy or Boss component sits on the same object.
    /// </summary>
    protected bool isPlayer;
    protected bool isEnemy;
    protected bool isBoss;
    /// <summary>
    /// Held by reference from SetDnaList; it filters replacement arms for non-enemies and feeds the
    /// torso restrictions.
    /// </summary>
    protected List<string> dnaList;

    public VoidDelegate preEquipPartsDelegate;

    /// <summary>
    /// Called with the slot and its part before any field is overwritten, so it still sees the
    /// outgoing part's data.
    /// </summary>
    public EquipPartDelegate preEquipRoutine;
    public EquipPartDelegate postEquipRoutine;
    /// <summary>
    /// Runs only for front and single slots, after weapons for the part's skills are created.
    /// </summary>
    public EquipPartDelegate postWeaponCreateRoutine;

    /// <summary>
    /// Pending DamagePause callbacks; null once run or never queued, so a new hit removes only ones
    /// still waiting.
    /// </summary>
    protected TimedFunction damageResumeRoutine;
    protected TimedFunction damagePauseDelayRoutine;
    public const string EMPTY_WING_CODE = "wing0";
    public const float EMPTY_WING_PROB = 0.5f;

    protected bool initialized;
    /// <summary>
    /// Id of the caller that disabled the Corgi components through DisableCorgi; -1 while no one
    /// holds them.
    /// </summary>
    protected int corgiToggleLockId = -1;

    #region Initialization
    private const float ICON_SHAKE_DURATION = 0.25f;

    protected virtual void Awake()
    {
        isPlayer = GetComponent<Player>() != null;
        isEnemy = GetComponent<Enemy>() != null;
        isBoss = GetComponent<Boss>() != null;
		InitCharacterRefs();
        InitBodyParts();

        // When the torso asks for a new arm, the current front arm's code is banned so the factory
        // can't return it again, and enemies are drawn without the DNA filter.
        torso.replaceArmRoutine = delegate()
        {
            bannedTorsoParts.Add(parts[BodyPartSlot.FRONT_ARM].itemCode);

            Hashtable ht = null;

            if(IsEnemy)
            {
                ht = CGSingleton<BodyPartFactory>.Instance.GetCompatibleBodyPart(BodyPartType.ARM, null, bannedTorsoParts);
            }else{
                ht = CGSingleton<BodyPartFactory>.Instance.GetCompatibleBodyPart(BodyPartType.ARM, dnaList, bannedTorsoParts);
            }
            
            // EquipBodyPart does not clear a slot's weapons itself, so the front arm's are removed
            // first; both arm slots then receive the same new hash.
            UnequipWeapons(BodyPartSlot.FRONT_ARM);
            EquipBodyPart(BodyPartSlot.FRONT_ARM, ht);
            EquipBodyPart(BodyPartSlot.BACK_ARM, ht);
            torso.Tilt();
		};
    }

    protected virtual void InitCharacterRefs()
    {
        characterRef = GetComponent<Character>();
        controllerRef = GetComponent<CorgiController>();
        pauseRef = GetComponent<CharacterPause>();
        healthRef = GetComponent<Health>();
        jumpRef = GetComponent<CharacterJump>();
        staminaRef = GetComponent<Stamina>();
        speedRef = GetComponent<CharacterHorizontalMovement>();
        weaponRef = GetComponent<CharacterHandlePartWeapon>();
        boxCollider = GetComponent<BoxCollider2D>();
    }

    protected virtual void InitBodyParts()
    {
        parts = new Dictionary<BodyPartSlot, BodyPart>();

        // Both lists are read by the same index, so partRefs needs at least partSlots.Count
        // entries, and a repeated slot makes Dictionary.Add throw.
        for(int i = 0; i < partSlots.Count; i++)
        {
            parts.Add(partSlots[i], partRefs[i]);
            partRefs[i].monster = this;
        }

        torso.monster = this;
    }
    #endregion

    #region Equipping of Parts
    public void LoadBodyParts(List<string> partCodes)
    {
        List<Hashtable> partHashes = new List<Hashtable>();

        foreach(string code in partCodes)
        {
            Hashtable ht = CGSingleton<BodyPartFactory>.Instance.GetBodyPartData(code);

            // Codes the factory doesn't know come back null and are dropped, so the rest still
            // equip.
            if(ht != null)
                partHashes.Add(ht);
        }

        // The torso is refit to the loaded parts and the current deco is kept.
        EquipParts(partHashes, true, false);
    }

    public void EquipParts(List<Hashtable> partHashes, bool updateTorso, bool generateDeco)
    {
        if(preEquipPartsDelegate != null)
        {
            preEquipPartsDelegate();
        }

		// The deco is chosen before any part is equipped, so each EquipBodyPart colors its skin
		// with the new deco.
		if(generateDeco)
		{
			skinDeco = CGSingleton<BodyPartFactory>.Instance.GetRandomDeco();
		}
        
        // Largest size seen, by enum order; with an empty list it stays TINY and a torso for that
        // size is still chosen.
        BodyPartSize size = BodyPartSize.TINY;

        foreach(Hashtable ht in partHashes)
        {
            BodyPartType type = (BodyPartType)ht["type"];

            switch(type)
            {
                // Paired types fill the back slot, then the front one, with the same hash; only
                // the front pass creates weapons.
                case BodyPartType.ARM: 
                    EquipBodyPart(BodyPartSlot.BACK_ARM, ht);
                    EquipBodyPart(BodyPartSlot.FRONT_ARM, ht);
                    break;
                case BodyPartType.EARS:
                    EquipBodyPart(BodyPartSlot.BACK_EAR, ht);
                    EquipBodyPart(BodyPartSlot.FRONT_EAR, ht);
                    break;
                case BodyPartType.HEAD:
                    EquipBodyPart(BodyPartSlot.HEAD, ht);
                    break;
                case BodyPartType.HORNS:
                    EquipBodyPart(BodyPartSlot.HORNS, ht);
                    break;
                case BodyPartType.LEG:
                    EquipBodyPart(BodyPartSlot.BACK_LEG, ht);
                    EquipBodyPart(BodyPartSlot.FRONT_LEG, ht);
                    break;
                case BodyPartType.MOUTH:
                    EquipBodyPart(BodyPartSlot.MOUTH, ht);
                    break;
                case BodyPartType.TAIL:
                    EquipBodyPart(BodyPartSlot.TAIL, ht);
                    break;
                case BodyPartType.WING:
                    EquipBodyPart(BodyPartSlot.BACK_WING, ht);
                    EquipBodyPart(BodyPartSlot.FRONT_WING, ht);
                    break;
            }

            // Every hash counts toward the torso size, including one whose type matches no case
            // and equips nothing.
            BodyPartSize partSize = (BodyPartSize)ht["size"];

            if(size < partSize)
                size = partSize;
        }

        // Realigned once, after every part and its weapons are in place.
        weaponRef.RealignWeapons();

        // Without a torso update the Character component is enabled here; with one it is left as
        // it is.
        if(updateTorso)
        {
            Hashtable torsoHt = null;

            if(string.IsNullOrEmpty(forcedTorsoCode))
            {
                torsoHt = CGSingleton<TorsoFactory>.Instance.GetTorsoDataBySize(size);
            
            }else{
                torsoHt = CGSingleton<TorsoFactory>.Instance.GetTorsoData(forcedTorsoCode);
            }

            EquipTorso(torsoHt);
            // A new torso starts with no banned arms.
            bannedTorsoParts = new List<string>();
            torso.Tilt();
        }else{
            CharacterRef.enabled = true;
        }
    }

    public void EquipTorso(Hashtable ht)
    {
        torso.itemCode = (string)ht["itemCode"];
        torso.itemName = (string)ht["itemName"];
        torso.size = (BodyPartSize)ht["size"];
        torso.pedalType = (BodyPartPedalType)ht["pedalType"];
        torso.slotSize = (int)ht["slotSize"];

        // Cleared first so a torso without restrictions keeps none from the previous torso; when
        // typeRestrictions is present, the slot-size and compare lists must be present too, since
        // the loops read them unchecked.
        torso.typeRestrictions.Clear();
        torso.slotSizeRestrictions.Clear();
        torso.compareRestrictions.Clear();

        if(ht.ContainsKey("typeRestrictions"))
        {
            foreach(BodyPartType type in (List<BodyPartType>)ht["typeRestrictions"])
            {
                torso.typeRestrictions.Add(type);
            }

            foreach(int size in (List<int>)ht["slotSizeRestrictions"])
            {
                torso.slotSizeRestrictions.Add(size);
            }

            foreach(CompareType comp in (List<CompareType>)ht["compareRestrictions"])
            {
                torso.compareRestrictions.Add(comp);
            }
        }

        // The skin is swapped before the colors are reapplied, so the colors land on the new skin.
        torso.UpdateSkin((string)ht["skeletonData"]);
        RefreshSkinColor(torso);

        // A forced torso skips the DNA restrictions.
        if(string.IsNullOrEmpty(forcedTorsoCode))
        {
            torso.ApplyRestrictions(dnaList);
        }
    }

    public void EquipBodyPart(BodyPartSlot slot, Hashtable ht)
    {
        if(preEquipRoutine != null)
        {
            preEquipRoutine(slot, parts[slot]);
        }

        parts[slot].TurnOn(true);
        
        // A hash without dnaCode leaves the part's previous dnaCode in place.
        if(ht.ContainsKey("dnaCode"))
        {
            parts[slot].dnaCode = (string)ht["dnaCode"];
        }
        // Each cast unboxes, so the hash must hold exactly int for health, stamina, attack, charge
        // and slotSize and float for speed and jump, or InvalidCastException is thrown.
        parts[slot].itemCode = (string)ht["itemCode"];
        parts[slot].itemName = (string)ht["itemName"];
        parts[slot].type = (BodyPartType)ht["type"];
        parts[slot].size = (BodyPartSize)ht["size"];
        parts[slot].slotSize = (int)ht["slotSize"];
        parts[slot].pedalType = (BodyPartPedalType)ht["pedalType"];
        parts[slot].healthStatPoint = (int)ht["health"];
        parts[slot].staminaStatPoint = (int)ht["stamina"];
        parts[slot].speedStatPoint = (float)ht["speed"];
        parts[slot].jumpStatPoint = (float)ht["jump"];
        parts[slot].attackStatPoint = (int)ht["attack"];
        parts[slot].chargeStatPoint = (int)ht["charge"];
        
        // A fresh list on each equip, so skills of the replaced part don't carry over.
        parts[slot].skills = new List<string>();
        if(ht.ContainsKey("skill1"))
        {
            parts[slot].skills.Add((string)ht["skill1"]);
        }
        if(ht.ContainsKey("skill2"))
        {
            parts[slot].skills.Add((string)ht["skill2"]);
        }

        // If the part's parent holds a Spine BoneFollower, the hash must also hold a bool
        // rotateBone.
        BoneFollower boneFollower = parts[slot].TransformRef.parent.GetComponent<BoneFollower>();
        
        if(boneFollower != null)
        {
            boneFollower.followBoneRotation = (bool)ht["rotateBone"];
        }

        // Front and single slots read the first skeleton and sorting layer, back slots the second
        // pair; a hash without the chosen skeleton key keeps the part's current skin and colors.
        string skeletonKey = "skeletonData1";
        string sortingLayerKey = "sortingLayer1";

        bool isBackPart = false;

        switch(slot)
        {
            case BodyPartSlot.BACK_ARM:
            case BodyPartSlot.BACK_LEG:
            case BodyPartSlot.BACK_EAR:
            case BodyPartSlot.BACK_WING:
                skeletonKey = "skeletonData2";
                sortingLayerKey = "sortingLayer2";
                isBackPart = true;
                break;
        }

        if(ht.ContainsKey(skeletonKey))
        {
            int sortingLayer = (int)ht[sortingLayerKey];

            parts[slot].UpdateSkin((string)ht[skeletonKey], sortingLayer);
            RefreshSkinColor(parts[slot]);
        }

        if(postEquipRoutine != null)
        {
            postEquipRoutine(slot, parts[slot]);
        }

        // Back slots stop here with no weapons and no postWeaponCreateRoutine, so a paired part's
        // weapons come only from its front slot.
        if(isBackPart)
            return;
            
        // Each skill whose attack type isn't NONE gets a weapon on an attachment chosen for that
        // attack and slot; NONE skills are skipped.
        foreach(string skill in parts[slot].skills)
        {
            MonsterAttackType attackType = CGSingleton<SkillFactory>.Instance.GetAttackType(skill);

            if(attackType != MonsterAttackType.NONE)
            {
                Transform weaponAttachment = GetWeaponAttachment(attackType, slot);
                weaponRef.ChangeWeapon(skill, slot, attackType, weaponAttachment);
            }
        }

        if(postWeaponCreateRoutine != null)
        {
            postWeaponCreateRoutine(slot, parts[slot]);
        }
    }

    public void UnequipWeapons()
    {
        foreach(KeyValuePair<BodyPartSlot, BodyPart> entry in parts)
        {
            UnequipWeapons(entry.Key);
        }
    }

    public void UnequipWeapons(BodyPartSlot slot)
    {
        parts[slot].weapons.Clear();
        // Both the part's own list and the weapon handler's entry for the slot are cleared.
        weaponRef.UnequipWeapons(slot);
    }

    public void ResetStats()
    {
        // Each Corgi component is optional and a missing one leaves that stat unapplied; health
        // and stamina are refilled after their maximum changes.
        if(healthRef != null)
        {
            healthRef.MaximumHealth = health;
            healthRef.InitialHealth = health;
            healthRef.ResetHealthToMaxHealth();
        }
        
        if(jumpRef != null)
        {
            jumpRef.JumpHeight = jump;
            jumpRef.StoreJumpHeight();
        }

        if(staminaRef != null)
        {
            staminaRef.maxStamina = stamina;
            staminaRef.initialStamina = stamina;
            staminaRef.ResetToMaxStamina();
        }
        
        if(speedRef != null)
        {
            // Walk speed and current speed are both set so the new speed applies at once.
            speedRef.WalkSpeed = speed;
            speedRef.MovementSpeed = speed;
        }
    }
    #endregion

    /// <summary>
    /// Fans out to every slot part and then the torso; PauseAnim, ResumeAnim and SkipToTime follow
    /// the same pattern.
    /// </summary>
    public void PlayAnimation(string animName, bool loop = false, float speed = 1f)
    {
        foreach(KeyValuePair<BodyPartSlot, BodyPart> entry in parts)
        {
            entry.Value.PlayAnimation(animName, loop, speed);
        }

        torso.PlayAnimation(animName, loop, speed);
    }

    public void StopMovement()
    {
        CharacterRef.MovementState.ChangeState(CharacterStates.MovementStates.Idle);
        pauseRef.PauseCharacter();
        controllerRef.SetForce(Vector2.zero);
    }

    public void PauseAnim()
    {
        foreach(KeyValuePair<BodyPartSlot, BodyPart> entry in parts)
        {
            entry.Value.Pause();
        }

        torso.Pause();
    }

    public void ResumeAnim()
    {
        foreach(KeyValuePair<BodyPartSlot, BodyPart> entry in parts)
        {
            entry.Value.Resume();
        }

        torso.Resume();
    }

    /// <summary>
    /// Each call cancels any freeze or resume still queued from an earlier hit, so a hit during a
    /// pause restarts the timing instead of stacking. Example: delay 0.1 and duration 0.5 freeze
    /// the animations 0.1 s after the call and resume them 0.6 s after it.
    /// </summary>
    public void DamagePause()
    {
        if(damagePauseDelayRoutine != null)
        {
            CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(damagePauseDelayRoutine);
        }

        if(damageResumeRoutine != null)
        {
            CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(damageResumeRoutine);
        }
        
        damageResumeRoutine = new TimedFunction(delegate
        {
            ResumeAnim();
            // Clearing the field marks the routine as done so a later call doesn't try to remove
            // it.
            damageResumeRoutine = null;
        }, damagePauseDuration);

        if(damagePauseDelay > 0)
        {
            damagePauseDelayRoutine = new TimedFunction(delegate
            {
                PauseAnim();
                // The resume is queued only when the freeze happens, so damagePauseDuration counts
                // from the freeze.
                CGSingleton<TimedFunctionManager>.Instance.AddFunction(damageResumeRoutine);
                damagePauseDelayRoutine = null;
            }, damagePauseDelay);
            
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(damagePauseDelayRoutine);
        }else{
            PauseAnim();
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(damageResumeRoutine);
        }
    }

    public void SkipToTime(float seekTime)
    {
        foreach(KeyValuePair<BodyPartSlot, BodyPart> entry in parts)
        {
            entry.Value.SkipToTime(seekTime);
        }

        torso.SkipToTime(seekTime);
    }

    /// <summary>
    /// Applies the monster's shared palette and deco to one part or the torso.
    /// </summary>
    public void RefreshSkinColor(PartTemplate part)
    {
        part.UpdateSkinColor(slotPrefixes, skinColors, skinDeco, decoColor);
    }

    public void Tint(Hashtable ht)
    {
        // partRefs holds the same objects as the parts map, so every slot part is tinted, then the
        // torso.
        foreach(BodyPart part in partRefs)
        {
            part.Tint(ht);
        }
        torso.Tint(ht);
    }

    /// <summary>
    /// Spit attacks aim from ProjectilePoint in any slot. The front arm uses StrikePoint. The mouth
    /// prefers BitePoint, then ProjectilePoint. Anything else attaches to the part's parent
    /// transform.
    /// </summary>
    public Transform GetWeaponAttachment(MonsterAttackType attackType, BodyPartSlot slot)
    {
        // The part's parent transform is the fallback when no case below applies.
        Transform attachment = parts[slot].TransformRef.parent;

        if(attackType == MonsterAttackType.SPIT)
        {
            attachment = CreateFollowerAttachment(attachment,
            parts[slot].GetComponent<Spine.Unity.SkeletonRenderer>(), 
            "ProjectilePoint").transform;
        
        }else if(slot == BodyPartSlot.FRONT_ARM){
            attachment = CreateFollowerAttachment(attachment,
            parts[slot].GetComponent<Spine.Unity.SkeletonRenderer>(), "StrikePoint").transform;
        
        }else if(slot == BodyPartSlot.MOUTH){
            // Spine's FindBone returns null for an absent bone, so a mouth skeleton with neither
            // bone keeps the parent transform.
            Spine.Bone biteBone = parts[slot].spineAnim.Skeleton.FindBone("BitePoint");
            Spine.Bone spitBone = parts[slot].spineAnim.Skeleton.FindBone("ProjectilePoint");

            if(biteBone != null)
            {
                attachment = CreateFollowerAttachment(attachment,
                parts[slot].GetComponent<Spine.Unity.SkeletonRenderer>(), "BitePoint").transform;
            }else if(spitBone != null){
                attachment = CreateFollowerAttachment(attachment,
                parts[slot].GetComponent<Spine.Unity.SkeletonRenderer>(), "ProjectilePoint").transform;
            }
        }

        return attachment;
    }

    public BoneFollower CreateFollowerAttachment(Transform attachment, SkeletonRenderer renderer, string boneName)
    {
        // A new WeaponAttachment child starts at the parent's current world pose, then a
        // BoneFollower binds it to the named bone on the renderer's skeleton.
        GameObject newAttachment = new GameObject()
        {
            name = "WeaponAttachment",
            transform =
            {
                position = attachment.position,
                rotation = attachment.rotation
            }
        };

        newAttachment.transform.SetParent(attachment);

        BoneFollower boneFollower = newAttachment.AddComponent<BoneFollower>();
        boneFollower.SkeletonRenderer = renderer;
        boneFollower.SetBone(boneName);
        boneFollower.Initialize();
        // Running LateUpdate at once moves the object onto the bone now rather than next frame, so
        // the returned transform already matches the bone.
        boneFollower.LateUpdate();

        return boneFollower;
    }

    public void ShowAlertNotif()
    {
        // Animates only when the icon is inactive, so calls while it shows do nothing; it pops
        // from zero scale to full in 0.1 s and shakes sideways by 0.5 units.
        if(alertIcon && !alertIcon.activeInHierarchy)
        {
            alertIcon.SetActive(true);
            alertIcon.transform.localScale = new Vector3(0, 0, 0);
            alertIcon.transform.DOScale(1, 0.1f);
            alertIcon.transform.DOShakePosition(ICON_SHAKE_DURATION, new Vector3(0.5f, 0, 0));
        }
    }        

    public void HideAlertNotif(float delay = 0)
    {
        if(alertIcon && alertIcon.activeInHierarchy)
        {
            // With a delay the hide is queued and runs even if the icon was shown again in the
            // meantime; without one it hides at once.
            if(delay > 0)
            {
                CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate
                {
                    alertIcon.SetActive(false);
                }, delay));

                return;
            }

            alertIcon.SetActive(false);
        }
    }

    public void UpdateColliderBounds()
    {
        Transform tailRef = parts[BodyPartSlot.TAIL].TransformRef.parent;
        Transform headRef = parts[BodyPartSlot.MOUTH].TransformRef.parent;
        Transform legRef = parts[BodyPartSlot.FRONT_LEG].TransformRef.parent;
        Vector2 newOffset = boxCollider.offset;

        // Width spans mouth to tail anchors and height spans mouth to front-leg anchors. Example:
        // mouth at (1.5, 1.2), tail x -1, leg y 0 give xDiff 2.5, width 3.5, yDiff 1.2, height
        // 1.7, offset y 0.85.
        float xDiff = Mathf.Abs(headRef.position.x - tailRef.position.x);
        float yDiff = Mathf.Abs(headRef.position.y - legRef.position.y);

        float width = xDiff + 1; //Add width to account for snout and mane
        float height = yDiff + 0.5f; //Add height to account for ears and horns

        // Half the height puts the box's bottom edge at the object's origin; the x offset is kept.
        newOffset.y = height / 2;
        controllerRef.SetColliderAttributes(new Vector2(width, height), newOffset);
    }

    public void EnableCorgi(int lockId)
    {
        // Only the caller that took the lock can re-enable. Example: A disables with id 1; B's
        // DisableCorgi(2) is ignored since both are already off, B's EnableCorgi(2) is ignored,
        // and A's EnableCorgi(1) restores both.
        if(corgiToggleLockId == lockId)
        {
            controllerRef.enabled = true;
            characterRef.enabled = true;
            corgiToggleLockId = -1;
        }
    }

    public void DisableCorgi(int lockId)
    {
        // The lock is taken only when both components are enabled.
        if(controllerRef.enabled && characterRef.enabled)
        {
            controllerRef.enabled = false;
            characterRef.enabled = false;
            corgiToggleLockId = lockId;
        }
    }

    public PartTemplate GetEquipped(BodyPartType type)
    {
        PartTemplate part = null;

        // Paired types report their front slot; a type with no case returns null.
        switch(type)
        {
            case BodyPartType.ARM:
                part = parts[BodyPartSlot.FRONT_ARM];
                break;
            case BodyPartType.EARS:
                part = parts[BodyPartSlot.FRONT_EAR];
                break;
            case BodyPartType.HEAD:
                part = parts[BodyPartSlot.HEAD];
                break;
            case BodyPartType.HORNS:
                part = parts[BodyPartSlot.HORNS];
                break;
            case BodyPartType.LEG:
                part = parts[BodyPartSlot.FRONT_LEG];
                break;
            case BodyPartType.MOUTH:
                part = parts[BodyPartSlot.MOUTH];
                break;
            case BodyPartType.TAIL:
                part = parts[BodyPartSlot.TAIL];
                break;
            case BodyPartType.WING:
                part = parts[BodyPartSlot.FRONT_WING];
                break;
        }

        return part;
    }

    public void SetDnaList(List<string> dnaList)
    {
        this.dnaList = dnaList;
    }

    public void AddSpineAnimsToPauseList()
    {
        foreach(KeyValuePair<BodyPartSlot, BodyPart> entry in parts)
        {
            entry.Value.AddSpineAnimToPauseList();
        }
    }

    public void RandomizeColor()
    {
        Color randColor = Color.clear;

        // Rerolls one color per prefix in place, so skinColors needs at least slotPrefixes.Count
        // entries; extra entries keep their colors.
        for(int i = 0; i < slotPrefixes.Count; i++)
        {
            randColor = MathUtil.GetSkinColorByStat(Random.Range(0f, MathUtil.MAX_SKIN_STAT));
            skinColors.RemoveAt(i);
            skinColors.Insert(i, randColor);
        }

        // The deco color is based on the first skin color, so skinColors can't be empty.
        randColor = skinColors[0];
        // Each channel is nudged by a randomly picked offset and clamped to 0..1. Example: r 0.9
        // plus 0.4 clamps to 1, and g 0.5 minus 0.2 gives 0.3.
        float[] diffMods = { -0.4f, -0.2f, 0.2f, 0.4f };

        // Integer Random.Range excludes its upper bound, so the index runs 0 to 3.
        int modIndex = Random.Range(0, diffMods.Length);
        float r = Mathf.Clamp(randColor.r + diffMods[modIndex], 0, 1);
        modIndex = Random.Range(0, diffMods.Length);
        float g = Mathf.Clamp(randColor.g + diffMods[modIndex], 0, 1);
        modIndex = Random.Range(0, diffMods.Length);
        float b = Mathf.Clamp(randColor.b + diffMods[modIndex], 0, 1);

        decoColor = new Color(r, g, b);

        // The new palette is pushed to every slot part and the torso so it shows right away.
        foreach(KeyValuePair<BodyPartSlot, BodyPart> entry in parts)
        {
            RefreshSkinColor(entry.Value);
        }
        
        RefreshSkinColor(torso);
    }

    public CharacterPause PauseRef 
    {
        get { return pauseRef; }
    }

    public CorgiController ControllerRef
    {
        get { return controllerRef; }
    }

    public Character CharacterRef
    {
        get { return characterRef; }
    }

    public bool IsPlayer
    {
        get { return isPlayer; }
    }

    public bool IsEnemy
    {
        get { return isEnemy; }
    }

    public bool IsBoss
    {
        get { return isBoss; }
    }
}
