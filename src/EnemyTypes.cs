/// <summary>
/// Enumerations for enemy behaviour: aiming method, per-enemy state sets, an attack cycle, monster
/// attack kinds and patrol modes.
/// </summary>
public enum AimType {
    RAYCAST = 0,
    OVERLAP_CIRCLE = 1,
}

/// <summary>
/// SUBMERGING follows NONE, so NONE is not the highest value here.
/// </summary>
public enum BurrState {
    ATTACHED = 0,
    FALLING = 1,
    PATROLLING = 2,
    AIMING = 3,
    ATTACKING = 4,
    WAITING = 5,
    NONE = 6,
    SUBMERGING = 7,
}

public enum CamDownState {
    WAIT = 0,
    DOWN = 1,
    UP = 2,
    HIT = 3,
    NONE = 4,
}

public enum EnemyAttackState {
    WAIT = 0,
    ALERT = 1,
    ATTACK = 2,
    NONE = 3,
}

public enum MonsterAttackType {
    BITE = 0,
    STRIKE = 1,
    SPIT = 2,
    NONE = 3,
}

public enum PatrolType {
    PASSIVE = 0,
    AGGRESSIVE = 1,
    IGNORE = 2,
}
