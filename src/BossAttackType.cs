/*
 * Enumerates boss attack kinds from SLAM through NEEDLE_SHOWER, with NONE last at 14.
 */
using UnityEngine;

public enum BossAttackType {
    SLAM = 0,
    WALL_SLAM = 1,
    POGO_SLAM = 2,
    ACORN_TOSS = 3,
    ACORN_RAIN = 4,
    STING = 5,
    SWARM = 6,
    LASH = 7,
    MIST = 8,
    CAVE_IN = 9,
    LONG_RANGE = 10,
    BALLISTIC_SCRUB = 11,
    FLAMETHROWER = 12,
    NEEDLE_SHOWER = 13,
    NONE = 14,
}
