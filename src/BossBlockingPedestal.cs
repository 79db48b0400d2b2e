/*
 * Keeps a blocking pedestal in place until its boss is recorded as killed, then removes it,
 * reveals its teleporter and stores that in the save. Start reads the saved pedestal state. It
 * either applies the finished layout at once or registers a tween id and initializes the button
 * zone. TriggerButtonAction checks the boss kill and runs SelfDestruct, whose shake tween ends by
 * applying and saving that same finished layout.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class BossBlockingPedestal : EvoButtonActivated
{
    public GameObject pedestalSprite;
    public Vector3 shakeStrength;
    public int shakeVibrato;
    public float shakeDuration = 3f;
    public float puffDelay = 2f;
    public GameObject puff;
    public Teleporter teleporter;
    public string bossCode;
    public string pedestalCode;
    public AudioClip destroySfx;

    BoxCollider2D TriggerCol;
    protected string tweenId;

    protected virtual void Start()
    {
        TriggerCol = GetComponent<BoxCollider2D>();

        if (CGSingleton<SaveManager>.Instance.IsPedestalActivated(pedestalCode))
        {
            pedestalSprite.SetActive(false);
            TriggerCol.enabled = false;
            teleporter.gameObject.SetActive(true);
            enabled = false;
        }
        else
        {
            // Adding the instance id gives each pedestal in a scene its own tween id; the id is
            // registered with EvoManager here and later set on the shake tween.
            tweenId = "BossPedestal" + GetInstanceID();
            CGSingleton<EvoManager>.Instance.AddTween(tweenId);
            Initialization();
        }
    }

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses())
        {
            return;
        }

        if (CGSingleton<SaveManager>.Instance.IsBossKilled(bossCode))
        {
            SelfDestruct();
        }
        ZoneActivated();
    }

    protected void SelfDestruct()
    {
        // Puff cloud
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(
            new TimedFunction(() => {
                puff.SetActive(true); }, puffDelay));

        if (destroySfx != null)
        {
            // A throwaway GameObject at the pedestal's position carries the sound and is destroyed
            // after the clip's length, so playback is not bound to the pedestal's own transform.
            var go = new GameObject();
            go.transform.position = transform.position;
            PersistentSingleton<SoundManager>.Instance.PlaySound(destroySfx, go.transform, false, 1f, true);
            Destroy(go, destroySfx.length);
        }

        // The completion callback applies the same state that Start applies to a saved pedestal
        // and then saves it, so a later load skips the shake entirely.
        transform.DOShakePosition(shakeDuration, shakeStrength, shakeVibrato, 0, false, false).SetId(tweenId).OnComplete(() =>
        {
            pedestalSprite.SetActive(false);
            TriggerCol.enabled = false;
            teleporter.gameObject.SetActive(true);
            CGSingleton<SaveManager>.Instance.SavePedestalActivated(pedestalCode);
            enabled = false;
        });
    }
}
