/*
 * Checks two level systems: zones that switch monsters and other zones on and off when the player
 * enters them, and the camera's look-down while the vertical axis is held. The zone test builds
 * its level in code. The camera test loads Level0 and narrows the camera bounds first.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void EnteringAZoneTurnsItsLivingMonstersOnAndThePreviousZonesOff()
    {
        Monster first = null, second = null, dead = null;
        ObjectEnableZone start = null, next = null;
        Builders.LoadLevel(() =>
        {
            first = Builders.Enemy("First", new Vector3(5, 0, 0));
            second = Builders.Enemy("Second", new Vector3(15, 0, 0));
            dead = Builders.Enemy("Dead", new Vector3(16, 0, 0));
            start = new GameObject("StartZone").AddComponent<ObjectEnableZone>();
            start.initialEnableZone = true;
            start.enableMonsters = new List<Monster> { first };
            next = new GameObject("NextZone").AddComponent<ObjectEnableZone>();
            next.enableMonsters = new List<Monster> { second, dead };
        });
        // After 0.1 s only the initial zone's monster is on, and that zone has turned itself off.
        Run(0.1f);
        Assert.True(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);
        Assert.False(start.gameObject.activeSelf);

        // Setting health to 0 makes dead a dead monster before the entry, so the zone must leave
        // it off while it turns second on.
        dead.healthRef.CurrentHealth = 0;
        // Entering next turns off the previous zone's monster, brings the start zone back on and
        // turns next itself off.
        FrameLoop.SendMessage(next.gameObject, "OnTriggerEnter2D", EvoManager.Instance.player.GetComponent<Collider2D>());
        Assert.False(first.gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
        Assert.False(dead.gameObject.activeSelf);
        Assert.True(start.gameObject.activeSelf);
        Assert.False(next.gameObject.activeSelf);
    }

    [Fact]
    public void HoldingDownLooksDownWithinTheCameraBoundsAndLettingGoComesBack()
    {
        Load(Scenes.Level0);
        Camera camera = Object.FindObjectOfType<Camera>();
        EvoCameraController controller = camera.GetComponent<EvoCameraController>();
        // The view may not show below -12: with an orthographic size of 5 the camera stops at -7.
        controller.levelMin = new Vector2(-50, -12);

        FrameLoop.SetAxis("Vertical", -1);
        // After 0.4 s the camera is still at y = 1 but its controller is off, so the look-down has
        // taken over. Over 1.5 s more the camera reaches -7, the floor set by the bounds. Letting
        // go returns it to 1 and turns the controller back on.
        Run(0.4f);
        Assert.Equal(1, camera.transform.position.y, 3);
        Assert.False(controller.enabled);
        Run(1.5f);
        Assert.Equal(-7, camera.transform.position.y, 3);

        FrameLoop.SetAxis("Vertical", 0);
        Run(0.5f);
        Assert.Equal(1, camera.transform.position.y, 3);
        Assert.True(controller.enabled);
    }
}
