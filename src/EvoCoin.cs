/*
 * A pickable coin that adds its points to the picking Player, can be popped out with an impulse,
 * and staggers its pick sounds. The static coinSoundCount is shared by all coins. Each pick
 * scheduled while others are pending plays a little later, and the count drops back once that
 * pick's delay has passed.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class EvoCoin : PickableItem
{
    public int points;

    public float colliderEnableDelay = 0.5f;
    [Header("Spawn Behavior")]
    public float minHorzForce;
    public float maxHorzForce;
    public float vertForce;

    static protected int coinSoundCount;

    Collider2D collider2d;
    Rigidbody2D rigidBody2d;

    protected virtual void Awake()
    {
        collider2d = gameObject.GetComponent<Collider2D>();
        rigidBody2d = gameObject.GetComponent<Rigidbody2D>();
    }

    protected override void Pick()
    {
        _character.GetComponent<Player>().AddEvoPoint(points);
    }

    public virtual void Pop(float leftPercentage = 1f, float rightPercentage = 1f, float horzGap = 0, float vertGap = 0)
    {
        collider2d.enabled = false;

        float horzMult = 1;
        float vertMult = 1;
        float horz = UnityEngine.Random.Range(minHorzForce, maxHorzForce);
        float vert = vertForce;

        // Need to invert percentage
        if (horz < 0)
        {
            // Left throws scale by leftPercentage and right throws by rightPercentage. With horz
            // -1, leftPercentage 0.5 and horzGap 2, horzMult is 2 and horz becomes -2; zero gaps
            // leave the force unchanged.
            horzMult = 1 + leftPercentage * horzGap;
            vertMult = 1 + leftPercentage* vertGap;
        }
        else
        {
            horzMult = 1 + rightPercentage * horzGap;
            vertMult = 1 + rightPercentage * vertGap;
        }

        horz *= horzMult;
        vert *= vertMult;

        Vector2 popForce = new Vector2(horz, vert);
        rigidBody2d.AddForce(popForce, ForceMode2D.Impulse);

        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() =>
        {
            collider2d.enabled = true;
        }, colliderEnableDelay));
    }

    protected override void Effects()
    {
        if (PickSfx != null)
        {
            float clipTime = PickSfx.length;

            // With a 0.5 second clip and two sounds pending, this pick plays after 0.5*0.01*2 =
            // 0.01 seconds, and its decrement runs at 0.015 seconds.
            TimedFunction playSoundFunction = new TimedFunction(() =>
            {
                if (_character == null)
                {
                    return;
                }

                float pitch = Random.Range(pitchLow, pitchHigh);
                PersistentSingleton<SoundManager>.Instance.PlaySound(PickSfx, _character.transform, false, pitch, true);
            }, clipTime * 0.01f * coinSoundCount);

            TimedFunction decreaseCount = new TimedFunction(() =>
            {
                coinSoundCount--;
            }, clipTime * 0.01f * (coinSoundCount + 1));

            CGSingleton<TimedFunctionManager>.Instance.AddFunction(playSoundFunction);
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(decreaseCount);
            coinSoundCount++;
        }

        if (Effect != null)
        {
            Instantiate(Effect, transform.position, transform.rotation);
        }
    }
}
