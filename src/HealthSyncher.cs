/*
 * Forwards each hit an EvoHealth reports to a Corgi Health. Init must run once before any damage:
 * it records the starting health and subscribes to onDamage, which applies the hit or calls
 * damageOverride, then rebases.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class HealthSyncher : MonoBehaviour 
{
    public EvoHealth evoHealth;
    public Health synchedHealth;
	[ReadOnly] public int damageReceived;
    public int prevHealth;
    public bool clampDamage = true;

    public VoidDelegate damageOverride;

    public void Init()
    {
        prevHealth = evoHealth.CurrentHealth;

        evoHealth.onDamage += delegate()
        {
            // With clampDamage, a hit never exceeds the health left before it: prevHealth 3 and
            // damage 10 pass on 3.
            damageReceived = clampDamage ? 
			Mathf.Min(evoHealth.damageReceived, prevHealth) : 
			evoHealth.damageReceived;
            
            if(damageOverride == null)
            {
                synchedHealth.Damage(damageReceived, evoHealth.instigator, 
				evoHealth.flickerDuration, evoHealth.invincibilityDuration);
            }else{
                damageOverride();
            }
            
            evoHealth.InitialHealth = evoHealth.CurrentHealth;
            prevHealth = evoHealth.CurrentHealth;
        };
    }
}
