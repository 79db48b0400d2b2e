// Stand-in for the platformer kit's DamageOnTouch: a trigger that damages the health it touches on its target layers, with
// knockback; the host sends the trigger messages.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class DamageOnTouch : MonoBehaviour
    {
        public enum KnockbackStyles
        {
            NoKnockback,
            SetForce,
            AddForce,
        }

        public LayerMask TargetLayerMask;
        public int DamageCaused = 10;
        public KnockbackStyles DamageCausedKnockbackType = KnockbackStyles.SetForce;
        public Vector2 DamageCausedKnockbackForce = new Vector2(10f, 2f);
        public float InvincibilityDuration = 0.5f;
        public int DamageTakenEveryTime;
        public int DamageTakenDamageable;

        protected Health _health;
        protected Health _colliderHealth;
        protected CorgiController _colliderCorgiController;
        protected Vector2 _velocity;
        protected Vector2 _lastPosition;
        protected Vector2 _knockbackForce;

        protected virtual void Awake()
        {
            _health = GetComponent<Health>();
            _lastPosition = transform.position;
        }

        protected virtual void Update()
        {
            ComputeVelocity();
        }

        /// <summary>
        /// Empty here, so _velocity stays zero; the Corgi Engine works it out from the change in
        /// position.
        /// </summary>
        protected virtual void ComputeVelocity()
        {
        }

        protected virtual void OnTriggerEnter2D(Collider2D collider)
        {
            Colliding(collider);
        }

        /// <summary>A live health on one of the target layers is damaged.</summary>
        protected virtual void Colliding(Collider2D collider)
        {
            if (!enabled || !gameObject.activeInHierarchy || (TargetLayerMask & (1 << collider.gameObject.layer)) == 0)
            {
                return;
            }
            _colliderHealth = collider.gameObject.GetComponent<Health>();
            if (_colliderHealth != null && _colliderHealth.CurrentHealth > 0)
            {
                OnCollideWithDamageable(_colliderHealth);
            }
        }

        /// <summary>
        /// Empty in this stub, so a touched target takes no damage; the Corgi Engine's version
        /// damages it and applies the knockback.
        /// </summary>
        protected virtual void OnCollideWithDamageable(Health health)
        {
        }

        protected virtual void SelfDamage(int damage)
        {
            if (_health != null)
            {
                _health.Damage(damage, gameObject, 0f, 0f);
            }
        }
    }
}
