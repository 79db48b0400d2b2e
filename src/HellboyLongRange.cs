/*
 * Runs a long-range volley of pooled projectiles fired in fan-shaped groups, then ends the attack
 * with a wind-down animation. Setup stores the phase, fires the first group at once through Shoot,
 * loops the attack animation and starts a countdown. Each later group is queued on the
 * TimedFunctionManager at its own delay. When Update sees the countdown elapse, it plays the
 * wind-down animation, and EndAction runs postRoutine once that animation completes. Interrupt
 * cancels the queued groups and the countdown and unsubscribes without running the follow-up.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;

public class HellboyLongRange : MonoBehaviour
{
    /// <summary>
    /// Indexed by phase, so each list needs an entry for every phase passed to Setup.
    /// </summary>
    public List<int> bulletCounts;
    public List<int> groupNums;
    public List<float> groupSpawnDelays;
    public Transform spawnPoint;
    public EvoObjectPooler projectilePooler;
    public float startingRotation = 45;
    public float angleOffset = 22.5f;
    public float groupAngleOffset = 35f;
    public float attackTime = 5;
    public string attackAnimName = "attack_mist";
    public string endAnimName = "attack_winddown";
    public VoidDelegate postRoutine;

    protected Boss boss;
    protected HellboyBehavior behavior;
    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected CountdownTimer timer;
    /// <summary>
    /// Kept so Interrupt can remove queued group spawns from the manager.
    /// </summary>
    protected List<TimedFunction> spawns = new List<TimedFunction>();
    protected int phase;

    protected void Start()
    {
        boss = GetComponent<Boss>();
        behavior = GetComponent<HellboyBehavior>();
        spineAnim = boss.Monster.torso.spineAnim;
    }

    protected void Update()
    {
        if (timer != null)
        {
            timer.Update();
            if (timer.HasElapsed())
            {
                timer = null;
                // Subscribing only now keeps the looping attack animation's per-loop Complete
                // events from ending the attack early.
                spineAnim.state.Complete += EndAction;
                spineAnim.state.SetAnimation(0, endAnimName, false);
            }
        }   
    }

    public void Setup(int phase)
    {
        this.phase = phase;
        Shoot();
        spineAnim.state.SetAnimation(0, attackAnimName, true);
        // Half the attack time plus the time until the last group is queued to fire. Example:
        // attackTime 5, 3 groups, delay 0.4 gives 2.5 + 2 * 0.4 = 3.3 seconds.
        timer = new CountdownTimer((attackTime * 0.5f) + (groupNums[this.phase] - 1) * groupSpawnDelays[this.phase]);
    }

    public void Shoot()
    {
        spawns.Clear();
        for (int i = 0; i < groupNums[phase]; i++)
        {
            // Each group gets a new empty object at the spawn point, which is handed to its
            // projectiles; ResetParent destroys such an object once its last child is taken back.
            GameObject tempParent = new GameObject();
            tempParent.transform.position = spawnPoint.transform.position;
            // Odd-numbered groups start groupAngleOffset further on, so alternating groups
            // interleave. With the defaults, group 0 starts at 45 and group 1 starts at 80.
            float groupOffset = i % 2 == 0 ? 0 : groupAngleOffset;
            float networkRotation = startingRotation + groupOffset;
            for (int j = 0; j < bulletCounts[phase]; j++)
            {
                // A fresh local per bullet, so each delayed lambda captures this bullet's angle
                // rather than the later value of networkRotation.
                float bulletRotation = networkRotation;
                if (i > 0)
                {
                    // Group i fires groupSpawnDelays[phase] * i seconds later; group 0 takes the
                    // else branch and fires immediately.
                    TimedFunction spawn = new TimedFunction(() => SpawnBullet(bulletRotation, tempParent.transform), groupSpawnDelays[phase] * i);
                    spawns.Add(spawn);
                    CGSingleton<TimedFunctionManager>.Instance.AddFunction(spawn);
                }
                else
                {
                    SpawnBullet(bulletRotation, tempParent.transform);
                }
                // Fans the group out. With the defaults, 3 bullets in group 0 get 45, 67.5 and 90.
                networkRotation += angleOffset;
            }
        }
    }

    public void SpawnBullet(float rotation, Transform tempParent)
    {
        behavior.PlayLongRangeSfx();
        GameObject projectileObj = projectilePooler.GetPooledGameObject();
        // A reused projectile may still hang under an earlier group's parent object, so it is
        // moved back to the pool first.
        ResetParent(projectileObj);
        projectileObj.transform.position = spawnPoint.position;
        // The z angle is twice the computed rotation, so 45 becomes 90 degrees.
        projectileObj.transform.localEulerAngles = new Vector3(0f, 0f, rotation * 2);
        projectileObj.GetComponent<SahaginProjectile>().Setup(boss.Monster.attack, tempParent.transform);
        projectileObj.SetActive(true);
    }

    public void ResetParent(GameObject projectileObj)
    {
        Transform tempParent = projectileObj.transform.parent;
        if (tempParent.gameObject != projectilePooler.WaitingPool)
        {
            projectileObj.transform.SetParent(projectilePooler.WaitingPool.transform);
            // The old group parent is destroyed only after its last projectile has left it.
            if (tempParent.childCount == 0)
            {
                Destroy(tempParent.gameObject);
            }
        }
    }

    public void EndAction(Spine.TrackEntry trackEntry)
    {
        // Unsubscribing first makes this run once per wind-down. It also lets Interrupt call it
        // when no handler is attached, because removing an absent delegate does nothing.
        spineAnim.state.Complete -= EndAction;
        if (postRoutine != null)
        {
            postRoutine.Invoke();
        }
    }

    /// <summary>
    /// postRoutine is cleared first so that EndAction only unsubscribes and does not run the
    /// follow-up. The groups still waiting to spawn are cancelled.
    /// </summary>
    public void Interrupt()
    {
        postRoutine = null;
        // Clearing the timer stops Update from starting a wind-down later.
        timer = null;
        spawns.ForEach(CGSingleton<TimedFunctionManager>.Instance.RemoveFunction);
        EndAction(null);
    }
}
