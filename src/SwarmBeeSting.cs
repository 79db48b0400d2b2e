/*
 * Drives one swarm bee's sting. Setup arms a timer that counts only unpaused time. When the timer
 * passes flyDelay times the bee's multiplier, the bee dives at the target's position, waits
 * flyDelay, flies back to its return point, deactivates and then runs the callback it was given.
 */
using DG.Tweening;
using UnityEngine;

public class SwarmBeeSting : MonoBehaviour {
    public MonsterDamageOnTouch damageOnTouch;
    public float flyDuration = 1f;
    public float flyDelay = .33f;
    public Ease flyEase;

    protected string tweenId;
    protected float delayMultiplier;
    protected Vector3 returnPos;
    protected VoidDelegate postRoutine;
    protected Transform targetTransform;
    protected float timeElapsed;
    /// <summary>
    /// Starts true so Update does nothing until Setup arms the bee; it is set back to true as the
    /// attack fires, so each Setup gives one attack.
    /// </summary>
    protected bool initialized = true;

    protected void Start() {
        tweenId = "SwarmBee" + gameObject.GetInstanceID();
    }

    protected void Update() {
        if (initialized || EvoManager.Instance.HitPaused) {
            return;
        }

        timeElapsed += Time.deltaTime;
        // Example: flyDelay 0.33 and delayMultiplier 2 launch the attack on the first frame after
        // more than 0.66 s have passed, so different multipliers stagger the bees.
        if (flyDelay * delayMultiplier < timeElapsed) {
            initialized = true;
            Attack();
        }
    }

    public void FacePlayer() {
        // Flips the x scale between 1 and -1: at 1 a target on the right flips it, at -1 a target
        // on the left flips it. Any other scale is left unchanged.
        if ((Mathf.Approximately(transform.localScale.x, 1) && transform.position.x < targetTransform.position.x) ||
            (Mathf.Approximately(transform.localScale.x, -1) && transform.position.x > targetTransform.position.x)) {
            var scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
        }
    }

    public void Setup(Transform targetTransform, Vector3 returnPos, int damage, float delayMultiplier,
        VoidDelegate postRoutine) {
        this.delayMultiplier = delayMultiplier;
        this.returnPos = returnPos;
        this.postRoutine = postRoutine;
        damageOnTouch.DamageCaused = damage;
        this.targetTransform = targetTransform;
        timeElapsed = 0f;
        initialized = false;
    }

    public void Attack() {
        EvoManager.Instance.AddTween(tweenId);
        FacePlayer();
        // Read once, so the dive goes to the spot the target held when the attack began and does
        // not home in.
        var attackPos = targetTransform.position;
        transform.DOMove(attackPos, flyDuration)
            .SetId(tweenId)
            .SetEase(flyEase)
            .OnComplete(Retreat);
    }

    public void Retreat() {
        transform.DOMove(returnPos, flyDuration)
            .SetId(tweenId)
            .SetEase(flyEase)
            .SetDelay(flyDelay)
            .OnComplete(() => {
                // Deactivated before the callback runs, so the callback already sees the bee as
                // gone.
                gameObject.SetActive(false);
                if (postRoutine != null) {
                    postRoutine();
                }
            });
    }

    /// <summary>
    /// Exposed so outside code can find or kill this bee's tweens by id.
    /// </summary>
    public string TweenId => tweenId;
}
