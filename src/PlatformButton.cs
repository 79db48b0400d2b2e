/*
 * Pressing the button tweens its parent down by yDisplacement. Only if the tween finishes is the
 * button marked pressed, which disables its collider, recolours it and deducts one from each
 * target counter. Losing the player reference mid-press sends it back up instead. Each counter
 * that empties spawns a dust effect at its position.
 */
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class PlatformButton : EvoButtonActivated
{
    public List<ObjectDestroyCounter> targetCounters;
    public SpriteRenderer buttonSprite;
    public Color normalColor;
    public Color pressedColor;
    [ReadOnly] public bool pressed;

    public float yDisplacement = 0.5f;
    public float pressDuration = 1.0f;
    public Ease pressEase = Ease.Linear;
    public AudioClip pressSfx;
    
    protected float startPosY;
    protected float endPosY;
    protected string tweenId;

    protected virtual void Start()
    {
        // The instance ID makes the tween ID unique per button, so DOTween.Kill stops only this
        // button's movement.
        tweenId = "PlatformButtonPress" + gameObject.GetInstanceID().ToString();
        startPosY = transform.parent.position.y;
        // A parent at y 2 with a yDisplacement of 0.5 ends at y 1.5.
        endPosY = transform.parent.position.y - yDisplacement;

        // spawn vfx for destroyed victims
        foreach (var victim in targetCounters)
        {
            // This replaces any onCountEmpty handler the counter already had.
            victim.onCountEmpty = delegate
            {
                CGSingleton<EvoManager>.Instance.SpawnDustVfx(victim.transform.position);
            };
        }

        Initialization();
    }

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses()) return;
        
        PressButton();
        ZoneActivated();
    }

    public void PressButton()
    {
        PersistentSingleton<SoundManager>.Instance.PlaySound(pressSfx, transform);

        DOTween.Kill(tweenId);
        transform.parent.DOMoveY(endPosY, pressDuration)
            .SetEase(pressEase)
            .SetId(tweenId)
            .OnUpdate(delegate
            {
                // if player is gone release the button
                if (player == null)
                {
                    // Killing the press tween here means its OnComplete never runs, so a released
                    // button is not marked pressed.
                    ReleaseButton();
                }
            })
            .OnComplete(delegate {
                // mark as pressed
                MarkAsPressed();
            });
    }

    public void ReleaseButton()
    {
        DOTween.Kill(tweenId);
        transform.parent.DOMoveY(startPosY, pressDuration)
            .SetEase(pressEase)
            .SetId(tweenId)
            .OnComplete(delegate {
                // set old color
                buttonSprite.color = normalColor;
            });
    }

    public void MarkAsPressed()
    {
        pressed = true;

        // disable collider
        _collider.enabled = false;

        // reset button pos to end
        transform.parent.position = new Vector3(transform.parent.position.x, endPosY, transform.parent.position.z);

        // change to pressed color
        buttonSprite.color = pressedColor;


        // update counters
        foreach (var counter in targetCounters)
        {
            // A counter shared by several buttons is deducted once by each of them.
            counter.DeductCount();
        }
    }
}
