/*
 * Moves a minion in an endless flight between random points inside a box. Each move waits
 * moveDelay, tweens to a new random point over moveDuration, and on completion starts the next
 * move. Setup must run first: it takes the parent's x scale for facing, registers a per-instance
 * tween id and stores the bounds. StopMovement kills the chain by that id; ForceDisable plays the
 * death sound and effect and deactivates the object.
 */
using DG.Tweening;
using UnityEngine;

public class QueenBeeBebe : MonoBehaviour
{
    public Ease flyEase = Ease.Linear;
    public float moveDuration = 2f;
    public float moveDelay = 2f;
    public float disableDelay = 0.5f;
    public GameObject disableVfx;

    protected Vector3 minPos;
    protected Vector3 maxPos;
    protected string tweenId;
    protected float xScaleCoef = 1f;

    public void Setup(Vector3 minPos, Vector3 maxPos)
    {
        // Used as the magnitude of the x scale when facing is set, so the parent's scale carries
        // through.
        xScaleCoef = transform.parent.localScale.x;
        tweenId = "Bebe" + GetInstanceID();
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
        this.minPos = minPos;
        this.maxPos = maxPos;
        StartMove();
    }

    public void StartMove()
    {
        transform.localScale = new Vector3(1, 1, 1);
        float randomX = UnityEngine.Random.Range(minPos.x, maxPos.x);
        float randomY = UnityEngine.Random.Range(minPos.y, maxPos.y);
        Vector3 targetPos = new Vector3(randomX, randomY, transform.position.z);
        SetDirection(targetPos);
        // The delay and move share tweenId, so StopMovement halts the pending move and the next
        // one.
        transform.DOMove(targetPos, moveDuration).SetId(tweenId).SetDelay(moveDelay).SetEase(flyEase).OnComplete(() => StartMove());
    }

    public void SetDirection(Vector3 targetPos)
    {
        // A target to the right gives a negative x scale. With coefficient 1, the scale becomes
        // -1.
        if (transform.position.x < targetPos.x)
        {
            transform.localScale = new Vector3(1 * -xScaleCoef, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(1 * xScaleCoef, 1, 1);
        }
    }

    public void StopMovement()
    {
        DOTween.Kill(tweenId);
    }

    public void ForceDisable()
    {
        Vector3 _position = transform.position;
        CGSingleton<EvoManager>.Instance.PlayDeathSfx(transform);
        Instantiate(disableVfx, _position, Quaternion.identity);
        gameObject.SetActive(false);
    }
}
