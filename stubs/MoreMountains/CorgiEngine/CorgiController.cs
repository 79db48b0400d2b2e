// Stand-in for the platformer kit's CorgiController: forces move the character's transform each frame; with no level geometry,
// the ground is the height the character started at, and gravity brings it back there. A physics volume is only an object that
// the scene switches on and off.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CorgiControllerState
    {
        public bool IsGrounded { get; set; } = true;
    }

    public class CorgiController : MonoBehaviour
    {
        public float Gravity = 30f;
        public Vector2 Speed { get; protected set; }
        public CorgiControllerState State { get; protected set; } = new CorgiControllerState();
        protected float _groundY;

        protected virtual void Awake()
        {
            _groundY = transform.position.y;
        }

        public virtual void SetForce(Vector2 force)
        {
            Speed = force;
        }

        public virtual void AddForce(Vector2 force)
        {
            Speed += force;
        }

        public virtual void SetHorizontalForce(float x)
        {
            Speed = new Vector2(x, Speed.y);
        }

        public virtual void SetVerticalForce(float y)
        {
            Speed = new Vector2(Speed.x, y);
        }

        public virtual void SetColliderAttributes(Vector2 size, Vector2 offset)
        {
            BoxCollider2D box = GetComponent<BoxCollider2D>();
            box.size = size;
            box.offset = offset;
        }

        protected virtual void LateUpdate()
        {
            Vector2 speed = Speed;
            if (!State.IsGrounded || speed.y > 0f)
            {
                speed.y -= Gravity * Time.deltaTime;
            }
            Vector3 position = transform.position + (Vector3)(speed * Time.deltaTime);
            State.IsGrounded = position.y <= _groundY;
            if (State.IsGrounded)
            {
                position.y = _groundY;
                speed.y = Mathf.Max(speed.y, 0f);
            }
            transform.position = position;
            Speed = speed;
        }
    }

    public class CorgiControllerPhysicsVolume2D : MonoBehaviour
    {
    }
}
