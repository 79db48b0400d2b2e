/*
 * Holds the bees of a swarm as children of one transform that normally sits at the boss's origin.
 * Setup detaches that transform into the world and starts each bee between two marker points. The
 * transform returns to the boss when the last bee dies or on Interrupt. The list size against
 * maxBeeCount decides how many more bees a summon may add.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class QueenBeeSwarmMover : MonoBehaviour {
    public int maxBeeCount = 5;
    /// <summary>
    /// Live bees only; entries leave on death, ClearBebes or Interrupt.
    /// </summary>
    [ReadOnly]
    public List<GameObject> bebes;
    public List<Vector3> bebeLocalPositions;
    public Transform swarmMinPoint;
    public Transform swarmMaxPoint;
    public VoidDelegate postRoutine;

    protected Character bossCharacter;
    protected Transform bossParent;

    protected void Start() {
        var boss = transform.parent.GetComponent<Boss>();
        bossCharacter = boss.Monster.CharacterRef;
        // Remembered so the mover can reattach to the boss after it was detached in Setup.
        bossParent = transform.parent;
    }

    public void AddBebe(GameObject bebe, int damage) {
        bebes.Add(bebe);
        bebe.transform.SetParent(transform);
        bebe.transform.localPosition = Vector3.zero;
        // Assigned with = rather than +=, so a reused pooled bee keeps only this one death
        // handler.
        bebe.GetComponent<Health>().OnDeath = () => OnBebeKilled(bebe);
        bebe.SetActive(true);
        bebe.GetComponentInChildren<MonsterDamageOnTouch>().DamageCaused = damage;
    }

    public void Setup() {
        // Detaching keeps the swarm where it is in the world while the boss moves on.
        transform.SetParent(null);
        foreach (var bebe in bebes) {
            var bebeScript = bebe.GetComponent<QueenBeeBebe>();
            bebe.SetActive(true);
            bebeScript.Setup(swarmMinPoint.position, swarmMaxPoint.position);
        }

        // The routine runs once per Setup and is then cleared, so a later Setup needs a fresh
        // routine.
        if (postRoutine != null) {
            postRoutine();
            postRoutine = null;
        }
    }

    public void OnBebeKilled(GameObject bebe) {
        bebe.GetComponent<QueenBeeBebe>().StopMovement();
        bebes.Remove(bebe);
        if (bebes.Count == 0) {
            // Only the death of the last bee brings the mover back under the boss at its origin.
            transform.SetParent(bossParent);
            transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Unlike Interrupt, this leaves the mover wherever it currently is.
    /// </summary>
    public void ClearBebes() {
        foreach (var bebe in bebes) {
            bebe.GetComponent<QueenBeeBebe>().ForceDisable();
        }
        bebes.Clear();
    }

    public void StopBebes() {
        foreach (var bebe in bebes) {
            bebe.GetComponent<QueenBeeBebe>().StopMovement();
        }
    }

    public void Interrupt() {
        foreach (var bebe in bebes) {
            bebe.GetComponent<QueenBeeBebe>().StopMovement();
            bebe.SetActive(false);
        }
        bebes.Clear();
        transform.SetParent(bossParent);
        transform.localPosition = Vector3.zero;
    }

    public int GetFreeSlot() {
        return maxBeeCount - bebes.Count;
    }

    public bool IsFullSwarm() {
        return bebes.Count == maxBeeCount;
    }
}
