/*
 * Adapts the Corgi button zone to this game's Player. Entry and exit react only to colliders that
 * carry a Player, and the entered Player is kept for subclasses to act on. Prompts only toggle an
 * optional override object. Pop throws the object upward with a random sideways impulse while its
 * collider is briefly off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;

public class EvoButtonActivated : ButtonActivated
{
    [Header("Spawn Behavior")]
    public float minHorzForce = -0.2f;
    public float maxHorzForce = 0.2f;
    public float vertForce = 7.5f;
    public float colliderEnableDelay = 0.5f;

    public Text promptText;

    protected Player player;

    public override void ShowPrompt()
    {
        if (_promptHiddenForever) { return; }

        if (PromptGameobjectOverride != null)
        {
            PromptGameobjectOverride.SetActive(true);
        }
    }

    public override IEnumerator HidePrompt()
    {
        if (PromptGameobjectOverride != null)
        {
            PromptGameobjectOverride.SetActive(false);
        }
        yield return null;
    }

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        // Colliders without a Player return before the base handler runs, so other characters
        // never activate the zone.
        var tmpPlayer = collider.GetComponent<Player>();
        if (tmpPlayer == null)
        {
            return;
        }
        player = tmpPlayer;

        base.OnTriggerEnter2D(collider);
    }

    protected override void OnTriggerExit2D(Collider2D collider)
    {
        if (player == null)
        {
            return;
        }

        // Exit is handled only for the same Player that entered. It clears the character's zone
        // reference when ShouldUpdateState is set, forgets the player and hides the prompt.
        if (player == collider.GetComponent<Player>())
        {
            if (ShouldUpdateState)
            {
                _characterButtonActivation = collider.GetComponent<CharacterButtonActivation>();
                if (_characterButtonActivation != null)
                {
                    _characterButtonActivation.InButtonActivatedZone = false;
                    _characterButtonActivation.ButtonActivatedZone = null;
                }
            }
            player = null;
            // Unity does not start coroutines on an inactive GameObject, hence the check.
            if (this.gameObject.activeSelf)
            {
                StartCoroutine(HidePrompt());
            }
        }
    }

    public virtual void Pop()
    {
        Collider2D collider = gameObject.GetComponent<Collider2D>();
        Rigidbody2D rigidBody2d = gameObject.GetComponent<Rigidbody2D>();

        collider.enabled = false;

        // With the defaults the impulse is between (-0.2, 7.5) and (0.2, 7.5), and the timed
        // function turns the collider back on 0.5 seconds later.
        float horz = UnityEngine.Random.Range(minHorzForce, maxHorzForce);
        Vector2 popForce = new Vector2(horz, vertForce);
        rigidBody2d.AddForce(popForce, ForceMode2D.Impulse);

        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() =>
        {
            collider.enabled = true;
        }, colliderEnableDelay));
    }
}
