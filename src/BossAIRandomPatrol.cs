using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Walks a boss between minPos and maxPos: Move sets off in a random direction, turning at the ends, until Wait stops
/// it. PrevSpeed keeps the speed of the last walk, for moves that start once the boss has stopped.
/// </summary>
public class BossAIRandomPatrol : MonoBehaviour
{
    public Transform minPos;
    public Transform maxPos;

    protected CharacterHorizontalMovement horizontalMovement;
    protected float direction;
    protected float prevSpeed;

    protected void Awake()
    {
        horizontalMovement = GetComponent<CharacterHorizontalMovement>();
    }

    public void Move()
    {
        direction = Random.Range(0, 2) == 0 ? -1f : 1f;
        horizontalMovement.SetHorizontalMove(direction);
    }

    /// <summary>
    /// The direction is applied again each frame, so nothing else clears it during a walk.
    /// </summary>
    protected void Update()
    {
        if (direction == 0)
        {
            return;
        }
        if (transform.position.x <= minPos.position.x)
        {
            direction = 1f;
        }
        else if (transform.position.x >= maxPos.position.x)
        {
            direction = -1f;
        }
        horizontalMovement.SetHorizontalMove(direction);
    }

    public void Wait()
    {
        if (direction != 0)
        {
            prevSpeed = direction * horizontalMovement.MovementSpeed;
        }
        direction = 0;
        horizontalMovement.SetHorizontalMove(0);
    }

    public float PrevSpeed
    {
        get { return prevSpeed; }
    }
}
