using DefaultNamespace.Enemies;
using DefaultNamespace.Player;
using System.Linq;
using Xunit;

/// <summary>Attacking, against the Examiner who stays at his desk 10 m ahead in Scene3.</summary>
public class CombatTests : Play
{
    // Scene3 through the before-Examiner slide, then 1 s of W brings the seal within reach of him.
    ExaminerBoss OpenScene3AndWalkUp()
    {
        Run("button LoadButton", "button Scene3", "wait 1", "press space", "wait 1");
        Assert.Equal("Scene3", SceneName);
        Run("hold w", "wait 1", "release w");
        return Find<ExaminerBoss>();
    }

    int Count(string line) => Log.Count(l => l == line);

    [Fact]
    public void LeftClickSwingsACombo()
    {
        var examiner = OpenScene3AndWalkUp();
        var stats = Find<PlayerStats>();
        Run("click", "wait 0.6");
        Assert.Equal(280f, examiner.CurrentHealth);
        Assert.Equal(85f, stats.CurrentStamina);
        Assert.Equal(1, Count("[log] sound: PlayerSwing"));
        Assert.Contains(Log, l => l == "[log] sound: Impact1" || l == "[log] sound: Impact2");

        // The combo goes on within 1.2 s: 25, then 30, each target hit once a swing.
        Run("click", "wait 0.6");
        Assert.Equal(255f, examiner.CurrentHealth);
        Run("click", "wait 0.6");
        Assert.Equal(225f, examiner.CurrentHealth);
        // After the third it starts again at 20.
        Run("click", "wait 0.6");
        Assert.Equal(205f, examiner.CurrentHealth);
        Assert.Equal(4, Count("[log] sound: PlayerSwing"));
    }

    [Fact]
    public void SwingsKeepTheirRules()
    {
        // Out of reach: the swing sounds, nothing is hit.
        Run("button LoadButton", "button Scene3", "wait 1", "press space", "wait 1", "click", "wait 0.6");
        var examiner = Find<ExaminerBoss>();
        var stats = Find<PlayerStats>();
        Assert.Equal(1, Count("[log] sound: PlayerSwing"));
        Assert.DoesNotContain(Log, l => l.StartsWith("[log] sound: Impact"));
        Assert.Equal(300f, examiner.CurrentHealth);

        // A click during a swing is ignored; a swing after the combo's window starts at 20.
        Run("hold w", "wait 1", "release w", "wait 1", "click", "wait 0.2", "click", "wait 0.6");
        Assert.Equal(280f, examiner.CurrentHealth);
        Assert.Equal(2, Count("[log] sound: PlayerSwing"));

        // No swing while dashing.
        Run("wait 1", "press leftShift", "click", "wait 0.6");
        Assert.Equal(2, Count("[log] sound: PlayerSwing"));

        // No swing out of stamina.
        Run("press leftShift", "wait 0.55", "press leftShift", "wait 0.55", "press leftShift");
        Assert.Equal(0f, stats.CurrentStamina);
        Run("wait 0.3", "click", "wait 0.6");
        Assert.Equal(2, Count("[log] sound: PlayerSwing"));
        Assert.Equal(280f, examiner.CurrentHealth);
    }
}
