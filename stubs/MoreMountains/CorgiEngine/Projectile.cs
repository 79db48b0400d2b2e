// Stand-in for the platformer kit's projectiles: a projectile moves along its direction each frame at its speed; a thrown object
// is pushed once by its rigidbody and then falls.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class Projectile : PoolableObject
    {
        public float Speed = 200f;
        public float Acceleration;
        public Vector3 Direction = Vector3.left;
        public bool ProjectileIsFacingRight = true;

        protected Vector3 _movement;
        protected SpriteRenderer _spriteRenderer;
        protected bool _facingRightInitially;
        protected bool _initialFlipX;
        protected Vector3 _initialLocalScale;

        protected virtual void Awake()
        {
            _facingRightInitially = ProjectileIsFacingRight;
            _initialLocalScale = transform.localScale;
            _spriteRenderer = GetComponent<SpriteRenderer>();
            if (_spriteRenderer != null)
            {
                _initialFlipX = _spriteRenderer.flipX;
            }
            Initialization();
        }

        protected virtual void Initialization()
        {
            ProjectileIsFacingRight = _facingRightInitially;
            transform.localScale = _initialLocalScale;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Initialization();
        }

        protected virtual void OnDisable()
        {
        }

        protected override void Update()
        {
            base.Update();
            Movement();
        }

        /// <summary>Moves Speed / 10 units a second along Direction, then speeds up by Acceleration.</summary>
        public virtual void Movement()
        {
            _movement = Direction * (Speed / 10f) * Time.deltaTime;
            transform.Translate(_movement, Space.World);
            Speed += Acceleration * Time.deltaTime;
        }

        public virtual void SetDirection(Vector3 newDirection, Quaternion newRotation, bool spawnerIsFacingRight = true)
        {
            Direction = newDirection;
            transform.rotation = newRotation;
            ProjectileIsFacingRight = spawnerIsFacingRight;
        }

        public virtual void SetWeapon(Weapon newWeapon)
        {
        }

        /// <summary>
        /// SetWeapon and SetOwner ignore their argument in this stub; the Corgi Engine's versions
        /// store it.
        /// </summary>
        public virtual void SetOwner(GameObject newOwner)
        {
        }
    }

    /// <summary>
    /// This stub has no Movement override, so it flies along Direction like a plain Projectile; the
    /// Corgi Engine's ThrownObject pushes its Rigidbody2D once and lets it fall.
    /// </summary>
    public class ThrownObject : Projectile
    {
        protected Rigidbody2D _rigidBody2D;
        protected bool _forceApplied;
        protected Vector2 _throwingForce;

        /// <summary>A reused object is thrown again.</summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            _forceApplied = false;
        }
    }
}
