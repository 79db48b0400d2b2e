using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// A flying enemy that patrols back and forth over patrolDistance around its start; a knockback stops it for
/// knockBackDuration so the push can carry it.
/// </summary>
public class EnemyAIFlyPatrol : MonoBehaviour
{
    public float patrolDistance = 3f;
    public float patrolSpeed = 2f;
    public float knockBackDuration = 0.3f;

    protected CorgiController controller;
    protected float startX;
    protected float direction = 1f;
    protected float knockBackTimeLeft;

    protected void Start()
    {
        controller = GetComponent<CorgiController>();
        startX = transform.position.x;
    }

    protected void Update()
    {
        if (knockBackTimeLeft > 0)
        {
            knockBackTimeLeft -= Time.deltaTime;
            return;
        }

        float offset = transform.position.x - startX;
        if (offset * direction >= patrolDistance)
        {
            direction = -direction;
        }
        controller.SetForce(new Vector2(direction * patrolSpeed, 0));
    }

    public void KnockBack()
    {
        knockBackTimeLeft = knockBackDuration;
    }
}
