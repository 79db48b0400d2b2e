/*
 * Builds Hellboy's arena. The boss sits on the Default layer, and a Gem child on the Enemies layer
 * relays damage to the boss's Health. A blocker slides down, and three attack components on the
 * boss object share one spawn point. The long-range volleys and the ballistic scrub each get their
 * own pooler of a projectile prefab, and the scrub also gets a pooler of ground markers. The
 * flamethrower gets two flame children whose hitboxes start at zero width. A fight sequence and a
 * stage block set well to the left close the build.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Hellboy's arena: the sleeping boss behind its blocker, with the gem that takes its damage, its power orb and its three
/// attacks (the long-range volleys, the ballistic scrub and the flamethrower).
/// </summary>
public static partial class Scenes
{
    public const string HellboyArena = "HellboyArena";

    public static void BuildHellboyArena()
    {
        (EvoUIManager ui, Player player, DialogueWindow window) = BuildArenaStage();
        HellboyBehavior hellboy = BossMonster<HellboyBehavior>("Hellboy", "HB", "hellboy", new Vector3(14, 0, 0));
        Transform root = hellboy.transform;
        // Only the gem is on the enemies' layer: the player's hits reach the boss through it.
        root.gameObject.layer = LayerMask.NameToLayer("Default");
        hellboy.longRangeProbs = new List<float> { 0.4f, 0.2f };
        hellboy.scrubProbs = new List<float> { 0.7f, 0.5f };
        hellboy.flameProbs = new List<float> { 1f, 1f };
        // Each entry of minWaitTimes is below the same entry of maxWaitTimes: 1 < 1.5 and 0.5 < 1.
        hellboy.minWaitTimes = new List<float> { 1f, 0.5f };
        hellboy.maxWaitTimes = new List<float> { 1.5f, 1f };
        hellboy.proneDurations = new List<float> { 3f, 2f };
        hellboy.chargeTimes = new List<float> { 1f, 1f };
        hellboy.endingDialogue = Dialogue(Child("EndingDialogue", root), window, "DLG_HELLBOY_NAME", "DLG_HELLBOY_END");
        hellboy.powerOrb = Add<SpriteRenderer>("PowerOrb", root);
        // The power orb starts hidden, two units above the boss.
        hellboy.powerOrb.transform.localPosition = new Vector3(0, 2, 0);
        hellboy.powerOrb.gameObject.SetActive(false);
        hellboy.deathVfx = Child("DeathVfx", root, false);
        hellboy.longRangeOrbColor = new Color(0.3f, 0.5f, 1f);
        hellboy.scrubOrbColor = new Color(0.4f, 0.9f, 0.3f);
        hellboy.flamethrowerOrbColor = Color.red;

        // The gem sits one unit left of the boss and is configured first, then switched off. While
        // it is off, nothing on the Enemies layer stands in for the boss.
        GameObject gem = Child("Gem", root);
        gem.layer = LayerMask.NameToLayer("Enemies");
        gem.transform.localPosition = new Vector3(-1, 0, 0);
        gem.AddComponent<BoxCollider2D>();
        hellboy.gem = gem.AddComponent<HealthSyncher>();
        hellboy.gem.evoHealth = gem.AddComponent<EvoHealth>();
        // With DestroyOnDeath off, the gem's object stays in place when its own health runs out.
        hellboy.gem.evoHealth.DestroyOnDeath = false;
        // The syncher ties the gem's own EvoHealth to the Health on the boss's root.
        hellboy.gem.synchedHealth = root.GetComponent<Health>();
        gem.SetActive(false);
        hellboy.blocker = Add<BoxCollider2D>("Blocker", root).transform;
        // The chained assignment places the blocker at (-2, 0, 0) and stores that same value as
        // its start; its end is 3 units lower, reached over 0.5 seconds.
        hellboy.blockerStartPos = hellboy.blocker.localPosition = new Vector3(-2, 0, 0);
        hellboy.blockerEndPos = new Vector3(-2, -3, 0);
        hellboy.blockerSlideDuration = 0.5f;
        hellboy.knockbackForce = new Vector3(3, 0, 0);
        hellboy.toleranceDistance = 1f;

        hellboy.dropValue = 3;
        hellboy.drops = Add<Drops>("Drops", root);
        hellboy.drops.partCodes = new List<string> { "horns2" };
        hellboy.minCoinSawnPos = Point("MinCoin", root, new Vector3(-3, 1, 0));
        hellboy.maxCoinSawnPos = Point("MaxCoin", root, new Vector3(-1, 1, 0));
        // Both coin force multipliers are set to 1 in one chained assignment.
        hellboy.coinHorzForceMultiplier = hellboy.coinVertForceMultiplier = 1;
        hellboy.chargeSfx = new AudioClip { name = "HellboyCharge", length = 0.5f };
        hellboy.longRangeSfx = new AudioClip { name = "HellboyLongRange", length = 0.3f };
        hellboy.scrubSfx = new AudioClip { name = "HellboyScrub", length = 0.3f };
        hellboy.flameSfx = new AudioClip { name = "HellboyFlame", length = 1f };
        // One spawn point serves both the long-range volleys and the scrub shots.
        Transform spawnPoint = Point("SpawnPoint", root, new Vector3(-1, 1, 0));

        var longRange = root.gameObject.AddComponent<HellboyLongRange>();
        longRange.bulletCounts = new List<int> { 3, 4 };
        longRange.groupNums = new List<int> { 2, 3 };
        longRange.groupSpawnDelays = new List<float> { 0.4f, 0.3f };
        longRange.spawnPoint = spawnPoint;
        GameObject shot = FrameLoop.CreatePrefab("SahaginProjectile");
        // The hitbox goes on the shot prefab itself, and the damage component it returns is handed
        // to the projectile.
        shot.AddComponent<SahaginProjectile>().damageOnTouch = HostileHitbox<BoxCollider2D>(shot);
        longRange.projectilePooler = Pooled<EvoObjectPooler>(Child("LongRangePooler", root), shot);

        var scrub = root.gameObject.AddComponent<HellboyBallisticScrub>();
        scrub.shootDurations = new List<float> { 1f, 0.8f };
        scrub.shootDelays = new List<float> { 0.3f, 0.2f };
        scrub.addedShootTimes = new List<float> { 0.2f, 0.2f };
        // bulletNum is a float list holding whole counts, 3 and 4.
        scrub.bulletNum = new List<float> { 3, 4 };
        scrub.spawnPoint = spawnPoint;
        GameObject scrubShot = FrameLoop.CreatePrefab("ScrubProjectile");
        scrubShot.AddComponent<HellboyScrubProjectile>().damageOnTouch = HostileHitbox<BoxCollider2D>(scrubShot);
        // Scrub shots get a three-second lifetime from PoolableObject; long-range shots get none
        // here.
        scrubShot.AddComponent<MoreMountains.Tools.PoolableObject>().LifeTime = 3;
        scrub.projectilePooler = Pooled<EvoObjectPooler>(Child("ScrubPooler", root), scrubShot);
        GameObject marker = FrameLoop.CreatePrefab("ScrubMarker");
        marker.AddComponent<SkeletonAnimation>().skeletonDataAsset = Resources.Load<SkeletonDataAsset>("SkeletonData/hellboy_marker");
        scrub.markerPooler = Pooled<EvoObjectPooler>(Child("MarkerPooler", root), marker);

        var flamethrower = root.gameObject.AddComponent<HellboyFlamethrower>();
        flamethrower.blazeDelays = new List<float> { 0.5f, 0.3f };
        flamethrower.flames = new List<HellboyFlame>();
        // Two flames in a row left of the boss: flame 0 at local x -3 and flame 1 at -6.
        for (int i = 0; i < 2; i++)
        {
            var flame = Add<HellboyFlame>("Flame" + i, root);
            flame.transform.localPosition = new Vector3(-3 - 3 * i, 0, 0);
            flame.flameParticle = flame.gameObject.AddComponent<ParticleSystem>();
            flame.damageOnTouch = HostileHitbox<BoxCollider2D>(Child("Hitbox", flame.transform));
            // The hitbox's x scale starts at 0, so at first it covers no width; the flame's scale
            // duration and delay are set just below.
            flame.damageOnTouch.transform.localScale = new Vector3(0, 1, 1);
            flame.colliderScaleDuration = 0.3f;
            flame.colliderScaleDelay = 0.2f;
            // Each flame starts switched off; the flamethrower reaches them only through its list.
            flame.gameObject.SetActive(false);
            flamethrower.flames.Add(flame);
        }

        var sequence = BossFight<HellboySequence>(root.GetComponent<Boss>(), window, new Vector3(6, 0, 0), "DLG_HELLBOY_NAME", "DLG_HELLBOY_INTRO");
        // The arena reaches far enough left for the ballistic scrubs, which land 12 to 18 left of Hellboy.
        sequence.stageBlock = StageBlock(new Vector3(-6, 0, 0));
    }
}
