using System;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Scenes for the tests: the first level with more in it, built as a scene file would hold it.
/// </summary>
static class Builders
{
    /// <summary>
    /// Registers and loads a scene of the first level plus what extra builds.
    /// </summary>
    public static void LoadLevel(Action extra)
    {
        FrameLoop.RegisterScene("Arena", () =>
        {
            Scenes.BuildLevel0();
            extra();
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Arena");
    }

    /// <summary>
    /// An enemy monster with the player's body layout, whose weapons hit the player.
    /// </summary>
    public static Monster Enemy(string name, Vector3 position)
    {
        Monster monster = Scenes.BuildMonster(name, "Enemies", position, "Player");
        monster.gameObject.AddComponent<Enemy>();
        return monster;
    }

    public static GameObject ThrowableProjectilePrefab()
    {
        GameObject throwable = FrameLoop.CreatePrefab("ThrowableProjectile");
        throwable.AddComponent<CircleCollider2D>().isTrigger = true;
        throwable.AddComponent<Rigidbody2D>();
        throwable.AddComponent<MonsterThrowableProjectile>().LifeTime = 3;
        throwable.AddComponent<MonsterDamageOnTouch>().TargetLayerMask = 1 << LayerMask.NameToLayer("Enemies");
        return throwable;
    }

    public static GameObject HomingArcProjectilePrefab()
    {
        GameObject arc = FrameLoop.CreatePrefab("HomingArcProjectile");
        arc.AddComponent<CircleCollider2D>().isTrigger = true;
        var projectile = arc.AddComponent<MonsterHomingArcProjectile>();
        projectile.Speed = 0;
        projectile.shootPower = 2;
        projectile.LifeTime = 3;
        arc.AddComponent<MonsterDamageOnTouch>().TargetLayerMask = 1 << LayerMask.NameToLayer("Enemies");
        return arc;
    }

    public static readonly List<string> EnemyParts = new List<string> { "arm1", "leg1", "ears1", "mouth1", "head1", "tail1", "horns1", "wing0" };
}
