using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WindowTests : GameTest
{
    static Player Player => EvoManager.Instance.player;
    static EvoUIManager UI => (EvoUIManager)GUIManager.Instance;

    /// <summary>
    /// Walks into the zone and presses interact.
    /// </summary>
    static void Interact<T>() where T : Component
    {
        FrameLoop.SendMessage(Object.FindObjectOfType<T>().gameObject, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Press("Interact");
    }

    static void Press(string button)
    {
        FrameLoop.SetButton(button, true);
        Run(0.05f);
        FrameLoop.SetButton(button, false);
        Run(0.05f);
    }

    static bool Played(AudioClip clip)
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == clip);
    }

    /// <summary>
    /// Opens the shrine with the Woodland DNA owned and picks it for the given part types.
    /// </summary>
    static EvolveWindow OpenShrine(int points, params BodyPartType[] woodland)
    {
        Load(Scenes.Level0);
        Player.AddDna("1-0");
        Player.evolvePoints = points;
        Interact<Shrine>();
        EvolveWindow window = UI.evolveWindow;
        foreach (BodyPartType type in woodland)
        {
            window.NextChoice(window.selectors.FindIndex(s => s.type == type));
        }
        return window;
    }

    [Fact]
    public void TheShrineListsOwnedDnaPerPartAndEvolvesWithEnoughPoints()
    {
        EvolveWindow window = OpenShrine(100);
        EvolvePartSelector legs = window.selectors.Find(s => s.type == BodyPartType.LEG);
        EvolvePartSelector head = window.selectors.Find(s => s.type == BodyPartType.HEAD);
        Assert.True(window.gameObject.activeSelf);
        Assert.Same(window.selectors[0].button.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(new[] { "LEG", "Grassland", "5" }, new[] { legs.partLabel.text, legs.dnaNameLabel.text, legs.dnaCostLabel.text });
        Assert.Equal("40", window.totalCostLabel.text);
        Assert.Equal("100", window.evoPointLabel.text);

        // Woodland has legs but no head: the head's choice wraps back to Grassland.
        window.NextChoice(window.selectors.IndexOf(legs));
        window.NextChoice(window.selectors.IndexOf(head));
        Assert.Equal(new[] { "Woodland", "8" }, new[] { legs.dnaNameLabel.text, legs.dnaCostLabel.text });
        Assert.Equal("Grassland", head.dnaNameLabel.text);
        Assert.Equal("43", window.totalCostLabel.text);

        window.PreviewEvolve();
        Assert.True(Played(UI.progressSfx));
        Run(2.3f);
        Assert.Equal("leg2", Player.Monster.parts[BodyPartSlot.FRONT_LEG].itemCode);
        Assert.Equal("1-0", Player.Monster.parts[BodyPartSlot.BACK_LEG].dnaCode);
        Assert.Equal("head1", Player.Monster.parts[BodyPartSlot.HEAD].itemCode);
        Run(2.8f);
        Assert.True(window.acceptButton.gameObject.activeSelf);

        window.AcceptEvolve();
        Assert.Equal(57, Player.evolvePoints);
        Assert.False(window.gameObject.activeSelf);
        Assert.Contains("leg2", File.ReadAllText(SaveFile(SaveManager.SAVE_FILENAME)));
        Assert.Contains("leg2", Player.Library.partsEquipped);
    }

    [Fact]
    public void RevertingCostsHalfAndBringsTheOldPartsBackAndTooFewPointsOnlyBeeps()
    {
        EvolveWindow window = OpenShrine(100, BodyPartType.LEG, BodyPartType.WING);
        window.PreviewEvolve();
        Run(5.1f);
        Assert.Equal("wing1", Player.Monster.parts[BodyPartSlot.FRONT_WING].itemCode);

        // A cost of 46 takes 23 at once; the old parts and their DNA come back 0.2 s later.
        window.RevertEvolve();
        Assert.Equal(77, Player.evolvePoints);
        Run(0.3f);
        Assert.Equal("leg1", Player.Monster.parts[BodyPartSlot.FRONT_LEG].itemCode);
        Assert.Equal("0-0", Player.Monster.parts[BodyPartSlot.FRONT_LEG].dnaCode);
        Assert.Equal("wing0", Player.Monster.parts[BodyPartSlot.BACK_WING].itemCode);
        Assert.Equal(12, Player.Monster.healthRef.MaximumHealth);
        Assert.True(window.selectorsParent.gameObject.activeSelf);

        Player.evolvePoints = 45;
        window.PreviewEvolve();
        Assert.True(Played(UI.errorSfx));
        Assert.False(Played(UI.progressSfx));
        Assert.True(window.selectorsParent.gameObject.activeSelf);
        Run(2.5f);
        Assert.Equal("leg1", Player.Monster.parts[BodyPartSlot.FRONT_LEG].itemCode);
        Assert.Equal(45, Player.evolvePoints);
    }

    [Fact]
    public void AfterAnEvolutionTheStatPanelRevealsOldAndNewStats()
    {
        EvolveWindow window = OpenShrine(100, BodyPartType.LEG, BodyPartType.EARS, BodyPartType.MOUTH, BodyPartType.WING);
        StatPanel stats = window.statPanel;
        window.PreviewEvolve();
        Run(2.6f);
        Assert.True(stats.gameObject.activeSelf);
        Assert.Equal(0.12f, stats.hpSlider.value, 3);
        Assert.Equal(7, stats.speedFillSlot.Count);
        Assert.Same(stats.speedFillSlot.halfBlock, stats.speedFillSlot.orbs[6].sprite);

        // Stamina (5 to 8) starts rising after its 0.3 s delay, so it is still on its way 0.8 s after the reveal.
        Run(0.7f);
        Assert.InRange(stats.staminaSlider.value, 0.051f, 0.079f);

        Run(1.4f);
        Assert.Equal(0.13f, stats.hpSlider.value, 3);
        Assert.Equal(0.08f, stats.staminaSlider.value, 3);
        Assert.Equal(8, stats.speedFillSlot.Count);
        Assert.Equal(new[] { "+1", "+1.5", "--", "-1" }, new[] { stats.hpChange, stats.speedChange, stats.jumpChange, stats.attackChange }.Select(t => t.text));
        Assert.Equal(Color.red, stats.attackChange.color);
        Assert.Equal(new[] { "Claw Swipe", "Spit", "Flight" }, new[] { stats.mainAtackText, stats.specialAttackText, stats.passiveText }.Select(t => t.text));
    }
}
