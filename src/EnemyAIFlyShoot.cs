using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// A flying enemy that patrols between its two positions and, with the player within attackRange, stops and runs its
/// attack routine each frame until the routine ends; then it patrols on for attackInterval before it may attack again.
/// </summary>
public class EnemyAIFlyShoot : MonoBehaviour
{
    public Vector3 offsetPos1;
    public Vector3 offsetPos2;
    public float patrolSpeed = 2f;
    public float attackRange = 6f;
    public float attackInterval = 2f;
    public SpineMonsterAnimHandler flySpineAnimHandler;

    protected CorgiController controller;
    protected AttackRoutine attackRoutine;
    protected Vector3 patrolPos1;
    protected Vector3 patrolPos2;
    protected Vector3 targetPos;
    protected bool attacking;
    protected float attackCooldown;

    protected void Awake()
    {
        controller = GetComponent<CorgiController>();
        attackRoutine = GetComponent<AttackRoutine>();
        attackRoutine.OnEnd.AddListener(delegate
        {
            attacking = false;
            attackCooldown = attackInterval;
        });
        InitPatrolPositions();
    }

    /// <summary>
    /// The patrol positions are the offsets from where the enemy is now; it heads for the first.
    /// </summary>
    public void InitPatrolPositions()
    {
        patrolPos1 = transform.position + offsetPos1;
        patrolPos2 = transform.position + offsetPos2;
        targetPos = patrolPos1;
    }

    protected void Update()
    {
        if (attacking)
        {
            attackRoutine.PerformRoutine();
            return;
        }

        attackCooldown -= Time.deltaTime;
        Player player = CGSingleton<EvoManager>.Instance.player;
        if (attackCooldown <= 0 && player != null && player.gameObject.activeInHierarchy
            && Vector2.Distance(player.transform.position, transform.position) <= attackRange)
        {
            attacking = true;
            controller.SetForce(Vector2.zero);
            attackRoutine.PerformRoutine();
            return;
        }

        Vector2 toTarget = targetPos - transform.position;
        if (toTarget.magnitude <= patrolSpeed * Time.deltaTime)
        {
            targetPos = targetPos == patrolPos1 ? patrolPos2 : patrolPos1;
            toTarget = targetPos - transform.position;
        }
        controller.SetForce(toTarget.magnitude > 0 ? toTarget * (patrolSpeed / toTarget.magnitude) : Vector2.zero);
    }
}
