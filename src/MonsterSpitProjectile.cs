/*
 * Moves a projectile forward along its own right axis while turning it downward over time at
 * rotationSpeed degrees per second. SetDirection records the launch angle and facing, and Movement
 * clamps the turn so it never goes back past the launch angle or beyond straight down.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class MonsterSpitProjectile : Projectile
{
    public float rotationSpeed;

    protected float startingRotation;
    protected float movementMultiplier = 1f;

    public override void Movement()
    {
        Vector3 currentRotation = transform.localEulerAngles;
        float currentAngle = currentRotation.z;

        // localEulerAngles.z lies in 0..360, so angles above 90 are shifted to negatives: 315
        // becomes -45, which keeps the clamps continuous.
        if (currentAngle > 90)
        {
            currentAngle = currentRotation.z - 360;
        }

        if (Mathf.Approximately(movementMultiplier, 1))
        {
            // Facing right, the angle falls toward -90. With startingRotation 30, rotationSpeed 60
            // and deltaTime 0.5 it goes from 30 to 0.
            currentAngle = Mathf.Clamp(currentAngle - rotationSpeed * Time.deltaTime, -90, startingRotation);
        }
        else if (Mathf.Approximately(movementMultiplier, -1))
        {
            // Facing left, it rises toward 90, mirroring the right-facing case.
            currentAngle = Mathf.Clamp(currentAngle + rotationSpeed * Time.deltaTime, startingRotation, 90);
        }

        currentRotation.z = currentAngle;

        transform.localEulerAngles = currentRotation;

        // Speed is divided by 10, and the multiplier reverses travel along the right axis when the
        // spawner faces left.
        _movement = transform.right * movementMultiplier * (Speed / 10) * Time.deltaTime;
        transform.Translate(_movement, Space.World);

        Speed += Acceleration * Time.deltaTime;
    }

    public override void SetDirection(Vector3 newDirection, Quaternion newRotation, bool spawnerIsFacingRight = true)
    {
        // Normalizes the launch angle in the same way as Movement: 315 is stored as -45, so it can
        // serve as a clamp bound.
        startingRotation = MathUtil.LessThanOrEqualTo(newRotation.eulerAngles.z, 90) ? newRotation.eulerAngles.z : newRotation.eulerAngles.z - 360;

        movementMultiplier = spawnerIsFacingRight ? 1 : -1;

        base.SetDirection(newDirection, newRotation, spawnerIsFacingRight);
    }
}
