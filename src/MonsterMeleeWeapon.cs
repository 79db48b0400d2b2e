/*
 * Melee weapon for a Monster that builds its own trigger hitbox and drives it through a
 * MonsterDamageOnTouch. Initialize sets the damage from the player's stat or the monster's attack
 * and limits enemies to the Player layer. It then creates the damage area, which CreateDamageArea
 * sizes, optionally to a Spine bone's scale, and configures. Input starts the weapon from idle and
 * activates the extra animator objects. With forcedEnableState the normal enable and disable calls
 * are ignored and only SetForcedEnable toggles the hitbox. Update is empty, so the weapon state
 * changes only through explicit calls.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Spine.Unity;
using UnityEngine;

public class MonsterMeleeWeapon : MeleeWeapon
{
    public MonsterAttackType attackType;
    public int attackStatPoint;
    public bool followBoneScale;
    public bool forcedEnableState;

    [Header("More Effects")]
    public List<string> animatorTriggers;
    public List<GameObject> animators;

    protected List<int> triggerHashes;
    protected Monster monster;
    protected MonsterDamageOnTouch monsterTouch;
    protected BoneFollower boneFollower;

    /// <summary>
    /// Replaces the base Initialize entirely. CharacterHandleWeapon must carry a Monster and this
    /// object must have a parent, or the lookups below throw.
    /// </summary>
    public override void Initialize()
    {
        Flipped = false;
        _spriteRenderer = GetComponent<SpriteRenderer>();
        SetParticleEffects(false);
        WeaponState = new MMStateMachine<WeaponStates>(gameObject, true);
        WeaponState.ChangeState(WeaponStates.WeaponIdle);
        monster = CharacterHandleWeapon.GetComponent<Monster>();
        boneFollower = transform.parent.GetComponent<BoneFollower>();

        // Damage is set before CreateDamageArea, which copies it into the touch component.
        DamageCaused = monster.IsPlayer ? MathUtil.GetPlayerAttack(attackStatPoint) : monster.attack;

        if (monster.IsEnemy)
        {
            // Replaces the mask, so an enemy's weapon hits only the Player layer.
            TargetLayerMask = 1 << LayerMask.NameToLayer("Player");
        }

        CreateDamageArea();
        // The hitbox starts disabled until EnableDamageArea or SetForcedEnable turns it on.
        _damageArea.enabled = false;

        triggerHashes = new List<int>();
    }

    /// <summary>
    /// Builds the collider object only once, but finds or adds and configures the
    /// MonsterDamageOnTouch on every call, so values changed after Initialize take effect on the
    /// next call.
    /// </summary>
    protected override void CreateDamageArea()
    {
        // create a damage area if necessary
        if (_damageArea == null)
        {
            // we create a container
            GameObject damageArea = new GameObject();
            damageArea.name = this.name + "DamageArea";
            damageArea.transform.position = this.transform.position;
            damageArea.transform.rotation = this.transform.rotation;
            damageArea.transform.SetParent(this.transform);
            // Copies the followed bone's X and Y scale to the hitbox and to each non-null animator
            // object, so effects match the bone's size.
            if (followBoneScale && boneFollower)
            {
                var bone = boneFollower.bone;
                var newScale = damageArea.transform.localScale;
                newScale.x = bone.ScaleX;
                newScale.y = bone.ScaleY;
                damageArea.transform.localScale = newScale;

                for (int i = 0; i < animators.Count; i++)
                {
                    if (animators[i] != null)
                    {
                        animators[i].gameObject.transform.localScale = newScale;
                    }
                }
            }

            // we determine the shape of the hitbox
            if (DamageAreaShape == MoreMountains.CorgiEngine.MeleeWeapon.MeleeDamageAreaShapes.Rectangle)
            {
                // we add a boxcollider 2D to our damage area
                BoxCollider2D collider = damageArea.AddComponent<BoxCollider2D>();
                collider.offset = AreaOffset;
                collider.size = AreaSize;
                _damageArea = collider;
            }
            if (DamageAreaShape == MoreMountains.CorgiEngine.MeleeWeapon.MeleeDamageAreaShapes.Circle)
            {
                // we add a circlecollider 2D to our damage area
                CircleCollider2D collider = damageArea.AddComponent<CircleCollider2D>();
                // For a circle, the offset moves the whole damage-area object, rotated with this
                // weapon. The radius is half of AreaSize.x, so a width of 2 gives a radius of 1.
                collider.gameObject.transform.position = this.transform.position + this.transform.rotation * AreaOffset;
                collider.radius = AreaSize.x / 2;
                _damageArea = collider;
            }
            _damageArea.isTrigger = true;
        }

        // we add our damage on touch behaviour to the WeaponDamageControl zone, it will allow us to interface with our Health and DamageArea classes
        monsterTouch = _damageArea.gameObject.GetComponent<MonsterDamageOnTouch>();
        // The component is added when missing, which also covers a damage area that has none yet.
        if (monsterTouch == null)
        {
            monsterTouch = _damageArea.gameObject.AddComponent<MonsterDamageOnTouch>();
        }

        // we pass our parameters to our damage on touch
        monsterTouch.TargetLayerMask = TargetLayerMask;
        monsterTouch.DamageCaused = DamageCaused;
        monsterTouch.DamageCausedKnockbackType = Knockback;
        monsterTouch.DamageCausedKnockbackForce = KnockbackForce;
        monsterTouch.InvincibilityDuration = InvincibilityDuration;
    }

    protected override void SetParticleEffects(bool status)
    {
        // A null entry ends the loop, so the entries after it are neither played nor paused.
        foreach (ParticleSystem part in ParticleEffects)
        {
            if (part == null)
            {
                return;
            }
            if (status)
            {
                part.Clear();
                part.Play();
            }
            else
            {
                part.Pause();
            }
        }
    }

    public override void WeaponInputStart()
    {
        if (_reloading)
        {
            return;
        }

        // Starts only from idle, which keeps the hitbox and animators from being restarted
        // mid-attack.
        if (WeaponState.CurrentState == WeaponStates.WeaponIdle)
        {
            _triggerReleased = false;

            TurnWeaponOn();

            PlayAnimator();
        }
    }

    protected virtual void PlayAnimator()
    {
        for (int i = 0; i < animators.Count; i++)
        {
            if (animators[i] != null)
            {
                // Each non-null animator object is activated; nothing in this class deactivates it
                // again.
                animators[i].SetActive(true);
            }
        }
    }

    public virtual void SetAttackVfx(string skeletonName)
    {
        if (string.IsNullOrEmpty(skeletonName)) return;

        // Loads the skeleton from Resources under SkeletonData_VFX and returns silently if the
        // name is empty or the asset is missing.
        SkeletonDataAsset skeletonData = Resources.Load("SkeletonData_VFX/" + skeletonName) as SkeletonDataAsset;
        if (skeletonData == null) return;

        for (int i = 0; i < animators.Count; i++)
        {
            // An empty slot is skipped, as PlayAnimator does.
            var skeletonAnimation = animators[i] != null ? animators[i].GetComponent<SkeletonAnimation>() : null;
            if (skeletonAnimation != null)
            {
                skeletonAnimation.skeletonDataAsset = skeletonData;
                // Initialize(true) rebuilds the animation with the new data so the swap shows at
                // once.
                skeletonAnimation.Initialize(true);
            }
        }
    }

    protected override void EnableDamageArea()
    {
        // While forced, the hitbox ignores the attack cycle and keeps whatever state
        // SetForcedEnable gave it.
        if (forcedEnableState)
        {
            return;
        }
        _damageArea.enabled = true;
    }

    protected override void DisableDamageArea()
    {
        if (forcedEnableState)
        {
            return;
        }
        _damageArea.enabled = false;
    }

    public virtual void SetForcedEnable(bool enabled)
    {
        // Has no effect unless forcedEnableState is set, so it never interferes with the normal
        // cycle.
        if (forcedEnableState)
        {
            _damageArea.enabled = enabled;
        }
    }

    public override void TurnWeaponOff()
    {
        base.TurnWeaponOff();

        // Runs after the base turn-off so the hitbox is closed and _attackInProgress cleared,
        // subject to forcedEnableState.
        DisableDamageArea();

        _attackInProgress = false;
    }

    protected override void Update()
    {

    }
}
