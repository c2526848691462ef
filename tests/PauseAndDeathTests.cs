/*
 * Checks in Level1 that both death and pause stop the seal. Attacks are detected by counting
 * PlayerSwing sounds in the log, and movement by reading the seal's position. After death, Enter
 * cannot continue the defeat screen while the pause menu is open, and it restarts the chapter once
 * that menu closes. Pausing must set the time scale to 0 and pause audio. Every way out (Escape,
 * Continue, Main Menu) must restore time, audio and the cursor.
 */
using System.Linq;
using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>The defeat screen and the pause menu, in Level1.</summary>
public class PauseAndDeathTests : Play
{
    /// <summary>
    /// Counts every PlayerSwing sound logged so far; each test expects zero.
    /// </summary>
    int Swings => Log.Count(line => line == "[log] sound: PlayerSwing");

    [Fact]
    public void DeathShowsTheDefeatScreenWhoseContinueStartsTheChapterAgain()
    {
        OpenChapter("Level1");
        var seal = Find<PlayerController>();
        // 100 damage empties the seal's full health and kills it.
        Find<PlayerHealth>().TakeDamage(100f);
        Run("wait 0.1");
        var screen = Screen;
        Assert.Contains("text: Defeat", screen);
        Assert.Contains("text: The seal has fallen. Try again!", screen);
        Assert.Contains("button: Continue [Continue]", screen);
        Assert.Contains("cursor: None, visible", screen);

        // The dead seal neither moves nor swings.
        Run("hold w", "click", "wait 0.5", "release w");
        // The seal starts at the origin, so staying under 0.1 m from it means it did not walk.
        Assert.True(seal.transform.position.magnitude < 0.1f);
        Assert.Equal(0, Swings);

        // Enter does not continue behind the pause menu.
        Run("press escape", "press enter", "wait 1");
        // With the pause menu open, Enter left the defeat screen in place.
        Assert.Contains("The seal has fallen", Screen);
        Assert.Contains("canvas: Pause Menu", Screen);

        // Escape closes the pause menu, and Enter then reloads Level1 with full health and the
        // cursor locked again.
        Run("press escape", "press enter", "wait 1");
        Assert.Equal("Level1", SceneName);
        screen = Screen;
        Assert.DoesNotContain("The seal has fallen", screen);
        Assert.Contains("bar: Health 1", screen);
        Assert.Contains("cursor: Locked, hidden", screen);
        Assert.True(Find<PlayerHealth>().IsAlive);
    }

    [Fact]
    public void EscapePausesAndResumesAsBefore()
    {
        OpenChapter("Level1");
        var seal = Find<PlayerController>();
        Run("press escape");
        var screen = Screen;
        Assert.Contains("text: Paused", screen);
        Assert.Contains("button: Continue [Continue]", screen);
        Assert.Contains("button: Main Menu [Main menu]", screen);
        Assert.Contains("cursor: None, visible", screen);
        // A time scale of 0 and paused audio are how the pause freezes the game.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);

        // Gameplay stands still: no walking, no swing.
        Run("hold w", "click", "wait 0.5", "release w");
        Assert.True(seal.transform.position.magnitude < 0.1f);
        Assert.Equal(0, Swings);

        // Escape again resumes.
        Run("press escape");
        screen = Screen;
        Assert.DoesNotContain("Paused", screen);
        Assert.Contains("cursor: Locked, hidden", screen);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Run("hold w", "wait 0.5", "release w");
        // Half a second of W after resuming carries the seal more than 2 m along negative z.
        Assert.True(seal.transform.position.z < -2f);

        // Two presses in a row are both seen.
        Run("press escape", "press escape");
        // Two presses in one Run pause and then resume, ending unpaused with the cursor locked.
        Assert.DoesNotContain("Paused", Screen);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // So does its Continue button.
        Run("press escape", "button Continue");
        Assert.DoesNotContain("Paused", Screen);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void ThePauseMenusMainMenuButtonLeavesUnfrozen()
    {
        OpenChapter("Level1");
        // Leaving through Main Menu must undo the pause's frozen time and paused audio.
        Run("press escape", "button Main Menu", "wait 1");
        Assert.Equal("MainMenu", SceneName);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.DoesNotContain("Paused", Screen);
        Assert.Contains("cursor: None, visible", Screen);
    }
}
