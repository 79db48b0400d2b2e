/*
 * Makes a killable pickup heal whoever killed it. When its EvoHealth reports a kill, the food
 * looks for the Health on the instigator's root object. It heals that Health by healPoints, saves
 * the new health and plays the eat sound, then optionally spawns coins. Pop launches the food with
 * a random sideways impulse and keeps it uneatable until colliderEnableDelay has passed.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using DG.Tweening;

[RequireComponent(typeof(EvoHealth))]
public class EvoFood : MonoBehaviour
{
    public int healPoints;
    [Header("Spawn Coin")]
    public bool dropCoin;
    public int coinCount;

    public float colliderEnableDelay = 0.5f;
    [Header("Spawn Behavior")]
    public float minHorzForce;
    public float maxHorzForce;
    public float vertForce;

    [Header("Sounds")]
    public AudioClip eatSfx;

    private Collider2D collider2d;
    private Rigidbody2D rigidBody2d;

    void Awake()
    {
        collider2d = GetComponent<Collider2D>();
        rigidBody2d = GetComponent<Rigidbody2D>();

        // bind eating to EvoHealth.onKill delegate
        var healthRef = GetComponent<EvoHealth>();
        // Assigning rather than adding replaces any kill handler set earlier on this EvoHealth.
        healthRef.onKill = delegate 
        {
            // Climbs the instigator's parents to the scene root, where the Health lookup happens;
            // an instigator at the root is looked up itself.
            var parentTransform = healthRef.instigator.transform;
            Transform rootTransform = null;
            while (parentTransform.parent != null)
            {
                parentTransform = parentTransform.parent;
                rootTransform = parentTransform.parent;
                if (rootTransform == null)
                    break;
            }

            var health = parentTransform.GetComponent<Health>();
            // With no Health on the root nothing is healed or saved, but coins still drop below.
            if (health != null)
            {
                // add health
                health.GetHealth(healPoints, gameObject);

                // save player health
                CGSingleton<SaveManager>.Instance.SavePlayerHealth(health.CurrentHealth);

                // play sfx
                if (eatSfx != null)
                    PersistentSingleton<SoundManager>.Instance.PlaySound(eatSfx, health.transform, false );
            }

            // spawn coins
            if (dropCoin)
            {
                // Each pass spawns one coin at the food's position, so a coinCount of 3 gives
                // three separate coins, and zero or a negative count spawns none.
                for (int i = 0; i < coinCount; i++)
                {
                    CGSingleton<EvoManager>.Instance.SpawnCoin(transform.position, 1, 1, 0, 0);
                }
            }
        };
    }

    public virtual void Pop()
    {
        // disable collider b4 popping to prevent getting eaten
        collider2d.enabled = false;
        
        // Random.Range on floats can return either bound, so a min of -2 and a max of 2 give an
        // impulse of (x, vertForce) with x anywhere from -2 to 2.
        var horzForce = Random.Range(minHorzForce, maxHorzForce);
        var popForce = new Vector2(horzForce, vertForce);
        rigidBody2d.AddForce(popForce, ForceMode2D.Impulse);

        // enable collider after a while
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate
        {
            collider2d.enabled = true;
        }, colliderEnableDelay));
    }
}
