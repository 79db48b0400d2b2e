/*
 * Enumerates boss behaviour states, with NONE last at 5.
 */
using UnityEngine;

public enum BossState {
    WALK = 0,
    IDLE = 1,
    CHARGE = 2,
    PRONE = 3,
    ATTACK = 4,
    NONE = 5,
}
