/*
 * Thrown projectile driven by Rigidbody2D physics. Initialization restores the facing, flip and
 * scale and fetches the body. Movement then applies one force and one torque built from Direction
 * and the weapon-supplied forces and registers the body with EvoManager.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class MonsterThrowableProjectile : ThrownObject
{
    public float throwingTorque;
    public float horizontalForce;
    public float verticalForce;

    /// <summary>
    /// Replaces the base Initialization so the captured initial facing, flip and scale are restored
    /// on each reuse.
    /// </summary>
    protected override void Initialization()
    {
        ProjectileIsFacingRight = _facingRightInitially;

        if(_spriteRenderer != null)
        {
            _spriteRenderer.flipX = _initialFlipX;
        }

        transform.localScale = _initialLocalScale;

        _rigidBody2D = gameObject.GetComponent<Rigidbody2D>();
    }

    public override void Movement()
    {
        // 던진뒤 힘 적용
		if (!_forceApplied && (Direction != Vector3.zero))
		{
			// Applied once per throw: a Direction of (-1,1) with both forces at 170 gives
			// (-170,170), and the torque sign follows Direction.x.
			_throwingForce = new Vector2(Direction.x * horizontalForce, Direction.y * verticalForce);
			_rigidBody2D.AddForce(_throwingForce);
			_rigidBody2D.AddTorque(throwingTorque * Direction.x);
            _forceApplied = true;

            CGSingleton<EvoManager>.Instance.AddProjectile(_rigidBody2D);
        }
    }

    /// <summary>
    /// Exposes the scale that Initialization restores, so callers can change what a reused
    /// projectile returns to.
    /// </summary>
    public Vector3 InitialScale
    {
        get {
            return _initialLocalScale;
        }
        set {
            _initialLocalScale = value;
        }
    }
}
