using UnityEngine;

/// <summary>
/// Marks a monster as an enemy and makes it react to hits.
/// </summary>
public class Enemy : MonoBehaviour
{
    protected Monster monster;

    protected void Awake()
    {
        monster = GetComponent<Monster>();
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
}
