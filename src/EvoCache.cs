/*
 * Runs a breakable cache that drops coins when hit or killed and keeps its health in the save.
 * Awake wires EvoHealth's damage and kill delegates to shaking, dropping and saving, and Start
 * loads the saved state. Each drop ends with UpdateDisplay, which shows crack children by health
 * and leaves only the nest once health reaches zero.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

[RequireComponent(typeof(EvoHealth))]
public class EvoCache : MonoBehaviour
{
    public string cacheID;
    public int dropValue;

    [Header("Cache Animation")]
    public float shakeDuration;
    public float shakePower;
    public int vibratto;

    public AudioClip hitClip;
    public AudioClip destroyClip;


    protected EvoHealth evoHealth;

    float dropDelay = .03f;
    protected bool firstHit = true;

    void Awake()
    {
        evoHealth = GetComponent<EvoHealth>();

        // With dropValue 2, each hit drops 2 coins and the kill drops 10; both save the cache
        // after dropping.
        evoHealth.onDamage = new VoidDelegate(() => {
            ShakeCache();
            DropCoin(dropValue);
            CGSingleton<SaveManager>.Instance.SaveCache(this);
        });

        evoHealth.onKill = new VoidDelegate(() => {
            DropCoin(dropValue * 5);
            CGSingleton<SaveManager>.Instance.SaveCache(this);
        });
    }

    void Start()
    {
        CGSingleton<SaveManager>.Instance.LoadCache(this);
    }

    protected virtual void DropCoin(int evoPoints)
    {
        for (int i = 0; i < evoPoints; i++)
        {
            // A zero delay spawns every coin at once. Otherwise coin i is scheduled at
            // dropDelay*i, so with 0.03 five coins spawn at 0, 0.03, 0.06, 0.09 and 0.12 seconds,
            // each at the cache's position when it fires.
            if (Mathf.Approximately(dropDelay, 0))
            {
                CGSingleton<EvoManager>.Instance.SpawnCoin(transform.position, 1, 1, 0, 0);
            }
            else
            {
                CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() =>
                {
                    CGSingleton<EvoManager>.Instance.SpawnCoin(transform.position, 1, 1, 0, 0);
                }, dropDelay*i));
            }
        }

        UpdateDisplay();
    }

    protected virtual void ShakeCache()
    {
        transform.DOShakePosition(shakeDuration, new Vector3(shakePower, 0, 0), vibratto, 90, false, true);
    }

    /// <summary>
    /// LoadCache restores health through CurrentHealth and calls this with playSound
    /// false to rebuild the cracks.
    /// </summary>
    public virtual void UpdateDisplay(bool playSound = true)
    {
        // firstHit makes the first display update show the second crack, whatever the health.
        if (firstHit)
        {
            transform.Find("evoegg_crack2").gameObject.SetActive(true);
            firstHit = false;
        }
        if (!transform.Find("evoegg_crack1").gameObject.activeInHierarchy && evoHealth.CurrentHealth <= 3)
        {
            transform.Find("evoegg_crack1").gameObject.SetActive(true);
        }

        if (evoHealth.CurrentHealth <= 0)
        {
            // Hide others
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(child.name == "evoegg_nest");
            }

            if (playSound)
            {
                PersistentSingleton<SoundManager>.Instance.PlaySound(destroyClip, transform, false, 1f, true);
            }
        }
        else
        {
            if (playSound)
            {
                PersistentSingleton<SoundManager>.Instance.PlaySound(hitClip, transform, false, 1f, true);
            }
        }
    }

    public int CurrentHealth
    {
        get => evoHealth.CurrentHealth;

        // Setting health to zero or below also calls DisableCollision on EvoHealth, so a cache
        // loaded as broken gets the same collision state as one broken in play.
        set
        {
            evoHealth.CurrentHealth = value;
            if (evoHealth.CurrentHealth <= 0)
            {
                evoHealth.DisableCollision();
            }
        }
    }
}
