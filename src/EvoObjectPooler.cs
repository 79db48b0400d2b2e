using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// The pooler of a monster's projectile weapon; the kind of projectile it pools decides how the weapon shoots. Its
/// objects are made under its waiting pool, where one taken elsewhere goes back to wait.
/// </summary>
public class EvoObjectPooler : SimpleObjectPooler
{
    protected GameObject waitingPool;

    protected override GameObject AddOneObjectToThePool()
    {
        if (waitingPool == null)
        {
            waitingPool = new GameObject("[EvoObjectPooler] " + name);
        }
        GameObject copy = base.AddOneObjectToThePool();
        copy.transform.SetParent(waitingPool.transform);
        return copy;
    }

    public GameObject WaitingPool
    {
        get { return waitingPool; }
    }
}
