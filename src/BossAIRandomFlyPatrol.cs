using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Flies a boss to random points of the box between minPos and maxPos. Launch first plays launchAnimName and takes the
/// boss up to launchPos; once there the patrol is initialized. Switching the patrol off stops the flight.
/// </summary>
public class BossAIRandomFlyPatrol : MonoBehaviour
{
    public string launchAnimName = "launch";
    public Transform launchPos;
    public Transform minPos;
    public Transform maxPos;
    public VoidDelegate onLaunch;

    protected bool initialized;
    protected string tweenId;

    protected void Awake()
    {
        tweenId = "BossAIRandomFlyPatrol" + GetInstanceID();
    }

    /// <summary>
    /// onDone runs only once the patrol is initialized, so a caller that launches while uninitialized does not launch
    /// again.
    /// </summary>
    public void Launch(float duration, VoidDelegate onDone)
    {
        GetComponent<Monster>().PlayAnimation(launchAnimName);
        if (onLaunch != null)
        {
            onLaunch();
        }
        transform.DOMove(launchPos.position, duration).SetId(tweenId).OnComplete(() =>
        {
            initialized = true;
            onDone();
        });
    }

    /// <summary>
    /// Turns to a random point of the box and flies there in duration seconds. A first flight without a launch is the
    /// take-off, which raises onLaunch.
    /// </summary>
    public void InitFly(float duration)
    {
        if (!initialized && onLaunch != null)
        {
            onLaunch();
        }
        initialized = true;
        Vector3 target = new Vector3(Random.Range(minPos.position.x, maxPos.position.x),
            Random.Range(minPos.position.y, maxPos.position.y), transform.position.z);
        Character character = GetComponent<Character>();
        if ((target.x > transform.position.x) != character.IsFacingRight)
        {
            character.Flip();
        }
        DOTween.Kill(tweenId);
        transform.DOMove(target, duration).SetId(tweenId);
    }

    protected void OnDisable()
    {
        DOTween.Kill(tweenId);
    }

    public void Reset()
    {
        initialized = false;
        DOTween.Kill(tweenId);
    }

    public bool Initialized
    {
        get { return initialized; }
    }
}
