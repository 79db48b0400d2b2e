// Stand-in for the platformer kit's weapons: a use runs the weapon's cycle (start, use, delay between uses, stop, idle) through
// the frame loop, in LateUpdate; a melee weapon turns its damage area on for its active time, a projectile weapon spawns a
// projectile from its pooler.
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class Weapon : MonoBehaviour
    {
        public enum WeaponStates
        {
            WeaponIdle,
            WeaponStart,
            WeaponUse,
            WeaponDelayBetweenUses,
            WeaponStop,
        }

        public float TimeBetweenUses = 0.5f;
        public List<ParticleSystem> ParticleEffects = new List<ParticleSystem>();
        public bool Flipped;

        public MMStateMachine<WeaponStates> WeaponState;
        public CharacterHandleWeapon CharacterHandleWeapon { get; set; }
        public Character Owner { get; protected set; }

        protected SpriteRenderer _spriteRenderer;
        protected bool _reloading;
        protected bool _triggerReleased;
        protected float _delayBetweenUsesCounter;

        public virtual void SetOwner(Character newOwner, CharacterHandleWeapon handleWeapon)
        {
            Owner = newOwner;
            CharacterHandleWeapon = handleWeapon;
        }

        public virtual void Initialize()
        {
            WeaponState = new MMStateMachine<WeaponStates>(gameObject, true);
            WeaponState.ChangeState(WeaponStates.WeaponIdle);
        }

        public virtual void WeaponInputStart()
        {
            if (!_reloading && WeaponState.CurrentState == WeaponStates.WeaponIdle)
            {
                _triggerReleased = false;
                TurnWeaponOn();
            }
        }

        public virtual void TurnWeaponOn()
        {
            SetParticleEffects(true);
            WeaponState.ChangeState(WeaponStates.WeaponStart);
        }

        public virtual void TurnWeaponOff()
        {
            SetParticleEffects(false);
            WeaponState.ChangeState(WeaponStates.WeaponStop);
        }

        protected virtual void Update()
        {
        }

        protected virtual void LateUpdate()
        {
            ProcessWeaponState();
        }

        protected virtual void ProcessWeaponState()
        {
            if (WeaponState == null)
            {
                return;
            }
            switch (WeaponState.CurrentState)
            {
                case WeaponStates.WeaponStart:
                    WeaponState.ChangeState(WeaponStates.WeaponUse);
                    WeaponUse();
                    _delayBetweenUsesCounter = TimeBetweenUses;
                    WeaponState.ChangeState(WeaponStates.WeaponDelayBetweenUses);
                    break;
                case WeaponStates.WeaponDelayBetweenUses:
                    _delayBetweenUsesCounter -= Time.deltaTime;
                    if (_delayBetweenUsesCounter <= 0f)
                    {
                        TurnWeaponOff();
                    }
                    break;
                case WeaponStates.WeaponStop:
                    WeaponState.ChangeState(WeaponStates.WeaponIdle);
                    break;
            }
        }

        protected virtual void WeaponUse()
        {
        }

        /// <summary>
        /// Plays and stops nothing in this stub, whatever status is. The kit plays each system in
        /// ParticleEffects when status is true and stops them when it is false.
        /// </summary>
        protected virtual void SetParticleEffects(bool status)
        {
        }
    }

    public class MeleeWeapon : Weapon
    {
        public enum MeleeDamageAreaShapes
        {
            Rectangle,
            Circle,
        }

        public MeleeDamageAreaShapes DamageAreaShape = MeleeDamageAreaShapes.Rectangle;
        public Vector3 AreaSize = new Vector3(1f, 1f, 0f);
        public Vector3 AreaOffset = new Vector3(1f, 0f, 0f);
        public float InitialDelay;
        public float ActiveDuration = 0.3f;
        public LayerMask TargetLayerMask;
        public int DamageCaused = 10;
        public DamageOnTouch.KnockbackStyles Knockback = DamageOnTouch.KnockbackStyles.SetForce;
        public Vector2 KnockbackForce = new Vector2(10f, 2f);
        public float InvincibilityDuration = 0.5f;

        protected Collider2D _damageArea;
        protected bool _attackInProgress;

        /// <summary>
        /// Builds nothing in this stub, so _damageArea stays null. The kit creates a child object
        /// here with a 2D box or circle collider, placed and sized by AreaOffset and AreaSize, and
        /// a DamageOnTouch that carries the damage and knockback settings.
        /// </summary>
        protected virtual void CreateDamageArea()
        {
        }

        protected override void WeaponUse()
        {
            StartCoroutine(MeleeWeaponAttack());
        }

        /// <summary>After the initial delay the damage area is on for the active duration.</summary>
        protected virtual IEnumerator MeleeWeaponAttack()
        {
            if (_attackInProgress)
            {
                yield break;
            }
            _attackInProgress = true;
            yield return new WaitForSeconds(InitialDelay);
            EnableDamageArea();
            yield return new WaitForSeconds(ActiveDuration);
            DisableDamageArea();
            _attackInProgress = false;
        }

        /// <summary>
        /// Turns nothing on in this stub. The kit enables the damage area's collider here, and
        /// DisableDamageArea turns it off again.
        /// </summary>
        protected virtual void EnableDamageArea()
        {
        }

        protected virtual void DisableDamageArea()
        {
        }
    }

    public class ProjectileWeapon : Weapon
    {
        public ObjectPooler ObjectPooler;

        public override void Initialize()
        {
            base.Initialize();
            if (ObjectPooler == null)
            {
                ObjectPooler = GetComponent<ObjectPooler>();
            }
        }

        protected override void WeaponUse()
        {
            SpawnProjectile(transform.position);
        }

        /// <summary>Spawns nothing here: the game's projectile weapon overrides it to place a pooled projectile at the spawn position,
        /// aimed the way the weapon faces, and turn it on.</summary>
        public virtual GameObject SpawnProjectile(Vector3 spawnPosition, bool triggerObjectActivation = true)
        {
            return null;
        }
    }
}
