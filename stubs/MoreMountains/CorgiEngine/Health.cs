// Stand-in for the platformer kit's Health: damage lowers it and raises the damage event, with a time of invulnerability; at zero
// the object dies (and is turned off, if so set).
using System.Collections;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class Health : MonoBehaviour
    {
        public int CurrentHealth;
        public int InitialHealth = 10;
        public int MaximumHealth = 10;
        public bool Invulnerable;
        /// <summary>Turns the object off when it dies.</summary>
        public bool DestroyOnDeath = true;

        protected Character _character;

        protected virtual void Awake()
        {
            _character = GetComponent<Character>();
            CurrentHealth = InitialHealth;
        }

        /// <summary>An object switched on is open to damage again; a dead one, such as one taken from a pool, comes back whole.</summary>
        protected virtual void OnEnable()
        {
            Invulnerable = false;
            if (CurrentHealth <= 0)
            {
                CurrentHealth = InitialHealth;
            }
        }

        public virtual void Damage(int damage, GameObject instigator, float flickerDuration, float invincibilityDuration)
        {
            if (Invulnerable || CurrentHealth <= 0)
            {
                return;
            }
            CurrentHealth = Mathf.Max(CurrentHealth - damage, 0);
            if (invincibilityDuration > 0f && gameObject.activeInHierarchy)
            {
                Invulnerable = true;
                StartCoroutine(DamageEnabled(invincibilityDuration));
            }
            MMEventManager.TriggerEvent(new MMDamageTakenEvent(_character, instigator, CurrentHealth, damage));
            if (CurrentHealth <= 0)
            {
                Kill();
            }
        }

        protected virtual IEnumerator DamageEnabled(float delay)
        {
            yield return new WaitForSeconds(delay);
            Invulnerable = false;
        }

        public virtual void DamageEnabled()
        {
            Invulnerable = false;
        }

        public virtual void Kill()
        {
            CurrentHealth = 0;
            if (_character != null)
            {
                _character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Dead);
            }
            if (OnDeath != null)
            {
                OnDeath();
            }
            if (DestroyOnDeath)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void GetHealth(int health, GameObject instigator)
        {
            CurrentHealth = Mathf.Min(CurrentHealth + health, MaximumHealth);
        }

        public virtual void ResetHealthToMaxHealth()
        {
            CurrentHealth = MaximumHealth;
        }

        /// <summary>Brings a dead object back: whole again, open to damage, its character no longer dead.</summary>
        public virtual void Revive()
        {
            CurrentHealth = InitialHealth;
            Invulnerable = false;
            if (_character != null)
            {
                _character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
            }
        }

        public delegate void OnDeathDelegate();
        /// <summary>Called when the object dies, before it is turned off.</summary>
        public OnDeathDelegate OnDeath;
    }
}
