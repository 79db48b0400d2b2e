using UnityEngine;
using DG.Tweening;

/// <summary>
/// Mist collider behaviour. Collider expanded by Ascend and moved back down by Descend.
/// </summary>
public class SahaginMist : MonoBehaviour
{
    public ParticleSystem particle;
    public Transform colliderTransform;
    public MonsterDamageOnTouch damageOnTouch;

    [Header("Collider Animation")]
    public float ascendDuration = 1.03f; 
    public Vector2 ascendLocalPos;
    public Vector2 ascendLocalScale;
    public Ease ascendEase = Ease.InOutSine;
    public float descendDuration = 1.03f;
    public Vector2 descendLocalPos;
    public Ease descendEase = Ease.InOutSine;

    public VoidDelegate postRoutine;

    protected string tweenId;
    protected Vector3 initialLocalPos;
    protected Vector3 initialLocalScale;

    protected void Awake()
    {
        // Read before Init can activate a freshly pooled mist and Ascend it, ahead of its Start.
        initialLocalPos = colliderTransform.localPosition;
        initialLocalScale = colliderTransform.localScale;
    }

    protected void Start()
    {
        CGSingleton<EvoManager>.Instance.AddParticle(particle);
    }

    public void Init(int damage)
    {
        damageOnTouch.DamageCaused = damage;
        // The id is per instance, so killing this mist's tweens leaves the others running.
        tweenId = "SahaginMist" + gameObject.GetInstanceID().ToString();
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
        particle.time = 0;
        gameObject.SetActive(true);
    }
    
    public void Ascend()
    {
        // The collider goes back to its Awake pose, so every run starts the same even after an
        // earlier Descend.
        colliderTransform.transform.localPosition = initialLocalPos;
        colliderTransform.transform.localScale = initialLocalScale;
        particle.Play();
        colliderTransform.DOScaleX(ascendLocalScale.x, ascendDuration).SetId(tweenId).SetEase(ascendEase);
        colliderTransform.DOScaleY(ascendLocalScale.y, ascendDuration).SetId(tweenId).SetEase(ascendEase);
        colliderTransform.DOLocalMove(ascendLocalPos, ascendDuration).SetId(tweenId).SetEase(ascendEase)
            .OnComplete(() => { Descend(); });
    }

    public void Descend()
    {
        colliderTransform.DOLocalMove(descendLocalPos, descendDuration).SetId(tweenId).SetEase(descendEase)
            .OnComplete(() => 
            {
                // The object is deactivated before the callback, so the mist is already gone when
                // the next step runs.
                gameObject.SetActive(false);
                if (postRoutine != null)
                {
                    postRoutine.Invoke();
                }
            });
    }
}
