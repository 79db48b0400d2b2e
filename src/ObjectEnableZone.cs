/*
 * Groups monsters into zones that are switched on and off as the player moves, and entering a
 * zone's trigger reports it to EvoManager as the current zone. The initial zone registers itself
 * in Awake. Every other zone turns its monsters off in Start, except those also listed in the
 * initial zone, which relies on that Awake having run first.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ObjectEnableZone : MonoBehaviour
{
    public List<Monster> enableMonsters;
    public bool initialEnableZone;

    protected void Awake()
    {   
        if(initialEnableZone)
            CGSingleton<EvoManager>.Instance.initialEnableZone = this;        
    }

    protected void Start()
    {
        if(!initialEnableZone)
            DisableObjects(CGSingleton<EvoManager>.Instance.initialEnableZone);
    }

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        // check if player
        if (collision.GetComponent<Player>() == null)
            return;

        CGSingleton<EvoManager>.Instance.SetCurrentZone(this);
    }

    public void EnableObjects()
    {
        foreach (var monster in enableMonsters)
        {
            // dont reactivate dead monsters
            if (monster.healthRef.CurrentHealth <= 0)
                continue;

            monster.gameObject.SetActive(true);
        }
    }

    public void DisableObjects(ObjectEnableZone exceptionZone)
    {
        foreach (var monster in enableMonsters)
        {
            // dont disable monsters in the exception zone
            if (exceptionZone != null && exceptionZone.enableMonsters.Contains(monster))
                continue;

            monster.gameObject.SetActive(false);
        }
    }

}
