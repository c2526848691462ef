/*
 * Drives Level1 from the main menu to the victory that loads Level2. It uses the shared Play
 * harness: Run sends scripted input, Until polls frames, and Screen is a text dump with one line
 * per UI element. The main test records every text and slider line while the loading screen is up.
 * It then checks spawns, objectives, the camera offset and the victory chain. The other tests
 * check that a dead seal gets defeat instead of victory and that the panels relabel when the
 * language changes.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace.Enemies;
using DefaultNamespace.Localization;
using DefaultNamespace.Player;
using InitializeScene;
using UnityEngine;
using Xunit;

/// <summary>Level 1 from its loading screen to the victory that leads to Level2.</summary>
public class Level1Tests : Play
{
    [Fact]
    public void Level1LoadsInFourStepsTracksObjectivesAndLeadsToLevel2()
    {
        Run("button LoadButton", "button Level1");
        // Loading frames pass quickly, so every frame's text and slider lines are gathered inside
        // the Until callback; a single read after loading would miss the statuses.
        var seen = new List<string>();
        Assert.True(Until(() =>
        {
            seen.AddRange(Lines().Where(line => line.StartsWith("text: ") || line.StartsWith("slider: ")));
            return SceneName == "Level1" && LoadingScreen.Instance == null;
        }, 2f));
        // IndexOf gives the first appearance of each status, and -1 means it never showed.
        var statuses = new[] { "Loading world...", "Loading player...", "Loading bears...", "Setting up interface...", "Ready!" }
            .Select(status => seen.IndexOf("text: " + status)).ToArray();
        Assert.DoesNotContain(-1, statuses);
        // The indices must rise, which proves the statuses came in this order. The bar check after
        // this strips the 24-character prefix "slider: LoadingSlider = " and skips leading zeros.
        // Only the non-zero fill values are compared, in order of first appearance.
        Assert.Equal(statuses.OrderBy(index => index), statuses);
        // The loader's step and Level1's four fill the bar.
        Assert.Equal(new[] { "0.2", "0.4", "0.6", "0.8", "1" },
            seen.Where(line => line.StartsWith("slider: LoadingSlider = ")).Select(line => line.Substring(24)).Distinct().SkipWhile(value => value == "0"));

        // A fresh dump is taken after loading; spawned objects show as "object: name (x, y, z)"
        // lines.
        var screen = Lines();
        Assert.Contains(screen, line => line.StartsWith("object: MINI(Clone)"));
        Assert.Contains("object: Healing Pickup (4.0, 0.5, 0.0)", screen);
        // Two bears on two of the three spawn points.
        var bears = screen.Where(line => line.StartsWith("object: Bear(Clone) ")).Select(line => line.Substring(20)).ToArray();
        // Substring(20) removed the 20-character prefix "object: Bear(Clone) ", leaving only the
        // position. Two distinct positions mean the two bears stand on separate spawn points.
        Assert.Equal(2, bears.Distinct().Count());
        Assert.All(bears, at => Assert.Contains(at, new[] { "(-3.0, 0.0, -28.0)", "(3.0, 0.0, -28.0)", "(0.0, 0.0, -32.0)" }));
        Assert.Contains("object: BearBoss(Clone) (0.0, 0.0, -120.0)", screen);
        Assert.DoesNotContain(screen, line => line.StartsWith("object: BossDoor"));
        Assert.Contains("OBJECTIVES\n• Defeat the bears", Screen);
        Assert.Contains("text: CONTROLS", screen);

        // Only the non-boss bears die here, so the first objective ticks while the chieftain's
        // objectives stay open.
        foreach (var bear in StartingBears()) bear.TakeDamage(1000f);
        Run("wait 0.1");
        Assert.Contains("✓ Defeat the bears\n• Find the chieftain", Screen);

        // The seal runs (W twice) to the chieftain, whose encounter starts the last objective.
        var seal = Find<PlayerController>().transform;
        Run("press w", "hold w");
        // A press followed by a hold of W carries the seal along negative z. Passing z = -86
        // within 15 s brings it to the chieftain.
        Assert.True(Until(() => seal.position.z < -86f, 15f));
        Run("release w", "wait 0.1");
        // The mini seal's camera follows 5.5 m behind it, looking at a point 1.35 m up.
        var camera = Camera.main.transform.position - seal.position;
        // The offset is compared with a 0.1 m tolerance and printed if the assert fails.
        Assert.True(Vector3.Distance(new Vector3(0f, 1.35f, 5.5f), camera) < 0.1f, camera.ToString());
        Assert.Contains("✓ Find the chieftain\n• Defeat the chieftain", Screen);

        // Falling during its first summoning roar, the chieftain brings no bear.
        Find<BearBossEncounter>().GetComponent<BearEnemy>().TakeDamage(1000f);
        // After 1.4 s all three objectives are ticked but Victory must not show yet. The extra 0.2
        // s lets it appear, and by then no bear may be alive, which proves none was summoned.
        Run("wait 1.4");
        Assert.Contains("✓ Defeat the bears\n✓ Find the chieftain\n✓ Defeat the chieftain", Screen);
        Assert.DoesNotContain("text: Victory!", Screen);
        Run("wait 0.2");
        Assert.DoesNotContain(FindAll<BearEnemy>(), bear => bear.IsAlive);
        Assert.Contains("text: Victory!", Lines());
        Assert.Contains("text: The bears are defeated. The orca awaits!", Lines());

        // Continue on the victory screen loads Level2 within a second.
        Run("button Continue", "wait 1");
        Assert.Equal("Level2", SceneName);
    }

    [Fact]
    public void AFallenSealGetsNoVictory()
    {
        OpenChapter("Level1");
        // Every bear dies first, the boss included, yet the seal's death still wins: after 2 s
        // Defeat shows and Victory does not.
        foreach (var bear in FindAll<BearEnemy>()) bear.TakeDamage(1000f);
        Find<PlayerHealth>().Kill();
        Run("wait 2");
        Assert.Contains("text: Defeat", Lines());
        Assert.DoesNotContain("text: Victory!", Lines());
    }

    [Fact]
    public void ControlsAndObjectivesFollowTheLanguage()
    {
        // Russian is chosen in the main menu's settings before the level opens, so the choice must
        // carry into the level's panels.
        Run("button SettingButton", "button Russian", "button Close");
        OpenChapter("Level1");
        Assert.Contains("text: УПРАВЛЕНИЕ\ntext: WASD\ntext: Ходьба\ntext: Мышь\ntext: Камера", Screen);
        Assert.Contains("ЦЕЛИ\n• Победить медведей", Screen);

        // No control in the level changes the language; the panels follow a change all the same.
        LocalizationManager.SetLanguage("en_US");
        // One short wait after the change lets both panels relabel to English.
        Run("wait 0.1");
        Assert.Contains("text: CONTROLS\ntext: WASD\ntext: Move\ntext: Mouse\ntext: Camera", Screen);
        Assert.Contains("OBJECTIVES\n• Defeat the bears", Screen);
    }

    /// <summary>
    /// The boss is told apart by its BearBossEncounter component, so only the ordinary bears are
    /// returned.
    /// </summary>
    static BearEnemy[] StartingBears() => FindAll<BearEnemy>().Where(bear => bear.GetComponent<BearBossEncounter>() == null).ToArray();

    /// <summary>
    /// Splitting the dump allows exact per-line matches, while Screen itself is searched as one
    /// string for multi-line fragments.
    /// </summary>
    static string[] Lines() => Screen.Split('\n');
}
