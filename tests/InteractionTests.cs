using System.Collections.Generic;
using System.Linq;
using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>The healing pickup (4 m to the seal's left on screen in Level1), hazards and sound zones.</summary>
public class InteractionTests : Play
{
    [Fact]
    public void AHurtSealNearThePickupHealsWithE()
    {
        OpenChapter("Level1");
        var health = Find<PlayerHealth>();
        health.TakeDamage(50f);
        Run("wait 0.1");
        Assert.DoesNotContain("E — Heal", Screen);
        Run("hold a", "wait 0.4", "release a");
        Assert.Contains("box: E — Heal", Screen);
        Run("press e", "wait 0.1");
        Assert.Equal(85f, health.CurrentHealth);
        Assert.DoesNotContain("E — Heal", Screen);
        Assert.DoesNotContain("object: Healing Pickup", Screen);
    }

    [Fact]
    public void AtFullHealthThePickupNeitherShowsNorHeals()
    {
        OpenChapter("Level1");
        Run("hold a", "wait 0.4", "release a", "press e", "wait 0.1");
        Assert.DoesNotContain("E — Heal", Screen);
        Assert.Contains("object: Healing Pickup", Screen);
        Assert.Equal(100f, Find<PlayerHealth>().CurrentHealth);
    }

    [Fact]
    public void ASideTouchOfTheContainerKillsAndItsTopIsSafe()
    {
        OpenChapter("Level2");
        var health = Find<PlayerHealth>();
        // Standing on top (an upward contact) is safe.
        Find<KillOnTouch>().TryKill(health, Vector3.up);
        Assert.True(health.IsAlive);

        // Walk left to x = 8, then ahead into the container's near side (z = -9).
        Run("hold a", "wait 1.6", "release a", "hold w", "wait 2", "release w");
        Assert.False(health.IsAlive);
        Assert.InRange(Find<PlayerController>().transform.position.z, -8.6f, -8.4f);
        Assert.Contains("text: Defeat", Screen);
        // Its Continue button starts Level2 again.
        Run("button Continue", "wait 1");
        Assert.Equal("Level2", SceneName);
        Assert.True(Find<PlayerHealth>().IsAlive);
        Assert.True(Find<PlayerController>().transform.position.magnitude < 0.1f);
    }

    readonly HashSet<AudioSource> zoneSounds = new HashSet<AudioSource>();

    // Steps the given seconds and counts the sounds that start at the sound zone (0, 1, -8).
    int ZoneCues(float seconds)
    {
        int before = zoneSounds.Count;
        for (int frame = 0; frame < seconds * 60f; frame++)
        {
            Engine.Step();
            foreach (var source in FindAll<AudioSource>())
                if ((source.transform.position - new Vector3(0f, 1f, -8f)).sqrMagnitude < 0.01f) zoneSounds.Add(source);
        }
        return zoneSounds.Count - before;
    }

    [Fact]
    public void TheSoundZonePlaysItsCueForTheSealOnlyWithItsCooldown()
    {
        OpenChapter("Level1");
        // Walking in plays the zone's roar where it stands.
        Run("hold w");
        Assert.Equal(1, ZoneCues(1.6f));
        Assert.Contains("[log] sound: BearRoar", Log);
        // Out and in again within its 1 s cooldown: nothing.
        Run("release w", "hold s");
        int again = ZoneCues(0.4f);
        Run("release s", "hold w");
        again += ZoneCues(0.4f);
        Assert.Equal(0, again);
        // After the cooldown it plays again.
        Run("release w", "hold s", "wait 1", "release s", "hold w");
        Assert.Equal(1, ZoneCues(1f));

        // On to where the bears see the seal, and back past the zone (the seal sets it off again).
        Run("wait 0.8", "release w", "hold s");
        Assert.Equal(1, ZoneCues(2.5f));
        // The bears that chase the seal through the zone set nothing off.
        Run("release s");
        Assert.Equal(0, ZoneCues(3f));
        Assert.Equal(2, FindAll<DefaultNamespace.Enemies.BearEnemy>().Count(bear => bear.transform.position.z > -6f));
    }
}
