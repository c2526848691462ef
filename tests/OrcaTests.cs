/*
 * Tests the Level2 orca through its boss components, the seal's health and the Screen dump. Banner
 * reads the battle dialogue canvas, and Ring is the LineRenderer that outlines the area strike.
 * Orca, Seal and Ring look their objects up again on each use. The tests check loading, the chase
 * and the order of strikes, dodging, dialogue cooldown and variety, death and the office load that
 * follows, freezing under pause or a result screen, and clip lookup by name.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace.Enemies;
using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>The orca in Level2.</summary>
public class OrcaTests : Play
{
    static OrcaBoss Orca => Find<OrcaBoss>();
    static PlayerHealth Seal => Find<PlayerHealth>();
    /// <summary>
    /// The object is found by its GameObject name on every access.
    /// </summary>
    static LineRenderer Ring => GameObject.Find("Orca Area Warning").GetComponent<LineRenderer>();

    // The line under the banner's speaker, or null while no banner shows.
    static string Banner()
    {
        var lines = Screen.Split('\n');
        int at = System.Array.IndexOf(lines, "canvas: Battle Dialogue");
        // A banner counts only when the line after the canvas header is the ORCA speaker and one
        // more line follows; otherwise the result is null.
        return at >= 0 && at + 2 < lines.Length && lines[at + 1] == "text: ORCA" ? lines[at + 2] : null;
    }

    [Fact]
    public void Level2LoadsAndTheOrcaChasesWarnsAndStrikes()
    {
        Run("button LoadButton", "button Level2");
        var seen = new HashSet<string>();
        // Loading statuses pass quickly, so every frame's lines are gathered into a set while
        // polling.
        Until(() => { seen.UnionWith(Screen.Split('\n')); return SceneName == "Level2" && !Screen.Contains("canvas: LoadingScreen"); }, 2);
        foreach (var step in new[] { "Loading the seal...", "Setting up camera...", "Waking the orca..." })
            Assert.Contains("text: " + step, seen);
        // Level2 has three steps plus the load, so the bar moves in quarters and 0.75 must appear.
        Assert.Contains("slider: LoadingSlider = 0.75", seen);
        Assert.Contains("• Find and defeat the orca", Screen);
        Assert.Contains("canvas: Orca Boss HUD\ntext: ORCA\nbar: Background 1", Screen);

        // Standing still: it closes in, strikes the area twice (each after its ring), then tail-strikes in front.
        float start = Vector3.Distance(Orca.transform.position, Seal.transform.position);
        Run("wait 0.5");
        Assert.True(Vector3.Distance(Orca.transform.position, Seal.transform.position) < start - 4f);
        var hits = new List<string>();
        bool ring = false;
        float health = Seal.CurrentHealth;
        string line = null;
        Until(() =>
        {
            // The ring can show and vanish between hits, so it is latched with |= and cleared
            // after each hit. A hit is tagged "after ring" only if a ring showed since the
            // previous hit.
            ring |= Ring.enabled;
            // The first banner seen is kept, and later frames do not replace it.
            line ??= Banner();
            // Each health drop is recorded as its size: 28 and 28 after rings, then 22 without
            // one. That leaves 100 - 78 = 22, which the health bar shows as 0.22.
            if (Seal.CurrentHealth < health) { hits.Add(health - Seal.CurrentHealth + (ring ? " after ring" : "")); ring = false; }
            health = Seal.CurrentHealth;
            return hits.Count == 3;
        }, 9);
        Assert.Equal(new[] { "28 after ring", "28 after ring", "22" }, hits);
        Assert.False(Ring.enabled);
        Assert.NotNull(line);
        Assert.Contains("bar: Health 0.22", Screen);
    }

    [Fact]
    public void MovingAwayFromTheLockedPointAvoidsTheAreaStrike()
    {
        OpenChapter("Level2");
        Assert.True(Until(() => Ring.enabled, 2));
        // Holding D with a leftShift press moves the seal sideways off the locked point during the
        // warning, so its health stays at 100.
        Run("hold d", "press leftShift", "wait 1", "release d");
        Assert.Equal(100f, Seal.CurrentHealth);
        Assert.False(Ring.enabled);
    }

    [Fact]
    public void ItsLinesShareTheBannerCooldownNeverRepeatAndStopWhenItDies()
    {
        OpenChapter("Level2");
        Assert.True(Until(() => Banner() != null, 3));
        var lines = new List<string> { Banner() };
        // Showing a line plays the Dialogue Signal sound.
        Assert.Contains("[log] sound: Dialogue Signal", Log);
        // Right after a line, TryShow is refused and the banner text does not change.
        Assert.False(OrcaBattleDialogue.TryShow(Orca));
        Assert.Equal(lines[0], Banner());

        for (int i = 0; i < 5; i++)
        {
            // After each 6.6 s wait TryShow succeeds again, and no line may equal the one before
            // it.
            Run("wait 6.6");
            Assert.True(OrcaBattleDialogue.TryShow(Orca));
            lines.Add(Banner());
        }
        for (int i = 1; i < lines.Count; i++) Assert.NotEqual(lines[i - 1], lines[i]);

        Run("wait 6.6");
        var orca = Orca;
        // Once the orca has died, TryShow fails and no further signal sound is logged.
        orca.TakeDamage(orca.MaxHealth);
        int blips = Log.Count(l => l == "[log] sound: Dialogue Signal");
        Assert.False(OrcaBattleDialogue.TryShow(orca));
        Assert.Equal(blips, Log.Count(l => l == "[log] sound: Dialogue Signal"));
    }

    [Fact]
    public void ItsDeathTicksTheObjectiveAndAfterItsDeathClipLoadsTheOffice()
    {
        OpenChapter("Level2");
        // Partial damage shows on the boss HUD bar before the killing blow.
        Orca.TakeDamage(80f);
        Assert.Contains("bar: Background 0.75", Screen);
        Orca.TakeDamage(Orca.MaxHealth);
        Run("wait 0.1");
        Assert.DoesNotContain("canvas: Orca Boss HUD", Screen);
        Assert.Contains("✓ Find and defeat the orca", Screen);
        // The Animator on the object named Kasatk must be in the kill state right after death.
        Assert.Equal("kill", GameObject.Find("Kasatk").GetComponent<Animator>().CurrentState);
        // For 1.8 s the scene stays Level2 while the death clip plays, and the office then loads
        // within 2 s more.
        Run("wait 1.8");
        Assert.Equal("Level2", SceneName);
        Assert.True(Until(() => SceneName == "LowPolyOfficeProps_LiteScene", 2));
    }

    [Fact]
    public void ItStandsStillWhilePausedOrWhileAResultScreenShows()
    {
        OpenChapter("Level2");
        var at = Orca.transform.position;
        // Paused for 1 s, the orca does not move; 0.1 s after resuming it does.
        Run("press escape", "wait 1");
        Assert.Equal(at, Orca.transform.position);
        Run("press escape", "wait 0.1");
        Assert.NotEqual(at, Orca.transform.position);

        // A victory with no callback and empty texts is enough to freeze the orca: 2 s later it
        // has not moved and has not hurt the seal.
        GameResultScreen.ShowVictory(null, "", "");
        at = Orca.transform.position;
        Run("wait 2");
        Assert.Equal(at, Orca.transform.position);
        Assert.Equal(100f, Seal.CurrentHealth);
    }

    [Fact]
    public void ItsAnimationPlayerFindsClipsByNameAndWarnsOfAMissingOne()
    {
        OpenChapter("Level2");
        Run("press escape");
        var player = Find<OrcaAnimationPlayer>();
        // The name match ignores case, so "hit" plays the Hit state, and Play returns 1 for it.
        Assert.Equal(1f, player.Play("hit", loop: false));
        Assert.Equal("Hit", GameObject.Find("Kasatk").GetComponent<Animator>().CurrentState);
        // An unknown name returns 0, logs a warning and leaves the current state as it was.
        Assert.Equal(0f, player.Play("Swim"));
        Assert.Contains("[warning] Orca animation was not found: Swim", Log);
        Assert.Equal("Hit", GameObject.Find("Kasatk").GetComponent<Animator>().CurrentState);
    }
}
