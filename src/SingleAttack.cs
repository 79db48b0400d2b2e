/*
 * Attack routine that fires an enemy's first active part weapon a set number of times and then
 * ends. PerformRoutine is called repeatedly and reads the weapon state each time. The first call
 * faces the player and shoots, an idle weapon shoots again while attacks remain, and a stopped
 * weapon consumes one attack. End clears the weapon so the next call starts over.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class SingleAttack : AttackRoutine
{
    public int initialAttackCount = 1;

    private CharacterHandlePartWeapon weaponHandle;
    private Weapon weapon = null;
    private Enemy enemy;

    private int attackCount;
    private bool attackDone = false;

    /// <summary>
    /// The object must also carry CharacterHandlePartWeapon and Enemy.
    /// </summary>
    protected virtual void Awake()
    {
        weaponHandle = GetComponent<CharacterHandlePartWeapon>();
        enemy = GetComponent<Enemy>();
    }

    public override void PerformRoutine()
    {
        // 무기가 없으면 첫 동작 수행
        if (weapon == null)
        {
            attackCount = initialAttackCount;
            // First() throws InvalidOperationException if there is no active weapon.
            weapon = weaponHandle.GetActiveWeapons().First();
            enemy.FacePlayer();

            weaponHandle.ShootStart();
        }
        // 대기 상태면 다시 공격
        else if (weapon.WeaponState.CurrentState == Weapon.WeaponStates.WeaponIdle)
        {
            // Example with initialAttackCount 2: shoot, stop (1 left), idle then shoot, stop (0
            // left), idle then End.
            if (attackCount > 0)
            {
                enemy.FacePlayer();

                weaponHandle.ShootStart();
            }
            else
            {
                End();
            }
        }
        // 사용 후 정지 상태면 남은 공격 횟수 감소
        else if (weapon.WeaponState.CurrentState == Weapon.WeaponStates.WeaponStop)
        {
            // Each call that sees WeaponStop takes one attack off the count, and reaching zero
            // marks the routine done.
            attackCount--;
            if (attackCount == 0)
            {
                attackDone = true;
            }
        }
        else if (attackDone == true && weapon.WeaponState.CurrentState != Weapon.WeaponStates.WeaponUse && attackCount == 0)
        {
            // Ends a finished routine whose weapon is in neither WeaponUse nor WeaponStop nor
            // WeaponIdle.
            End();
        }
    }

    /// <summary>
    /// Clearing weapon makes the next PerformRoutine restart with the full count.
    /// </summary>
    public override void End()
    {
        attackDone = false;
        weapon = null;

        OnEnd.Invoke();
    }

    public override void Reset()
    {
        // Clears the same state as End but does not raise OnEnd.
        weapon = null;
        attackDone = false;

        base.Reset();
    }
}
