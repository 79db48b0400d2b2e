using UnityEngine;

using MoreMountains.CorgiEngine;

public class MonsterWalker : MonoBehaviour
{
    protected CharacterHorizontalMovement horizontalMovement;
    protected Vector3 targetPos;
    protected Vector2 walkDirection;
    protected VoidDelegate postWalkRoutine;
    protected bool walk;

    // Start is called before the first frame update
    protected void Start()
    {
        horizontalMovement = GetComponent<CharacterHorizontalMovement>();
    }

    /// <summary>
    /// Direction is fixed at the call. A target already level with or left of the monster walks it
    /// left, and it stops on the next Update.
    /// </summary>
    public void WalkToPos(Vector3 targetPos, VoidDelegate postWalkRoutine)
    {
        this.targetPos = targetPos;
        this.postWalkRoutine = postWalkRoutine;
        walkDirection = transform.position.x < this.targetPos.x ? Vector2.right : Vector2.left;
        horizontalMovement.SetHorizontalMove(walkDirection.x);
        walk = true;
    }

    // Update is called once per frame
    protected void Update()
    {
        // Input is reapplied every frame while walking, so other code clearing it does not stop
        // the walk.
        if(walk)
        {
            if(walkDirection == Vector2.left && transform.position.x <= targetPos.x ||
               walkDirection == Vector2.right && transform.position.x >= targetPos.x)
            {
                // Movement is zeroed and the walk ended before the callback, so the callback can
                // start a new walk.
                walkDirection = Vector2.zero;
                horizontalMovement.SetHorizontalMove(walkDirection.x);
                walk = false;
                
                if(postWalkRoutine != null)
                {
                    postWalkRoutine();
                }
            }else{
                horizontalMovement.SetHorizontalMove(walkDirection.x);
            }
        }
    }
}
