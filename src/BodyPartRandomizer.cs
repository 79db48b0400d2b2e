/*
 * Builds a creature-data hashtable from inspector stats and picks one body part per part type. The
 * pick comes from the allow list when one exists for that type, otherwise from any part of the
 * type outside the ban list. The result goes to the target Enemy, which is then initialised,
 * colored and has its part animations unlocked. Awake builds the stats table and both lookups, so
 * RandomizeParts needs Awake to have run. When the enemy has EnemyAIFlyShoot, its patrol offsets
 * are then randomised within the distance to nearby walls.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;

public class BodyPartRandomizer : MonoBehaviour
{
    /// <summary>
    /// Paired by index with allowedPartCodes, so entry i gives the type of code i; this list must
    /// be at least as long as the code list. bannedTypes pairs with bannedPartCodes the same way.
    /// </summary>
    public List<BodyPartType> allowedPartTypes;
    public List<string> allowedPartCodes;
    public List<BodyPartType> bannedTypes;
    public List<string> bannedPartCodes;

    public Enemy targetEnemy;

    public BodyPartType weaponPartType;

    [Header("Stats")]
    public string creatureName;
    public int health;
    public int stamina;
    public float speed;
    public float jump;
    public int attack;
    public int charge;

    public string torso;
    public int dropValue;
    public float windUpDuration;
    public int healValue;

    /// <summary>
    /// Paired by index with colors, which must have at least as many entries. Each slot name
    /// becomes a creatureData key, so a duplicate name or one equal to a stat key throws in
    /// InitStats.
    /// </summary>
    public List<string> slots;
    public List<Color> colors;

    [Header("AI Fly Patrol")]
    public float viewDistance = 20f;
    public float minYOffset = 2f;
    public float maxYOffset = 5f;

    public LayerMask wallLayer;

    /// <summary>
    /// Per-type groupings of the paired inspector lists, built in Awake.
    /// </summary>
    protected Dictionary<BodyPartType, List<string>> bannedParts;
    protected Dictionary<BodyPartType, List<string>> allowedParts;

    /// <summary>
    /// Built by InitStats and passed to Enemy.LoadCreatureData. RandomizeParts removes and re-adds
    /// "partCodes" and "skill" on each call.
    /// </summary>
    protected Hashtable creatureData;

    protected BoxCollider2D wallDetector;
    /// <summary>
    /// Delay given to TimedFunction before the fly animation starts in InitAIFlyPatrol.
    /// </summary>
    protected const float TILT_TORSO_DELAY = 0.4f;

    public void Awake()
    {
        InitStats();

        InitBannedParts();

        InitAllowedParts();

        // Needs a BoxCollider2D on this GameObject; CalculateWallDistance reads its bounds.
        wallDetector = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Creates a fresh table each call, so rerunning it does not collide with earlier keys.
    /// </summary>
    public void InitStats()
    {
        creatureData = new Hashtable();
        creatureData.Add("creatureName", creatureName);
        creatureData.Add("health", health);
        creatureData.Add("stamina", stamina);
        creatureData.Add("speed", speed);
        creatureData.Add("jump", jump);
        creatureData.Add("attack", attack);
        creatureData.Add("charge", charge);
        creatureData.Add("torso", torso);
        creatureData.Add("dropValue", dropValue);
        creatureData.Add("windUpDuration", windUpDuration);
        creatureData.Add("healValue", healValue);

        for (var i = 0; i < slots.Count; i++)
        {
            creatureData.Add(slots[i], colors[i]);
        }
    }

    public void InitBannedParts()
    {
        bannedParts = new Dictionary<BodyPartType, List<string>>();
        // With no codes the dictionary stays empty, so every type falls back to
        // GetPartBannedApplied with no bans.
        if (bannedPartCodes.Count == 0) return;

        for (var i = 0; i < bannedPartCodes.Count; i++)
        {
            var type = bannedTypes[i];
            var code = bannedPartCodes[i];

            // For example, bannedTypes [ARM, ARM, TAIL] with codes [a1, a2, t1] gives ARM: [a1,
            // a2] and TAIL: [t1]; InitAllowedParts groups the same way.
            if (bannedParts.ContainsKey(type))
            {
                bannedParts[type].Add(code);
            }
            else
            {
                var codeList = new List<string>();
                codeList.Add(code);

                bannedParts.Add(type, codeList);
            }
        }
    }

    public void InitAllowedParts()
    {
        allowedParts = new Dictionary<BodyPartType, List<string>>();
        if (allowedPartCodes.Count == 0) return;

        for (var i = 0; i < allowedPartCodes.Count; i++)
        {
            var type = allowedPartTypes[i];
            var code = allowedPartCodes[i];

            if (allowedParts.ContainsKey(type))
            {
                allowedParts[type].Add(code);
            }
            else
            {
                var codeList = new List<string>();
                codeList.Add(code);

                allowedParts.Add(type, codeList);
            }
        }
    }

    /// <summary>
    /// Starts the ray on the collider edge facing rayDirection: center plus extents.x times
    /// direction.x, so extents 0.5 cast left start 0.5 left of center. The ray is limited to
    /// viewDistance on wallLayer and drawn in cyan by MMDebug.
    /// </summary>
    protected RaycastHit2D CalculateWallDistance(Vector2 rayDirection)
    {
        var bounds = wallDetector.bounds;
        var extentsX = bounds.extents.x;

        return MMDebug.RayCast(bounds.center + new Vector3(extentsX * rayDirection.x, 0), rayDirection, viewDistance, wallLayer, Color.cyan, true);
    }

    public void RandomizeParts()
    {
        // A mirrored scale is taken as facing the other way and flips the character.
        if (transform.localScale.x < 0)
        {
            targetEnemy.Monster.CharacterRef.Flip();
        }

        // Removing first lets repeated calls re-add these keys, since Hashtable.Add throws on an
        // existing key.
        if (creatureData.ContainsKey("partCodes"))
        {
            creatureData.Remove("partCodes");
        }

        if (creatureData.ContainsKey("skill"))
        {
            creatureData.Remove("skill");
        }

        var partCodes = new List<string>();

        // Every type except NONE must resolve to a part; a null partData throws when its item code
        // is read.
        foreach (BodyPartType partType in Enum.GetValues(typeof(BodyPartType)))
        {
            if (partType == BodyPartType.NONE) continue;

            Hashtable partData = null;

            // A non-empty allow list overrides the ban list for that type, and bans are ignored
            // there.
            if (allowedParts.ContainsKey(partType) && allowedParts[partType].Count > 0)
            {
                partData = GetPartAllowedApplied(partType);
            }
            else
            {
                partData = GetPartBannedApplied(partType);
            }

            partCodes.Add((string) partData["itemCode"]);

            // The skill comes from "skill1" of the part chosen for weaponPartType, and is null if
            // that part has none.
            if (partType == weaponPartType)
            {
                creatureData.Add("skill", (string) partData["skill1"]);
            }
        }

        creatureData.Add("partCodes", partCodes);
        
        targetEnemy.InitComponents();
        targetEnemy.Monster.weaponRef.ForceSetup();
        targetEnemy.LoadCreatureData(creatureData);
        targetEnemy.PostCreation();
        
        targetEnemy.Monster.RandomizeColor();
        targetEnemy.initialized = true;

        // Calls UnlockAnimation on every part, which clears any forced animation and replays the
        // one stored before it.
        foreach (var kvp in targetEnemy.Monster.parts)
        {
            kvp.Value.UnlockAnimation();
        }

        InitAIFlyPatrol();
    }

    /// <summary>
    /// Does nothing unless the enemy has EnemyAIFlyShoot. The left offset x is minus a random value
    /// up to the left wall distance (or viewDistance when no wall is hit); for example, a wall 6
    /// away gives x in [-6, 0]. The left y is random in [minYOffset, maxYOffset]. The right offset
    /// gets a positive x the same way but keeps its y.
    /// </summary>
    public void InitAIFlyPatrol()
    {
        var aiFlyShoot = targetEnemy.GetComponent<EnemyAIFlyShoot>();
        if (aiFlyShoot != null)
        {
            var raycastHit = CalculateWallDistance(Vector2.left);
            // With no wall within view on a side, the patrol may reach the view distance there.
            var offsetRand = UnityEngine.Random.Range(0f, raycastHit.collider != null ? raycastHit.distance : viewDistance);

            var offsetPos = aiFlyShoot.offsetPos1;
            offsetPos.x = -offsetRand;
            offsetPos.y = UnityEngine.Random.Range(minYOffset, maxYOffset);
            aiFlyShoot.offsetPos1 = offsetPos;

            raycastHit = CalculateWallDistance(Vector2.right);
            offsetRand = UnityEngine.Random.Range(0f, raycastHit.collider != null ? raycastHit.distance : viewDistance);

            offsetPos = aiFlyShoot.offsetPos2;
            offsetPos.x = offsetRand;
            aiFlyShoot.offsetPos2 = offsetPos;

            // Runs only after both offsets are written.
            aiFlyShoot.InitPatrolPositions();

            CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() =>
            {
                aiFlyShoot.flySpineAnimHandler.Play();
            }, TILT_TORSO_DELAY));
        }
    }

    /// <summary>
    /// Picks uniformly from the type's allowed codes; the result is null if the factory does not
    /// know the chosen code.
    /// </summary>
    public Hashtable GetPartAllowedApplied(BodyPartType type)
    {
        var partCodes = allowedParts[type];

        int idx = UnityEngine.Random.Range(0, partCodes.Count);
        return BodyPartFactory.Instance.GetBodyPartData(partCodes[idx]);
    }

    /// <summary>
    /// Applies no DNA filter, only the ban list when the type has one.
    /// </summary>
    public Hashtable GetPartBannedApplied(BodyPartType type)
    {
        if (bannedParts.ContainsKey(type))
        {
            return BodyPartFactory.Instance.GetCompatibleBodyPart(type, null, bannedParts[type]);
        }
        else
        {
            return BodyPartFactory.Instance.GetCompatibleBodyPart(type, null, null);
        }
    }

    /// <summary>
    /// Uses the indexer, so it adds or overwrites without throwing, unlike the Add calls in
    /// InitStats.
    /// </summary>
    public void SetCreatureStat(string key, object value)
    {
        creatureData[key] = value;
    }
}
