/*
 * Runs Level0's monsters and devices, plus a few built in code, through the frame loop and checks
 * the flying shooter and hopper attacks, MonsterWalker's walks, the launch plant, the pressure
 * plate, the wind vent, random enemy setup, the player's torso tilt and Spine animations driven by
 * Animator states. Touch and Interact here differ from the base helpers. Touch sends any trigger
 * message to the object of a given component. Interact holds the button for only 0.03 s and steps
 * no frames after the release.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class MechanicsTests : GameTest
{
    Player player;

    void LoadLevel()
    {
        Load(Scenes.Level0);
        player = EvoManager.Instance.player;
    }

    static T Find<T>(string name) where T : Component
    {
        // Takes the first component of type T found whose object has this name. First throws if
        // there is none.
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    void Touch(Component zone, string message = "OnTriggerEnter2D")
    {
        FrameLoop.SendMessage(zone.gameObject, message, player.GetComponent<Collider2D>());
    }

    void Interact()
    {
        // The button is down for two frames. The release frame is not stepped here, so the test's
        // next Run is the first to see it.
        FrameLoop.SetButton("Interact", true);
        Run(0.03f);
        FrameLoop.SetButton("Interact", false);
    }

    [Fact]
    public void TheFlyingShooterTurnsToThePlayerBitesTwiceThenPatrolsOn()
    {
        LoadLevel();
        Monster flyer = Find<Monster>("FlyShooter");
        int ends = 0;
        flyer.GetComponent<SingleAttack>().OnEnd.AddListener(() => ends++);
        Collider2D area = flyer.weaponRef.GetActiveWeapons().First().GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>();

        // Three units to the flyer's left puts the player in its reach, and the flyer must then
        // face left.
        player.transform.position = flyer.transform.position + new Vector3(-3, 0, 0);
        int bites = 0;
        bool wasOn = false;
        // Counts rising edges of the bite collider: each frame on which it is enabled after being
        // disabled counts as one bite, so a bite that stays on across frames counts once.
        for (float t = 0; t < 2f; t += FrameTime)
        {
            FrameLoop.Step(FrameTime);
            bites += area.enabled && !wasOn ? 1 : 0;
            wasOn = area.enabled;
        }
        Assert.False(flyer.CharacterRef.IsFacingRight);
        Assert.Equal(2, bites);
        // Two bites make up one attack, so OnEnd fires once. A nonzero speed afterwards shows the
        // patrol has resumed.
        Assert.Equal(1, ends);
        Assert.NotEqual(Vector2.zero, flyer.ControllerRef.Speed);
    }

    [Fact]
    public void TheHopperHopsWhenThePlayerComesNearAndEndsWhenTheDashIsOver()
    {
        LoadLevel();
        Monster hopper = Find<Monster>("Hopper");
        int ends = 0;
        hopper.GetComponent<HopAttack>().OnEnd.AddListener(() => ends++);
        player.transform.position = hopper.transform.position + new Vector3(-3, 0, 0);
        float startX = hopper.transform.position.x;

        // Within 0.05 s of the player coming within 3 units, the hopper is dashing and has not yet
        // ended.
        Run(0.05f);
        Assert.Equal(CharacterStates.MovementStates.Dashing, hopper.CharacterRef.MovementState.CurrentState);
        Assert.Equal(0, ends);
        // Steps until the dash state ends. The hopper must then be above the ground and at least 3
        // units from its start, and OnEnd fires one frame later rather than on the frame the dash
        // stops.
        while (hopper.CharacterRef.MovementState.CurrentState == CharacterStates.MovementStates.Dashing)
        {
            FrameLoop.Step(FrameTime);
        }
        Assert.True(hopper.transform.position.y > 0);
        Assert.True(Mathf.Abs(hopper.transform.position.x - startX) >= 3);
        FrameLoop.Step(FrameTime);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void WalkToPosWalksTheMonsterThereStopsAndCallsBackOnce()
    {
        MonsterWalker walker = null;
        Builders.LoadLevel(() => walker = Builders.Enemy("Walker", new Vector3(-5, 0, 0)).gameObject.AddComponent<MonsterWalker>());
        Run(0.1f);
        int calls = 0;
        // The walk goes from x = -5 to -2. After 1 s the callback has run once and the walker has
        // stopped at the target or up to 0.2 past it.
        walker.WalkToPos(new Vector3(-2, 0, 0), () => calls++);
        Run(1f);
        Assert.Equal(1, calls);
        Assert.InRange(walker.transform.position.x, -2f, -1.8f);
        Assert.Equal(0, walker.GetComponent<CorgiController>().Speed.x);

        // A walk that the callback starts goes on.
        walker.WalkToPos(new Vector3(0, 0, 0), () => walker.WalkToPos(new Vector3(-3, 0, 0), () => calls++));
        // The walk to 0 counts nothing itself; its callback starts a walk back to -3 that adds the
        // second call and ends within 0.2 of -3.
        Run(2f);
        Assert.Equal(2, calls);
        Assert.InRange(walker.transform.position.x, -3.2f, -2.8f);
    }

    [Fact]
    public void TheLaunchPlantNeedsItsPartThenHidesThePlayerAndShootsItOut()
    {
        LoadLevel();
        MonsterShooter plant = Find<MonsterShooter>("LaunchPlant");
        EvoUIManager ui = Object.FindObjectOfType<EvoUIManager>();
        Touch(plant);
        // Without the part, interacting only shows the notice: the player stays visible and input
        // remains on.
        Interact();
        Assert.True(ui.notifWindow.activeSelf);
        Assert.Equal("This plant needs a special part.", ui.notifText.text);
        Run(0.5f);
        Assert.True(player.gameObject.activeSelf);
        Assert.True(InputManager.Instance.InputDetectionActive);

        // Slot index 3 gets mouth2 and RefreshParts applies it. Interacting then turns input off
        // and hides the player within 0.3 s. 1.3 s later the player is back in the normal
        // condition, input is on and the shooter is shown.
        player.partCodes[3] = "mouth2";
        player.RefreshParts();
        Interact();
        Assert.False(InputManager.Instance.InputDetectionActive);
        Run(0.3f);
        Assert.False(player.gameObject.activeSelf);
        Run(1.3f);
        Assert.True(player.gameObject.activeSelf);
        Assert.True(InputManager.Instance.InputDetectionActive);
        Assert.Equal(CharacterStates.CharacterConditions.Normal, player.Monster.CharacterRef.ConditionState.CurrentState);
        Assert.True(plant.shooter.gameObject.activeSelf);
        Touch(plant.shooter);
        // Touching the shooter sets the vertical speed to exactly 25, and the shooter turns off
        // within a second.
        Assert.Equal(25, player.Monster.ControllerRef.Speed.y);
        Run(1f);
        Assert.False(plant.shooter.gameObject.activeSelf);
    }

    [Fact]
    public void StandingOnThePlatePressesItAndCountsItsWallsDown()
    {
        LoadLevel();
        PlatformButton plate = Find<PlatformButton>("PressurePlate");
        Touch(plate);
        // After 1.1 s the plate and its parent have sunk to y = 1.5 and the collider is off. The
        // first counter is off, dust stands at (-24, 3) and the second counter has reached 1.
        Run(1.1f);
        Assert.Equal(1.5f, plate.transform.parent.position.y, 3);
        Assert.Equal(1.5f, plate.transform.position.y, 3);
        Assert.True(plate.pressed);
        Assert.Equal(plate.pressedColor, plate.buttonSprite.color);
        Assert.False(plate.GetComponent<Collider2D>().enabled);
        Assert.False(plate.targetCounters[0].gameObject.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Dust") && t.position == new Vector3(-24, 3, 0));
        Assert.True(plate.targetCounters[1].gameObject.activeSelf);
        Assert.Equal(1, plate.targetCounters[1].count);
    }

    [Fact]
    public void LeavingThePlateMidPressRaisesItAgainAndCountsNothing()
    {
        LoadLevel();
        PlatformButton plate = Find<PlatformButton>("PressurePlate");
        Touch(plate);
        Run(0.5f);
        // Exiting after 0.5 s, before the press completes, returns the parent to y = 2 and leaves
        // the first counter's count at 1.
        Touch(plate, "OnTriggerExit2D");
        Run(1.5f);
        Assert.Equal(2f, plate.transform.parent.position.y, 3);
        Assert.False(plate.pressed);
        Assert.Equal(plate.normalColor, plate.buttonSprite.color);
        Assert.Equal(1, plate.targetCounters[0].count);
    }

    [Fact]
    public void TheWindVentPushesThePlayerButNotAnEnemy()
    {
        LoadLevel();
        ControllerPusher vent = Find<ControllerPusher>("WindVent");
        Vector2 before = player.Monster.ControllerRef.Speed;
        Touch(vent);
        // The vent adds (10, 5) to the player's current speed instead of replacing it.
        Assert.Equal(before + new Vector2(10, 5), player.Monster.ControllerRef.Speed);

        Monster hopper = Find<Monster>("Hopper");
        before = hopper.ControllerRef.Speed;
        // The same trigger with the hopper's collider leaves its speed as it was.
        FrameLoop.SendMessage(vent.gameObject, "OnTriggerEnter2D", hopper.GetComponent<Collider2D>());
        Assert.Equal(before, hopper.ControllerRef.Speed);
    }

    [Fact]
    public void TheRandomFlyerGetsItsAllowedPartsSkillStatsAndPatrolBetweenItsWalls()
    {
        LoadLevel();
        Monster flyer = Find<Monster>("FlyShooter");
        // The random setup has finished by the time the level loads. The allowed parts put mouth2
        // and wing1 in place, the front arm is not arm3 and every slot has a code.
        Assert.True(flyer.GetComponent<Enemy>().initialized);
        Assert.Equal("mouth2", flyer.parts[BodyPartSlot.MOUTH].itemCode);
        Assert.Equal("wing1", flyer.parts[BodyPartSlot.FRONT_WING].itemCode);
        Assert.NotEqual("arm3", flyer.parts[BodyPartSlot.FRONT_ARM].itemCode);
        Assert.All(flyer.parts.Values, part => Assert.False(string.IsNullOrEmpty(part.itemCode)));
        // The resulting setup has one weapon named b1_bite, 6 maximum health and an attack of 2.
        // The wing plays run at time scale 2 while the head idles.
        Assert.Equal("b1_bite", flyer.weaponRef.GetActiveWeapons().Single().name);
        Assert.Equal(6, flyer.healthRef.MaximumHealth);
        Assert.Equal(2, flyer.attack);
        Assert.Equal(1, flyer.decoColor.a);
        Assert.Equal("run", flyer.parts[BodyPartSlot.FRONT_WING].spineAnim.AnimationName);
        Assert.Equal(2, flyer.parts[BodyPartSlot.FRONT_WING].spineAnim.state.GetCurrent(0).TimeScale);
        Assert.Equal("idle", flyer.parts[BodyPartSlot.HEAD].spineAnim.AnimationName);

        // The walls stand 9 units from the flyer's sides.
        EnemyAIFlyShoot ai = flyer.GetComponent<EnemyAIFlyShoot>();
        // offsetPos1 lies to the left within 9 units and 2 to 5 units up, and offsetPos2 lies to
        // the right within 9 units.
        Assert.InRange(ai.offsetPos1.x, -9f, 0f);
        Assert.InRange(ai.offsetPos1.y, 2f, 5f);
        Assert.InRange(ai.offsetPos2.x, 0f, 9f);
    }

    [Fact]
    public void TheTorsoTiltBringsTheArmDownToTheGroundAndGivesUpOnAnArmThatNeverReaches()
    {
        LoadLevel();
        TorsoTilt tilt = player.GetComponent<TorsoTilt>();
        var arm = tilt.goArm.GetComponent<SkeletonAnimation>();
        // Pressing T tilts the torso between 1 and 60 degrees until the arm's GroundTouch bone is
        // within 0.015 of the leg's y. Because the arm reached, ReplaceArm stays false.
        PressKey(KeyCode.T);
        Run(0.5f);
        Assert.False(tilt.ReplaceArm);
        Assert.False(tilt.IsBusy);
        Assert.InRange(tilt.goTorso.transform.localEulerAngles.z, 1f, 60f);
        Assert.InRange(arm.Skeleton.FindBone("GroundTouch").GetWorldPosition(arm.transform).y - tilt.goLeg.transform.position.y, -0.015f, 0.015f);

        // An arm whose ground point is far below the legs: the torso tilts back 60 degrees, the point stays under the ground,
        // and the arm is given up.
        arm.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("SkeletonData/arm_long");
        // Initialize(true) rebuilds the skeleton from the swapped data asset.
        arm.Initialize(true);
        int calls = 0;
        tilt.InvokeTilt(() => calls++);
        Run(0.3f);
        Assert.True(tilt.IsBusy);
        // localEulerAngles stays between 0 and 360, so a backward tilt reads as 300 to 355 rather
        // than a negative angle. After 1.5 s more the torso is back at 0, ReplaceArm is set and
        // the callback has run once.
        Assert.InRange(tilt.goTorso.transform.localEulerAngles.z, 300f, 355f);
        Run(1.5f);
        Assert.True(tilt.ReplaceArm);
        Assert.False(tilt.IsBusy);
        Assert.Equal(0, tilt.goTorso.transform.localEulerAngles.z);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void AnimatorStatesPlayTheListedPartAnimationsAndTheBatchSkipsARepeat()
    {
        LoadLevel();
        // No frame is stepped after Play; the assertions expect the state's part animations to be
        // set already.
        player.GetComponent<Animator>().Play("Attack");
        Assert.Equal("attack", player.Monster.parts[BodyPartSlot.FRONT_ARM].spineAnim.AnimationName);
        // Listed parts play their own animation at the given speed, such as the front arm's attack
        // at 2, while unlisted parts keep idle.
        Assert.Equal(2, player.Monster.parts[BodyPartSlot.FRONT_ARM].spineAnim.state.GetCurrent(0).TimeScale);
        Assert.Equal("idle", player.Monster.parts[BodyPartSlot.HEAD].spineAnim.AnimationName);
        Assert.Equal("idle", player.Monster.torso.spineAnim.AnimationName);

        BatchSkeletonAnimation cloud = Find<BatchSkeletonAnimation>("SporeCloud");
        cloud.GetComponent<Animator>().Play("Burst");
        Spine.TrackEntry burst = cloud.anims[0].state.GetCurrent(0);
        Assert.Equal("shoot", burst.Animation.Name);
        Assert.Equal(2, burst.TimeScale);
        // The batch's second animation has no animation name, so only the first was set.
        Assert.Null(cloud.anims[1].AnimationName);
        // Playing Burst again must leave the same TrackEntry in place, so a repeat does not
        // restart the animation.
        cloud.GetComponent<Animator>().Play("Burst");
        Assert.Same(burst, cloud.anims[0].state.GetCurrent(0));
    }

    [Fact]
    public void ThePreviewCopiesThePlayersPartSkeletonsAndSkinColours()
    {
        LoadLevel();
        SpineUIHandler preview = Find<SpineUIHandler>("PlayerPreview");
        // The preview must reuse the player's SkeletonDataAsset objects, checked by reference,
        // copy skin colour 0 into the skin1 slot and have a BoneFollowerGraphic bound to a bone.
        preview.CopyPlayerSpineAnim(player);
        Assert.Same(player.Monster.parts[BodyPartSlot.FRONT_ARM].spineAnim.SkeletonDataAsset, preview.spineAnims[0].skeletonDataAsset);
        Assert.Same(player.Monster.torso.spineAnim.SkeletonDataAsset, preview.torsoSpineAnim.skeletonDataAsset);
        Assert.Equal(player.Monster.skinColors[0], preview.spineAnims[1].Skeleton.Slots.First(s => s.Data.Name == "skin1").color);
        Assert.NotNull(preview.torsoSpineAnim.GetComponentInChildren<BoneFollowerGraphic>().bone);
    }
}
