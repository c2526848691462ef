using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>Moving the seal (ahead is -z in Level1 and Level2).</summary>
public class MovementTests : Play
{
    [Fact]
    public void WalkRunAndDashMoveTheSealAndTheHudFollows()
    {
        OpenChapter("Level1");
        var seal = Find<PlayerController>();
        var health = Find<PlayerHealth>();
        Run("hold w", "wait 1", "release w");
        Assert.InRange(seal.transform.position.z, -5.2f, -4.8f);

        // W twice within 0.3 s runs at 8 m/s.
        Run("press w", "hold w", "wait 1", "release w");
        Assert.InRange(seal.transform.position.z, -13.2f, -12.6f);

        // Left Shift dashes for 25 stamina; no damage while dashing.
        Run("press leftShift");
        Assert.True(seal.IsDashing);
        health.TakeDamage(30f);
        Assert.Equal(100f, health.CurrentHealth);
        Assert.Contains("[log] sound: Dash", Log);
        Run("wait 0.3");
        health.TakeDamage(30f);
        Assert.Contains("bar: Health 0.7", Screen);
        Assert.Contains("bar: Stamina 0.75", Screen);
    }

    [Fact]
    public void RunJumpDashAndStaminaKeepTheirRules()
    {
        OpenChapter("Level1");
        var seal = Find<PlayerController>();
        var stats = Find<PlayerStats>();

        // A second W after the 0.3 s window only walks.
        Run("press w", "wait 0.5", "hold w", "wait 1", "release w");
        Assert.InRange(seal.transform.position.z, -5.3f, -4.9f);

        // Space jumps about 1.5 m; a second Space in the air does not jump again.
        Run("press space", "wait 0.35", "press space");
        float top = 0f;
        Until(() => { top = Mathf.Max(top, seal.transform.position.y); return false; }, 1.5f);
        Assert.InRange(top, 1.3f, 1.6f);
        Assert.True(seal.transform.position.y < 0.05f);

        // The dash's cooldown is 0.5 s from its start, and a refused dash costs nothing.
        Run("press leftShift", "wait 0.3", "press leftShift");
        Assert.Equal(75f, stats.CurrentStamina);
        Run("wait 0.3", "press leftShift");
        Assert.Equal(50f, stats.CurrentStamina);

        // Stamina refills only 0.75 s after the last spend.
        Run("wait 0.7");
        Assert.Equal(50f, stats.CurrentStamina);
        Run("wait 0.5");
        Assert.InRange(stats.CurrentStamina, 53f, 60f);
    }

    [Fact]
    public void SlowsAndKnockbacksWearOff()
    {
        OpenChapter("Level1");
        var seal = Find<PlayerController>();
        seal.ApplySlow(0.5f, 1f);
        Run("hold w", "wait 0.5");
        Assert.InRange(seal.transform.position.z, -1.4f, -1.1f);
        Run("wait 0.6");
        float z = seal.transform.position.z;
        Run("wait 0.5", "release w");
        Assert.InRange(seal.transform.position.z - z, -2.6f, -2.4f);

        // A knockback pushes for its time, then stops.
        seal.ApplyKnockback(Vector3.right, 10f, 0.3f);
        Run("wait 1");
        Assert.InRange(seal.transform.position.x, 2.8f, 3.2f);

        // A dashing seal is not knocked back.
        Run("press leftShift");
        seal.ApplyKnockback(Vector3.right, 10f, 0.3f);
        Run("wait 1");
        Assert.InRange(seal.transform.position.x, 2.8f, 3.2f);
    }

    [Fact]
    public void Level1sCameraFollowsTheMouseAndWTheCamera()
    {
        OpenChapter("Level1");
        var seal = Find<PlayerController>();
        Run("look 225 0", "wait 0.5");
        Assert.Contains("object: Main Camera (5.5, 1.4, 0.0)", Screen);
        Run("hold w", "wait 1", "release w");
        Assert.InRange(seal.transform.position.x, -5.2f, -4.8f);
        Assert.InRange(seal.transform.position.z, -0.2f, 0.2f);
    }

    [Fact]
    public void PlayerSceneViewBuildsTheCameraRigAndTheHud()
    {
        OpenChapter("Level2");
        var screen = Screen;
        Assert.Contains("canvas: Player HUD", screen);
        Assert.Contains("bar: Health 1", screen);
        Assert.Contains("bar: Stamina 1", screen);
        Assert.Contains("object: Player Cinemachine Camera", screen);

        // The mouse turns the camera a quarter to the left; W then moves that way (-x).
        var seal = Find<PlayerController>();
        Run("look 225 0", "hold w", "wait 1", "release w");
        Assert.InRange(seal.transform.position.x, -5.2f, -4.8f);
        Assert.InRange(seal.transform.position.z, -0.2f, 0.2f);
        Assert.InRange((Camera.main.transform.position - seal.transform.position).magnitude, 4f, 12f);
    }
}
