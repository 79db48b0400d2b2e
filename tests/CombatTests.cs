/*
 * Exercises combat in the first level. LoadLevelWithEnemy adds an enemy with a damaging contact
 * body. The tests then hold Shoot so the player's weapon area is out, send OnTriggerEnter2D
 * between colliders by hand, and advance time with Run. They watch damage, knockback,
 * invulnerability and the hit pause, which freezes the camera, controllers, skeleton animation,
 * registered tweens and projectiles. The enemy and contact fields are filled inside the level
 * builder, so they are valid only after LoadLevelWithEnemy. The last test checks HealthSyncher on
 * its own, outside any level.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    Monster enemy;
    MonsterDamageOnTouch contact;

    /// <summary>
    /// The first level with an enemy at x 2 whose body hurts the player on contact (damage 2).
    /// </summary>
    void LoadLevelWithEnemy()
    {
        Builders.LoadLevel(() =>
        {
            enemy = Builders.Enemy("Enemy", new Vector3(2, 0, 0));
            var body = new GameObject("Contact");
            body.transform.SetParent(enemy.transform, false);
            body.AddComponent<BoxCollider2D>().isTrigger = true;
            contact = body.AddComponent<MonsterDamageOnTouch>();
            // The mask holds only the Player layer's bit, so the contact damages the player alone.
            contact.TargetLayerMask = 1 << LayerMask.NameToLayer("Player");
            contact.DamageCaused = 2;
        });
        // Body parts are given only after half a second of running, and another half second passes
        // before the test goes on; AWeaponWhoseAreaIsForcedStartsWithTheAreaOff keeps the same two
        // waits.
        Run(0.5f);
        enemy.LoadBodyParts(Builders.EnemyParts);
        Run(0.5f);
    }

    [Fact]
    public void TouchDamageHurtsThePlayerPushesItAwayAndPausesThePlayer()
    {
        LoadLevelWithEnemy();
        Player player = EvoManager.Instance.player;
        Health health = player.Monster.healthRef;
        health.CurrentHealth = 10;

        FrameLoop.SendMessage(contact.gameObject, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
        // The contact's damage of 2 takes health from 10 to 8.
        Assert.Equal(8, health.CurrentHealth);
        Assert.True(health.Invulnerable);
        // The player is pushed away from the enemy at x 2, so its speed turns negative.
        Assert.True(player.Monster.ControllerRef.Speed.x < 0);
        Assert.True(EvoManager.Instance.HitPaused);
        Assert.False(player.Monster.CharacterRef.enabled);
        Assert.Equal(MonsterDamageOnTouch.HIT_ANIMATION_NAME, player.Monster.parts[BodyPartSlot.MOUTH].spineAnim.AnimationName);

        // The player's pause lasts 0.5 s; the invulnerability 1.5 times 0.5 s.
        Run(0.55f);
        Assert.False(EvoManager.Instance.HitPaused);
        Assert.True(player.Monster.CharacterRef.enabled);
        Assert.True(health.Invulnerable);
        Run(0.25f);
        Assert.False(health.Invulnerable);
    }

    [Fact]
    public void AHitOnSomethingWithoutAControllerAfterAnEnemyPushesNoOne()
    {
        LoadLevelWithEnemy();
        Player player = EvoManager.Instance.player;
        // Between the enemy at x 2 and the evolve egg at x 6.
        player.transform.position = new Vector3(4, 0, 0);
        EvoCache cache = Object.FindObjectOfType<EvoCache>();
        Collider2D area = player.characterSkill.mainWeapon.GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>();
        // Shoot is held for 0.05 s so the weapon's area is out before the contact is sent.
        FrameLoop.SetButton("Shoot", true);
        Run(0.05f);
        FrameLoop.SendMessage(area.gameObject, "OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
        Vector2 pushed = enemy.ControllerRef.Speed;
        // The enemy at x 2 is left of the player at x 4, so the push is to the left.
        Assert.True(pushed.x < 0);

        FrameLoop.SendMessage(area.gameObject, "OnTriggerEnter2D", cache.GetComponent<Collider2D>());
        Assert.Equal(5 - MathUtil.GetPlayerAttack(2), cache.CurrentHealth);
        // Hitting the cache, which has no controller, leaves the enemy's speed exactly as the
        // first hit set it.
        Assert.Equal(pushed, enemy.ControllerRef.Speed);
    }

    [Fact]
    public void AWeaponWhoseAreaIsForcedStartsWithTheAreaOff()
    {
        Monster biter = null;
        Builders.LoadLevel(() => biter = Builders.Enemy("Biter", new Vector3(2, 0, 0)));
        // The flag is set before the parts are loaded, so it is in place when the bite weapon is
        // built.
        biter.GetComponent<CharacterHandlePartWeapon>().biteWeapon.forcedEnableState = true;
        Run(0.5f);
        biter.LoadBodyParts(Builders.EnemyParts);
        Run(0.5f);
        Weapon bite = biter.parts[BodyPartSlot.MOUTH].weapons.Values.Single();
        Assert.False(bite.GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void AnEnemyHitPausesTheGameAfterItsDelayAndRestoresItAfterItsDuration()
    {
        LoadLevelWithEnemy();
        Player player = EvoManager.Instance.player;
        EvoManager evo = EvoManager.Instance;
        CameraController cameraController = Object.FindObjectOfType<CameraController>();
        SkeletonAnimation enemySkeleton = enemy.parts[BodyPartSlot.HEAD].spineAnim;
        var mover = new GameObject("Mover");
        mover.transform.DOMoveY(10, 5).SetId("mover");
        // The tween is registered by the same id given with SetId, so the hit pause can reach it.
        evo.AddTween("mover");
        Rigidbody2D rock = new GameObject("Rock").AddComponent<Rigidbody2D>();
        rock.gravityScale = 0;
        rock.velocity = new Vector2(3, 0);
        // The rock has no gravity, so only the pause changes its velocity, and after the pause it
        // is exactly (3, 0) again.
        evo.AddProjectile(rock);

        Collider2D area = player.characterSkill.mainWeapon.GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>();
        FrameLoop.SetButton("Shoot", true);
        Run(0.05f);
        FrameLoop.SendMessage(area.gameObject, "OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
        Assert.Equal(10 - MathUtil.GetPlayerAttack(2), enemy.healthRef.CurrentHealth);
        // Right after the hit the camera still runs, because the pause waits out its delay first.
        Assert.True(cameraController.enabled);
        // A rock thrown within the pause's delay is frozen with the others and flies on after it.
        Rigidbody2D lateRock = new GameObject("LateRock").AddComponent<Rigidbody2D>();
        lateRock.gravityScale = 0;
        lateRock.velocity = new Vector2(0, 2);
        evo.AddProjectile(lateRock);

        // Paused from the 0.1 s delay on.
        Run(0.2f);
        float moverY = mover.transform.position.y;
        Assert.False(cameraController.enabled);
        Assert.False(enemy.ControllerRef.enabled);
        Assert.Equal(0, enemySkeleton.timeScale);
        Assert.Equal(Vector2.zero, rock.velocity);
        Assert.True(rock.isKinematic);
        Run(0.2f);
        // The mover has not moved between 0.2 s and 0.4 s, so the tween is frozen.
        Assert.Equal(moverY, mover.transform.position.y);

        // Restored at 0.6 s.
        Run(0.3f);
        Assert.False(evo.HitPaused);
        Assert.True(cameraController.enabled);
        Assert.True(enemy.ControllerRef.enabled);
        Assert.Equal(1, enemySkeleton.timeScale);
        Assert.Equal(new Vector2(3, 0), rock.velocity);
        Assert.Equal(new Vector2(0, 2), lateRock.velocity);
        Assert.True(mover.transform.position.y > moverY);
    }

    [Fact]
    public void AfterAJumpAndAnAttackThatHitsInTheAirThePlayerLandsAndJumpsAgain()
    {
        LoadLevelWithEnemy();
        Player player = EvoManager.Instance.player;
        CorgiController controller = player.Monster.ControllerRef;
        Collider2D area = player.characterSkill.mainWeapon.GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>();

        Press("Jump");
        FrameLoop.SetButton("Shoot", true);
        Run(0.05f);
        FrameLoop.SendMessage(area.gameObject, "OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
        FrameLoop.SetButton("Shoot", false);
        // 0.8 s after the jump the player is still in the air and has gone back to idle after the
        // attack.
        Run(0.8f);
        Assert.False(controller.State.IsGrounded);
        Assert.Equal(CharacterStates.MovementStates.Idle, player.Monster.CharacterRef.MovementState.CurrentState);

        Run(1f);
        Assert.True(controller.State.IsGrounded);
        Press("Jump");
        // The second jump lifts the player above 0.5 right after the press.
        Assert.True(player.transform.position.y > 0.5f);
    }

    [Fact]
    public void TheClawsAreaReachesAnEnemyStandingInFrontOfThePlayerOnEitherSide()
    {
        // One beetle stands 2.5 in front of the player and one 2.5 behind.
        Monster[] beetles = new Monster[2];
        Builders.LoadLevel(() =>
        {
            beetles[0] = Builders.Enemy("Beetle", new Vector3(2.5f, 0, 0));
            beetles[1] = Builders.Enemy("Beetle", new Vector3(-2.5f, 0, 0));
        });
        Player.partCodes = new List<string> { "arm1", "leg1", "ears1", "mouth2", "head1", "tail1", "horns1", "wing0" };
        Run(0.5f);
        foreach (Monster beetle in beetles)
        {
            beetle.LoadBodyParts(Builders.EnemyParts);
        }
        Run(0.5f);

        foreach (Monster beetle in beetles)
        {
            // The second beetle is behind the player, who turns to face it.
            FrameLoop.SetAxis("Horizontal", beetle.transform.position.x > 0 ? 0 : -1);
            Run(FrameTime);
            FrameLoop.SetAxis("Horizontal", 0);
            Run(1f);
            Collider2D area = Player.characterSkill.mainWeapon.GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>();
            Bounds box = beetle.GetComponent<Collider2D>().bounds;
            FrameLoop.SetButton("Shoot", true);
            Run(0.05f);
            FrameLoop.SetButton("Shoot", false);
            // The weapon area's box must overlap the beetle's box on both axes with strict
            // inequalities. Otherwise the message gives both boxes.
            Assert.True(area.bounds.max.x > box.min.x && area.bounds.min.x < box.max.x && area.bounds.max.y > box.min.y && area.bounds.min.y < box.max.y,
                area.bounds.min + ".." + area.bounds.max + " misses " + box.min + ".." + box.max);
            FrameLoop.SendMessage(area.gameObject, "OnTriggerEnter2D", beetle.GetComponent<Collider2D>());
            Assert.Equal(10 - MathUtil.GetPlayerAttack(2), beetle.healthRef.CurrentHealth);
        }
    }

    [Fact]
    public void AHitPauseCutShortByLeavingTheLevelWorksAgainInTheNextLevel()
    {
        Load(Scenes.Level0);
        EvoManager.Instance.EnemyHitPause();
        // The level is left only 0.05 s after the pause is asked for, so the pause is cut short.
        Run(0.05f);
        LevelManager.Instance.GotoLevel(Scenes.Title);
        Run(1f);
        Object.FindObjectOfType<TitleScreen>().continueButton.onClick.Invoke();
        Run(0.5f);

        EvoManager evo = EvoManager.Instance;
        evo.EnemyHitPause();
        // The 0.2 and 0.7 s checks fall either side of the pause's end, as in
        // AnEnemyHitPauseBreaksTheGameAfterItsDelayAndRestoresItAfterItsDuration.
        Run(0.2f);
        Assert.True(evo.HitPaused);
        Assert.True(Object.FindObjectOfType<CameraSequencer>().speedLines.activeSelf);
        Run(0.5f);
        Assert.False(evo.HitPaused);
    }

    [Fact]
    public void HealthSyncherPassesEachHitOnAtMostTheHealthLeft()
    {
        var hitBox = new GameObject("HitBox");
        EvoHealth evoHealth = hitBox.AddComponent<EvoHealth>();
        evoHealth.InitialHealth = evoHealth.MaximumHealth = evoHealth.CurrentHealth = 12;
        // The hit box is not destroyed when it runs out, so it is still there after the second
        // hit.
        evoHealth.DestroyOnDeath = false;
        Health linked = new GameObject("Body").AddComponent<Health>();
        linked.CurrentHealth = 50;
        HealthSyncher syncher = hitBox.AddComponent<HealthSyncher>();
        syncher.evoHealth = evoHealth;
        syncher.synchedHealth = linked;
        // Init is called only after both healths are assigned.
        syncher.Init();

        evoHealth.Damage(5, null, 0, 0);
        // A hit within the 12 health left is passed on whole: 50 - 5 = 45.
        Assert.Equal(45, linked.CurrentHealth);
        evoHealth.Damage(30, null, 0, 0);
        Assert.Equal(7, syncher.damageReceived);
        // Only 7 of the 30 remained on the hit box, so only 7 are counted and passed on: 45 - 7 =
        // 38.
        Assert.Equal(38, linked.CurrentHealth);
    }
}
