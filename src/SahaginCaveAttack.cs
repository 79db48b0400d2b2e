/*
 * Performs a hide-and-shoot attack: Setup turns off normal control and the collider, jumps to the
 * nearest cave while fading the skeleton almost transparent, then places the boss at a random
 * other cave. The calls chain through Spine Complete events and tween callbacks. The attack
 * animation finishing triggers Reveal, which fades back in and starts Shoot, and each Shoot fires
 * one ring of pooled projectiles and re-queues itself until groupNum rings are fired.
 * PopOutFromCave then jumps back down to the height saved before the first jump. EndAction kills
 * every tween sharing tweenId, restores color, collider and control, and calls postRoutine.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DG.Tweening;
using Spine;

/// <summary>
/// Facilitate Sahagin enemy attack: Cave hide and mist projectile.
/// </summary>
public class SahaginCaveAttack : MonoBehaviour
{
    [Header("Jump")]
    public Ease jumpEase = Ease.Linear;
    public float jumpDuration;
    public float jumpPower;

    [Header("Invisibility")]
    public bool invisible;
    public float fadeInDuration = 0.4f;
    public float fadeOutDuration = 0.7f;
    public float fadeOutDelay = 1.2f;
    public float fadeInDelay;
    public Ease fadeEase = Ease.Linear;
    /// <summary>
    /// Skeleton alpha while hidden in a cave; the fade back restores the color captured in Start.
    /// </summary>
    public float fadeAlpha = 0.05f;

    [Header("Attack")]
    public List<Transform> caves;
    public float popOutDelay = 1f;
    public int projectileCount = 8;
    public string attackAnimName = "attack_mist";
    public float projectileRotateDuration = 5f;
    public Ease projectileRotateEase = Ease.Linear;

    /// <summary>
    /// Indexed by phase to give the number of projectile rings fired per attack.
    /// </summary>
    public List<int> groupNums;
    public EvoObjectPooler projectilePooler;
    public Transform spawnPoint;

    public VoidDelegate postRoutine;

    /// <summary>
    /// Counts down once per ring in Shoot; reaching zero ends the shooting.
    /// </summary>
    protected int groupNum = 1;
    protected int caveIndex = -1;
    protected bool rotateProjectile;
    /// <summary>
    /// Unique per instance, so killing by this id stops only this attack's tweens.
    /// </summary>
    protected string tweenId;
    /// <summary>
    /// Floor height saved before jumping into a cave, used as the landing height when popping out.
    /// </summary>
    protected float floorYPos;
    protected Boss boss;
    protected SahaginBehavior behavior;
    protected Character character;
    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected Color prevColor;
    protected BoxCollider2D boxCollider;
    protected List<GameObject> projectileInstances;

    protected void Start()
    {
        tweenId = "SahaginJumpHide" + gameObject.GetInstanceID().ToString();
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
        boss = GetComponent<Boss>();
        behavior = GetComponent<SahaginBehavior>();
        spineAnim = boss.Monster.torso.spineAnim;
        character = boss.Monster.CharacterRef;
        prevColor = spineAnim.Skeleton.GetColor();
        boxCollider = GetComponent<BoxCollider2D>();
        projectileInstances = new List<GameObject>();
    }

    public void Setup(int phase, bool rotateProjectile)
    {
        groupNum = groupNums[phase];
        this.rotateProjectile = rotateProjectile;
        // Keyed by this component's instance ID; EndAction re-enables with the same key.
        boss.Monster.DisableCorgi(GetInstanceID());
        boxCollider.enabled = false;
        // Finds the cave closest in 2D distance; caves must hold at least one entry, and ties keep
        // the lower index.
        float nearestDist = Vector2.Distance(transform.position, caves[0].position);
        int nearestIndex = 0;
        for (int i = 1; i < caves.Count; i++)
        {
            float dist = Vector2.Distance(transform.position, caves[i].position);
            if (dist < nearestDist)
            {
                nearestDist = dist;
                nearestIndex = i;
            }
        }
        caveIndex = nearestIndex;
        JumpToCave();
    }

    public void JumpToCave()
    {
        floorYPos = transform.position.y;
        transform.DOJump(caves[caveIndex].position, jumpPower, 1, jumpDuration).SetId(tweenId).SetEase(jumpEase)
            .OnComplete(() => { MoveToNextCave(); });
        // The color is tweened on a local copy and pushed to the skeleton on every update,
        // starting after fadeOutDelay.
        Color skinColor = prevColor;
        DOTween.To(() => skinColor, c => skinColor = c, new Color(prevColor.r, prevColor.g, prevColor.b, fadeAlpha),
            fadeOutDuration).SetId(tweenId).SetDelay(fadeOutDelay)
            .SetEase(fadeEase).OnUpdate(() => spineAnim.Skeleton.SetColor(skinColor));
        spineAnim.state.SetAnimation(0, "jump", false);
    }

    public void MoveToNextCave()
    {
        // Every cave except the one jumped into is a candidate, chosen with equal chance.
        List<Transform> nextCaves = new List<Transform>();
        for (int i = 0; i < caves.Count; i++)
        {
            if (i != caveIndex)
            {
                nextCaves.Add(caves[i]);
            }
        }
        int nextIndex = Random.Range(0, nextCaves.Count);
        transform.position = nextCaves[nextIndex].position;
        // Reveal runs once the attack animation started here completes.
        spineAnim.state.Complete += Reveal;
        spineAnim.state.SetAnimation(0, attackAnimName, false);
    }
    
    public void Shoot(TrackEntry trackEntry)
    {
        behavior.PlaySpitSfx();
        // Unsubscribing first means one ring per animation completion; a further ring
        // re-subscribes below.
        spineAnim.state.Complete -= Shoot;
        // A new empty object is the shared parent for this ring, so rotating it turns the whole
        // ring.
        GameObject parentObj = new GameObject();
        parentObj.transform.position = spawnPoint.transform.position;
        float angle = 0;
        for (int i = 0; i < projectileCount; i++)
        {
            GameObject obj = projectilePooler.GetPooledGameObject();
            // Pooled objects may still be under an earlier ring's parent, so they are moved back
            // first.
            ResetParent(obj);
            projectileInstances.Add(obj);
            obj.transform.position = spawnPoint.position;
            obj.transform.localEulerAngles = new Vector3(0, 0, angle);
            obj.GetComponent<SahaginProjectile>().Setup(boss.Monster.attack, parentObj.transform);
            obj.SetActive(true);
            // The projectiles are spaced evenly around the full circle, 45° apart for the default 8.
            angle += 360f / projectileCount;
        }

        // A random offset so consecutive rings are not aligned the same way.
        float parentObjAngle = Random.Range(0f, 359f);
        parentObj.transform.localEulerAngles = new Vector3(0, 0, parentObjAngle);

        if (rotateProjectile)
        {
            // The ring turns a further 90 degrees over projectileRotateDuration.
            parentObj.transform.DORotate(parentObj.transform.localEulerAngles + new Vector3(0, 0, 90),
                projectileRotateDuration).SetEase(projectileRotateEase);
        }
        // With groupNums[phase] of 3, Shoot runs three times, then the boss pops out.
        groupNum--;
        if (groupNum > 0)
        { 
            spineAnim.state.Complete += Shoot;
            spineAnim.state.SetAnimation(0, attackAnimName, false);
        }
        else
        {
            PopOutFromCave();
        }
    }

    /// <summary>
    /// Moves a pooled projectile under the pool's waiting object and destroys its old ring parent
    /// once that parent has no children left.
    /// </summary>
    public void ResetParent(GameObject projectileObj)
    {
        Transform parent = projectileObj.transform.parent;
        if (parent.gameObject != projectilePooler.WaitingPool)
        {
            projectileObj.transform.SetParent(projectilePooler.WaitingPool.transform);
            if (parent.childCount == 0)
            { // destroy parent if no child
                Destroy(parent.gameObject);
            }
        }
    }

    public void PopOutFromCave()
    {
        // Lands at the current cave's x but at the floor height saved in JumpToCave.
        Vector3 floorPos = new Vector3(transform.position.x, floorYPos, transform.position.z);
        transform.DOJump(floorPos, jumpPower, 1, jumpDuration).SetId(tweenId).SetEase(jumpEase)
            .InsertCallback(0f, () =>
            {
                spineAnim.state.SetAnimation(0, "jump", false);
            }).SetDelay(popOutDelay).OnComplete(() => 
            { 
                EndAction(); 
            });
    }

    public void Reveal(TrackEntry trackEntry)
    {
        // Fades from the current hidden color back to prevColor, then starts the first Shoot.
        spineAnim.state.Complete -= Reveal;
        Color skinColor = spineAnim.Skeleton.GetColor();
        DOTween.To(() => skinColor, c => skinColor = c, prevColor, fadeInDuration).SetId(tweenId)
            .SetDelay(fadeInDelay).SetEase(fadeEase).OnUpdate(() => spineAnim.Skeleton.SetColor(skinColor))
            .OnComplete(() => 
            { 
                spineAnim.state.Complete += Shoot;
                spineAnim.state.SetAnimation(0, attackAnimName, false);
            });
    }

    public void EndAction()
    {
        // Stops the jump, fade and pop-out tweens started with this id.
        DOTween.Kill(tweenId);
        // The Reveal and Shoot handlers are removed here in case an interrupt lands before the reveal
        // or between rings.
        spineAnim.state.Complete -= Reveal;
        spineAnim.state.Complete -= Shoot;
        spineAnim.Skeleton.SetColor(prevColor);
        boxCollider.enabled = true;
        boss.Monster.EnableCorgi(GetInstanceID());
        // Hands control back to the behaviour, which wires this delegate to NextState.
        if (postRoutine != null)
        {
            postRoutine.Invoke();
        }
    }

    public void Interrupt()
    {
        // Cleared first so ending an interrupted attack does not advance the behaviour's state
        // machine.
        postRoutine = null;
        EndAction();
    }
}
