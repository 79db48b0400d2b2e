using UnityEngine;

/// <summary>
/// Counts down a time as its owner updates it each frame, in scaled or unscaled time and at a chosen speed.
/// </summary>
public class CountdownTimer
{
    protected float countdownTime;
    protected bool unscaledTime;
    protected float speed;
    protected float elapsed;

    public CountdownTimer(float countdownTime, bool unscaledTime = false, float speed = 1f)
    {
        this.countdownTime = countdownTime;
        this.unscaledTime = unscaledTime;
        this.speed = speed;
    }

    public void Update()
    {
        elapsed += (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
    }

    public bool HasElapsed()
    {
        return elapsed >= countdownTime;
    }
}
