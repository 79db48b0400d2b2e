using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Marks a monster as an enemy and makes it react to hits.
/// </summary>
public class Enemy : MonoBehaviour
{
    protected Monster monster;

    protected void Awake()
    {
        InitComponents();
    }

    /// <summary>
    /// A hit freezes the monster's animation for its damage pause and stops it until its invincibility ends.
    /// </summary>
    public void PerformAttackedRoutine(float invincibilityDuration)
    {
        monster.DamagePause();
        monster.StopMovement();
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate
        {
            monster.PauseRef.UnPauseCharacter();
        }, invincibilityDuration));
    }

    public bool initialized;
    protected string skill;

    /// <summary>
    /// An enemy that nothing has built yet builds itself with the randomizer on it.
    /// </summary>
    protected void Start()
    {
        BodyPartRandomizer randomizer = GetComponent<BodyPartRandomizer>();
        if (!initialized && randomizer != null)
        {
            randomizer.RandomizeParts();
        }
    }

    public void InitComponents()
    {
        monster = GetComponent<Monster>();
    }

    /// <summary>
    /// Gives the monster the creature's torso, parts, stats and skin colours (keyed by slot prefix), and keeps the skill it
    /// attacks with.
    /// </summary>
    public void LoadCreatureData(Hashtable data)
    {
        monster.forcedTorsoCode = (string)data["torso"];
        monster.LoadBodyParts((List<string>)data["partCodes"]);

        monster.health = (int)data["health"];
        monster.stamina = (int)data["stamina"];
        monster.speed = (float)data["speed"];
        monster.jump = (float)data["jump"];
        monster.attack = (int)data["attack"];
        monster.charge = (int)data["charge"];

        for (int i = 0; i < monster.slotPrefixes.Count; i++)
        {
            if (data.ContainsKey(monster.slotPrefixes[i]))
            {
                monster.skinColors[i] = (Color)data[monster.slotPrefixes[i]];
            }
        }

        skill = (string)data["skill"];
    }

    /// <summary>
    /// Full stats, and the skill's weapon made the one the enemy attacks with.
    /// </summary>
    public void PostCreation()
    {
        monster.ResetStats();

        foreach (BodyPart part in monster.parts.Values)
        {
            if (skill != null && part.weapons.ContainsKey(skill))
            {
                monster.weaponRef.SetActiveWeapons(new List<Weapon> { part.weapons[skill] });
                break;
            }
        }
    }

    /// <summary>
    /// Turns the monster to the side the player is on.
    /// </summary>
    public void FacePlayer()
    {
        Transform player = CGSingleton<EvoManager>.Instance.player.transform;
        if ((player.position.x > transform.position.x) != monster.CharacterRef.IsFacingRight)
        {
            monster.CharacterRef.Flip();
        }
    }

    public Monster Monster
    {
        get { return monster; }
    }
}
