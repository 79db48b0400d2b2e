using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A slam effect whose damage colliders hurt with the slamming monster's attack.
/// </summary>
public class VFXSlam : MonoBehaviour
{
    public List<MonsterDamageOnTouch> damageColliders;
}
