/*
 * Part template that gives each instance an empty, string-keyed weapon map before running the base
 * Awake setup.
 */
using MoreMountains.CorgiEngine;
using System.Collections.Generic;
using UnityEngine;

public class BodyPart : PartTemplate
{
    public BodyPartType type;

    [MoreMountains.Tools.ReadOnly]
    public Dictionary<string, Weapon> weapons;

    public override void Awake()
    {
        weapons = new Dictionary<string, Weapon>();
        base.Awake();
    }
}
