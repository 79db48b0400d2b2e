using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// A health that records each hit and calls onDamage after every damage it takes (the killing one too) and onKill when it
/// reaches zero.
/// </summary>
public class EvoHealth : Health
{
    public VoidDelegate onDamage;
    public VoidDelegate onKill;

    [ReadOnly] public int damageReceived;
    [ReadOnly] public GameObject instigator;
    [ReadOnly] public float flickerDuration;
    [ReadOnly] public float invincibilityDuration;

    public override void Damage(int damage, GameObject instigator, float flickerDuration, float invincibilityDuration)
    {
        int prevHealth = CurrentHealth;
        damageReceived = damage;
        this.instigator = instigator;
        this.flickerDuration = flickerDuration;
        this.invincibilityDuration = invincibilityDuration;

        base.Damage(damage, instigator, flickerDuration, invincibilityDuration);

        if (CurrentHealth < prevHealth && onDamage != null)
        {
            onDamage();
        }
    }

    public override void Kill()
    {
        base.Kill();
        if (onKill != null)
        {
            onKill();
        }
    }

    /// <summary>
    /// Nothing touches it any more.
    /// </summary>
    public void DisableCollision()
    {
        foreach (Collider2D collider in GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
    }
}
