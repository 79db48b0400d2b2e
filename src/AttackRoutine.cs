using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An enemy attack that its AI runs one step a frame until it ends; OnEnd tells the AI it is over.
/// </summary>
public abstract class AttackRoutine : MonoBehaviour
{
    public UnityEvent OnEnd = new UnityEvent();

    public abstract void PerformRoutine();

    public virtual void End()
    {
        OnEnd.Invoke();
    }

    public virtual void Reset()
    {
    }
}
