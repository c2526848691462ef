/*
 * Tests GameResultScreen through the localized victory after Level1 and through one result
 * replacing another. The first test checks that the seal is held and that Enter continues to
 * Level2. The second checks that only the newest callback runs, and only once, while the orca
 * stays frozen.
 */
using System.Linq;
using DefaultNamespace.Enemies;
using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>The result screen.</summary>
public class ResultScreenTests : Play
{
    [Fact]
    public void VictoryHoldsTheSealAndEnterGoesOn()
    {
        // Russian is chosen first, so the victory texts are localized, while the button's object
        // name stays Continue.
        Run("button SettingButton", "button Russian", "button Close");
        OpenChapter("Level1");
        foreach (var bear in FindAll<BearEnemy>()) bear.TakeDamage(1000f);
        // Killing every bear, the boss included, brings the victory screen within 1.6 s.
        Run("wait 1.6");
        var screen = Lines();
        Assert.Contains("cursor: None, visible", screen);
        Assert.Contains("text: Победа!", screen);
        Assert.Contains("text: Медведи побеждены. Впереди касатка!", screen);
        Assert.Contains("button: Continue [Продолжить]", screen);
        Assert.Contains("text: Enter — продолжить", screen);

        var seal = Find<PlayerController>().transform;
        var stats = seal.GetComponent<PlayerStats>();
        var at = seal.position;
        // Walking and clicking must not move the seal, spend stamina or play a swing.
        Run("hold w", "wait 0.5", "release w", "click", "wait 0.5");
        Assert.Equal(at, seal.position);
        Assert.Equal(stats.MaxStamina, stats.CurrentStamina);
        Assert.DoesNotContain("[log] sound: PlayerSwing", Log);

        Run("press enter");
        // Enter hides the screen at once, and the scene change follows within a second.
        Assert.False(GameResultScreen.IsVisible);
        Run("wait 1");
        Assert.Equal("Level2", SceneName);
    }

    [Fact]
    public void OnlyTheNewestResultContinuesOnceAndTheOrcaWaits()
    {
        OpenChapter("Level2");
        var orca = Find<OrcaBoss>().transform;
        int first = 0, second = 0;
        // ShowVictory takes the callback, the Russian text and the English text. The second call
        // replaces the first, so only one canvas shows, with Second.
        GameResultScreen.ShowVictory(() => first++, "Первая", "First");
        GameResultScreen.ShowVictory(() => second++, "Вторая", "Second");
        Run("wait 0.1");
        Assert.Single(Lines(), line => line == "canvas: Result Screen");
        Assert.Contains("text: Second", Lines());

        var at = orca.position;
        Run("wait 1");
        Assert.Equal(at, orca.position);

        // Enter continues once, and the direct Continue call after it adds nothing: second runs
        // once and first never runs.
        Run("press enter");
        GameResultScreen.Continue();
        Assert.Equal((0, 1), (first, second));
        Assert.DoesNotContain("canvas: Result Screen", Lines());
        Run("wait 0.2");
        Assert.NotEqual(at, orca.position);
    }

    static string[] Lines() => Screen.Split('\n');
}
