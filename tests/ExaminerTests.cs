using System.Collections.Generic;
using DefaultNamespace.Enemies;
using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>The Examiner in Scene3.</summary>
public class ExaminerTests : Play
{
    static ExaminerBoss Examiner => Find<ExaminerBoss>();
    static PlayerHealth Seal => Find<PlayerHealth>();

    // Scene3 from the Load window goes by way of slide 7; the statuses seen on the way are returned.
    HashSet<string> OpenScene3()
    {
        Run("button LoadButton", "button Scene3", "wait 0.5", "press space");
        var seen = new HashSet<string>();
        Until(() => { seen.UnionWith(Screen.Split('\n')); return SceneName == "Scene3" && !Screen.Contains("canvas: LoadingScreen"); }, 3);
        Assert.Equal("Scene3", SceneName);
        return seen;
    }

    // The next hit on the seal, in health points, waiting at most the given seconds.
    float NextHit(float seconds)
    {
        float before = Seal.CurrentHealth;
        Assert.True(Until(() => Seal.CurrentHealth < before, seconds));
        return before - Seal.CurrentHealth;
    }

    // How far the seal walks sideways in half a second.
    float Stride()
    {
        var from = Seal.transform.position;
        Run("hold d", "wait 0.5", "release d");
        return Vector3.Distance(from, Seal.transform.position);
    }

    [Fact]
    public void BurgersHurtColaSlowsBothTogetherHurtMoreAndTheSlamThrowsTheSealBack()
    {
        var seen = OpenScene3();
        foreach (var step in new[] { "Loading the seal...", "Setting up the arena...", "The Examiner awaits..." })
            Assert.Contains("text: " + step, seen);
        Assert.Contains("slider: LoadingSlider = 0.75", seen);
        Assert.Contains("• Defeat the Examiner", Screen);
        Assert.Contains("canvas: Examiner Boss HUD\ntext: THE EXAMINER\nbar: Background 1", Screen);

        Assert.Equal(18f, NextHit(3));
        float stride = Stride();
        Run("wait 3.5");
        Assert.True(Stride() < stride * 0.75f);
        Assert.Equal(27f, NextHit(4));

        // Walk up to his desk; after the wind-up the slam throws the seal far back.
        Run("hold w", "wait 1", "release w");
        float near = Examiner.transform.position.x - Seal.transform.position.x;
        Assert.True(near < 9f);
        Assert.Equal(15f, NextHit(4));
        Run("wait 0.6");
        Assert.True(Examiner.transform.position.x - Seal.transform.position.x > near + 6f);
    }

    [Fact]
    public void HisDefeatShowsVictoryWhoseContinuePlaysTheLastSlidesAndReturnsToTheMenu()
    {
        OpenScene3();
        Examiner.TakeDamage(75f);
        Assert.Contains("bar: Background 0.75", Screen);
        Examiner.TakeDamage(Examiner.MaxHealth);
        Run("wait 0.1");
        Assert.DoesNotContain("canvas: Examiner Boss HUD", Screen);
        Assert.Contains("✓ Defeat the Examiner", Screen);
        Assert.True(Until(() => Screen.Contains("text: The Examiner is defeated!"), 3));

        Run("button Continue", "wait 1");
        Assert.Equal("Game", SceneName);
        Assert.Contains("text: Space / Enter / LMB — next     1/2", Screen);
        Run("press space", "wait 1");
        Assert.Contains("text: Space / Enter / LMB — to menu     2/2", Screen);
        Run("press space");
        Assert.True(Until(() => SceneName == "MainMenu", 2));
    }
}
