using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Handles the weapons that a monster's parts bring: one per skill, made from the prefab for its attack type and attached
/// where the part's skill strikes from. Firing uses the weapons made active by the character's skill.
/// </summary>
public class CharacterHandlePartWeapon : CharacterHandleWeapon
{
    [Header("Weapon Prefabs")]
    public MonsterMeleeWeapon biteWeapon;
    public MonsterMeleeWeapon strikeWeapon;
    public MonsterProjectileWeapon spitWeapon;

    protected Dictionary<BodyPartSlot, List<Weapon>> slotWeapons = new Dictionary<BodyPartSlot, List<Weapon>>();
    protected List<Weapon> activeWeapons = new List<Weapon>();

    /// <summary>
    /// Makes the skill's weapon on the attachment and keeps it in the part's weapons under the skill code.
    /// </summary>
    public void ChangeWeapon(string skill, BodyPartSlot slot, MonsterAttackType attackType, Transform attachment)
    {
        BodyPart part = GetComponent<Monster>().parts[slot];
        Weapon prefab = attackType == MonsterAttackType.SPIT ? spitWeapon : (attackType == MonsterAttackType.BITE ? (Weapon)biteWeapon : strikeWeapon);
        Weapon weapon = Instantiate(prefab, attachment);
        weapon.name = skill;
        weapon.SetOwner(GetComponent<Character>(), this);

        if (weapon is MonsterMeleeWeapon)
        {
            ((MonsterMeleeWeapon)weapon).attackType = attackType;
            ((MonsterMeleeWeapon)weapon).attackStatPoint = part.attackStatPoint;
        }
        else
        {
            ((MonsterProjectileWeapon)weapon).attackType = attackType;
            ((MonsterProjectileWeapon)weapon).attackStatPoint = part.attackStatPoint;
        }
        weapon.Initialize();

        part.weapons[skill] = weapon;
        if (!slotWeapons.ContainsKey(slot))
        {
            slotWeapons.Add(slot, new List<Weapon>());
        }
        slotWeapons[slot].Add(weapon);
    }

    public void UnequipWeapons(BodyPartSlot slot)
    {
        if (!slotWeapons.ContainsKey(slot))
        {
            return;
        }
        foreach (Weapon weapon in slotWeapons[slot])
        {
            activeWeapons.Remove(weapon);
            Destroy(weapon.gameObject);
        }
        slotWeapons[slot].Clear();
    }

    /// <summary>
    /// Puts each weapon's attachment back on its bone, found again in the part's current skeleton.
    /// </summary>
    public void RealignWeapons()
    {
        foreach (List<Weapon> weapons in slotWeapons.Values)
        {
            foreach (Weapon weapon in weapons)
            {
                BoneFollower follower = weapon.transform.parent.GetComponent<BoneFollower>();
                if (follower != null)
                {
                    follower.Initialize();
                }
            }
        }
    }

    public void SetActiveWeapons(List<Weapon> weapons)
    {
        activeWeapons = weapons;
    }

    /// <summary>
    /// Fires the active weapons, as the shoot input does.
    /// </summary>
    public void InterfacedHandleInput()
    {
        ShootStart();
    }

    public override void ShootStart()
    {
        foreach (Weapon weapon in activeWeapons)
        {
            weapon.WeaponInputStart();
        }
    }

    /// <summary>
    /// The weapons turn with the character.
    /// </summary>
    public override void Flip()
    {
        foreach (List<Weapon> weapons in slotWeapons.Values)
        {
            foreach (Weapon weapon in weapons)
            {
                weapon.Flipped = !_character.IsFacingRight;
            }
        }
    }

    public IEnumerable<Weapon> GetActiveWeapons()
    {
        return activeWeapons;
    }

    /// <summary>
    /// Sets the handle up at once, for a monster built before its first frame.
    /// </summary>
    public void ForceSetup()
    {
        Initialization();
    }
}
