/*
 * Builds the player's monster in Level0 and checks how part codes, DNA and the machine's culture
 * become the torso choice, stats, skills and working attacks. Each test loads the scene, sets the
 * player's parts or DNA, and then runs frames so the monster assembles before anything is
 * asserted. Attacks start from buttons pressed through FrameLoop. Their hits are delivered by
 * sending OnTriggerEnter2D to the damage collider with the level's EvoCache as the target. The
 * cache starts at 5 health, so it loses exactly the player's attack.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MoreMountains.CorgiEngine;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MonsterTests : GameTest
{
    [Fact]
    public void PartsFromTheDataAssembleTheMonsterAndTorsoRestrictionsSwapRejectedParts()
    {
        SceneManager.LoadScene(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        player.partCodes = new List<string> { "arm3", "leg2", "ears1", "mouth1", "head1", "tail1", "horns1", "wing0" };
        player.dnaList.Clear();
        // With only "1-0" in the DNA list, every part the torso rejects is replaced from that one
        // DNA, which is where the arm2 below comes from.
        player.dnaList.Add("1-0");
        player.Monster.skinDeco = "decor_scales";
        player.Monster.decoColor = Color.cyan;
        // Half a second of frames lets the scene load and the parts, torso and tilt settle before
        // anything is read.
        Run(0.5f);

        // The medium parts bring the medium torso, which rejects arm3: an arm of the player's DNA takes both arm slots.
        Monster monster = player.Monster;
        Assert.Equal("tM", monster.torso.itemCode);
        // Both arm slots hold arm2 although only arm3 was listed, so the rejected arm was swapped
        // and not left empty.
        Assert.Equal("arm2", monster.parts[BodyPartSlot.FRONT_ARM].itemCode);
        Assert.Equal("arm2", monster.parts[BodyPartSlot.BACK_ARM].itemCode);
        Assert.Equal("leg2", monster.parts[BodyPartSlot.BACK_LEG].itemCode);
        Assert.Equal(13, monster.healthRef.MaximumHealth);
        Assert.Equal(6, monster.attack);
        Weapon slash = monster.parts[BodyPartSlot.FRONT_ARM].weapons["b1_slash"];
        // The slash weapon's grandparent is the arm's own parent, so the weapon sits in the same
        // branch of the hierarchy as the arm.
        Assert.Same(monster.parts[BodyPartSlot.FRONT_ARM].transform.parent, slash.transform.parent.parent);
        Assert.Empty(monster.parts[BodyPartSlot.BACK_ARM].weapons);
        Skeleton head = monster.parts[BodyPartSlot.HEAD].spineAnim.Skeleton;
        // Slots named skin1 take the first skin colour, while decor1 gets both the deco colour and
        // the attachment named by skinDeco.
        Assert.Equal(monster.skinColors[0], head.Slots.First(s => s.Data.Name == "skin1").color);
        Slot decor = head.Slots.First(s => s.Data.Name == "decor1");
        Assert.Equal(Color.cyan, decor.color);
        Assert.Equal("decor_scales", decor.attachment.Name);
        // Biped arms tilt the torso down, and the tilt is done.
        Assert.Equal(300f, monster.torso.transform.localEulerAngles.z, 1);
        // localEulerAngles reports 0..360, so the 300 above is a tilt of 60 degrees the other way;
        // IsBusy false means no tilt is still running.
        Assert.False(monster.torso.IsBusy);

        // The long head brings the long torso, which rejects small legs.
        monster.LoadBodyParts(new List<string> { "arm1", "leg1", "head2" });
        Run(0.5f);
        // Loading new parts onto the built monster chooses the torso again from the new set's
        // sizes.
        Assert.Equal("tL", monster.torso.itemCode);
        // The InRange 1..60 check below accepts only a forward tilt, because a tilt the other way
        // would read close to 360.
        Assert.Equal("leg2", monster.parts[BodyPartSlot.FRONT_LEG].itemCode);
        // Quad arms shorter than the legs tilt the torso forward, toward the ground.
        Assert.InRange(monster.torso.transform.localEulerAngles.z, 1f, 60f);

        // A forced torso wins over the parts' sizes.
        monster.forcedTorsoCode = "tT";
        // The torso is read without running frames, so the forced choice is made inside
        // LoadBodyParts itself.
        monster.LoadBodyParts(new List<string> { "head2" });
        Assert.Equal("tT", monster.torso.itemCode);
    }

    [Fact]
    public void AnArmThatReachesNeitherTheGroundNorTheTorsoIsReplacedByAnotherOfTheDna()
    {
        Load(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        player.AddDna("1-0");
        Monster monster = player.Monster;
        // New legs make the torso tilt again; the claw's skeleton is then one whose ground point lies far below the legs
        // and that has no torso point.
        monster.LoadBodyParts(new List<string> { "leg2" });
        SkeletonAnimation arm = monster.parts[BodyPartSlot.FRONT_ARM].spineAnim;
        // Swapping the skeleton data and reinitializing gives the front arm a skeleton that
        // reaches neither point, without changing its item code.
        arm.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("SkeletonData/arm_long");
        arm.Initialize(true);
        // While the torso tilts again, the arm is found to reach neither the ground nor the torso
        // and is replaced by arm2 from "1-0". The torso still ends with IsBusy false.
        Run(0.5f);
        Assert.Equal("arm2", monster.parts[BodyPartSlot.FRONT_ARM].itemCode);
        Assert.False(monster.torso.IsBusy);
    }

    [Fact]
    public void PartAndSkillDecimalsReadTheSameWhereTheMachineWritesThemWithAComma()
    {
        // The culture is kept so the finally block can restore it; otherwise every later test
        // would format and parse numbers the German way.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as the decimal separator, so these asserts pass only if the part and
        // skill data are read the same whatever the machine's culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Load(Scenes.Level0);
            Player player = EvoManager.Instance.player;
            Assert.Equal((6.5f, 3.5f), (player.Monster.speed, player.Monster.jump));
            // mainSkillData holds objects, so the delay is cast to float before it is compared.
            Assert.Equal(0.1f, (float)player.characterSkill.mainSkillData["delay"]);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SkillsPickTheAttacksAndTheMainAttackHitsWhatIsInItsArea()
    {
        SceneManager.LoadScene(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        player.partCodes = new List<string> { "arm1", "leg1", "ears1", "mouth2", "head1", "tail2", "horns1", "wing1" };
        Run(0.5f);

        CharacterSkill skill = player.characterSkill;
        Assert.Equal("b1_claw", skill.mainSkillData["skillCode"]);
        Assert.Equal("b2_spit", skill.specialSkillData["skillCode"]);
        Assert.Equal(new List<string> { "p_fly" }, skill.passiveSkills);
        // With the p_fly passive, the CharacterJump ability allows 2 jumps.
        Assert.Equal(2, player.GetComponent<CharacterJump>().NumberOfJumps);

        EvoCache cache = Object.FindObjectOfType<EvoCache>();
        Collider2D area = skill.mainWeapon.GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>();
        // Holding Shoot for one 0.05 s run starts the main attack; the button is released before
        // the asserts so the attack does not fire again.
        FrameLoop.SetButton("Shoot", true);
        Run(0.05f);
        FrameLoop.SetButton("Shoot", false);
        Assert.True(area.enabled);
        // The trigger message is sent by hand and not left to physics, so the hit lands while the
        // area is known to be on.
        FrameLoop.SendMessage(area.gameObject, "OnTriggerEnter2D", cache.GetComponent<Collider2D>());
        Assert.Equal(5 - MathUtil.GetPlayerAttack(2), cache.CurrentHealth);
        Run(0.5f);
        // Half a second later the attack has ended and its damage area is off again.
        Assert.False(area.enabled);
    }

    [Theory]
    [InlineData("spit")]
    [InlineData("throwable")]
    [InlineData("homing arc")]
    public void TheSpecialAttacksProjectileFliesAndDamagesWhatItHits(string kind)
    {
        SceneManager.LoadScene(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        player.partCodes = new List<string> { "arm1", "leg1", "ears1", "mouth2", "head1", "tail1", "horns1", "wing0" };
        // Each case builds a different projectile prefab and plugs it into the spit weapon, so one
        // special-attack button tests all three kinds of flight.
        GameObject projectilePrefab = kind == "spit" ? Scenes.SpitProjectilePrefab()
            : kind == "throwable" ? Builders.ThrowableProjectilePrefab() : Builders.HomingArcProjectilePrefab();
        player.GetComponent<CharacterHandlePartWeapon>().spitWeapon = Scenes.ProjectileWeaponPrefab("Spit", projectilePrefab);
        Run(0.5f);

        FrameLoop.SetButton("SpecialAttack", true);
        Run(0.05f);
        FrameLoop.SetButton("SpecialAttack", false);
        // Single fails if the special attack fired anything other than exactly one projectile.
        Projectile projectile = Object.FindObjectsOfType<Projectile>().Single();
        Vector3 start = projectile.transform.position;
        // Spit is checked after 0.3 s and the arcs after 1.5 s, each long enough to travel more
        // than one unit to the right.
        Run(kind == "spit" ? 0.3f : 1.5f);
        Vector3 flown = projectile.transform.position - start;
        Assert.True(flown.x > 1f, kind + " flew " + flown);
        if (kind == "spit")
        {
            Assert.True(flown.y < 0f, "spit bends down: " + flown);
            // Its last step goes along its heading.
            Vector3 before = projectile.transform.position;
            FrameLoop.Step(FrameTime);
            Vector3 step = projectile.transform.position - before;
            Vector3 heading = projectile.transform.right;
            Assert.Equal(heading.y / heading.x, step.y / step.x, 3);
        }
        if (kind == "homing arc")
        {
            // The homing arc ends two units ahead of the player in x, to two decimals.
            Assert.Equal(player.transform.position.x + 2f, projectile.transform.position.x, 2);
        }

        EvoCache cache = Object.FindObjectOfType<EvoCache>();
        // The hit is sent directly, so every kind is checked on its damage no matter where it came
        // down.
        FrameLoop.SendMessage(projectile.gameObject, "OnTriggerEnter2D", cache.GetComponent<Collider2D>());
        Assert.Equal(5 - MathUtil.GetPlayerAttack(1), cache.CurrentHealth);
    }
}
