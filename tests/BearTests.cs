/*
 * Plays Level 1 through the Play base class and checks the bears from outside. Each test opens the
 * chapter, drives input and time with Run steps such as "hold w", "click" or "wait 0.5", and waits
 * on a condition with Until, which takes a limit in seconds. Results are read from three places:
 * object state, sound lines counted in Log, and the text dump in Screen, where a canvas or text
 * line is followed by its bar's fill. StartingBears, Count and Lines are helpers that all the
 * tests share.
 */
using System.Linq;
using DefaultNamespace.Enemies;
using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>The bears of Level 1, their arena and their chieftain.</summary>
public class BearTests : Play
{
    [Fact]
    public void BearRoarsChargesSwingsAndDiesOnce()
    {
        OpenChapter("Level1");
        var bears = StartingBears();
        // Killing the second starting bear leaves bears[0] to fight the seal, so the hits and
        // sounds counted below come from it.
        bears[1].TakeDamage(1000f);
        var bear = bears[0];
        var seal = Find<PlayerController>().transform;
        var health = seal.GetComponent<PlayerHealth>();

        // The sound zone at z -8 roars first; the bear roars once the seal is within its 18 m sight.
        Run("hold w");
        // Two roars are expected: one from the sound zone and one from the bear.
        Assert.True(Until(() => Count("sound: BearRoar") == 2, 4f));
        Run("release w");
        // The seal stops at most 0.2 m inside the bear's 18 m sight, because it is released as
        // soon as the second roar is logged.
        Assert.InRange(Vector3.Distance(bear.transform.position, seal.position), 17.8f, 18f);
        Assert.True(Until(() => health.CurrentHealth < 100f, 4f));
        // Health going from 100 to 80 is a 20-point hit; the next hit takes 15, leaving 65, and by
        // then exactly one BearSwing sound has been logged.
        Assert.Equal(80f, health.CurrentHealth);
        Assert.True(Until(() => health.CurrentHealth < 80f, 2f));
        Assert.Equal(65f, health.CurrentHealth);
        Assert.Equal(1, Count("sound: BearSwing"));

        Run("click", "wait 0.5");
        // One click takes the bear from 80 to 60, which is why its bar reads 60 / 80 = 0.75.
        Assert.Equal(60f, bear.CurrentHealth);
        Assert.Equal(1, Count("sound: BearHurt"));
        Assert.Contains("canvas: Bear Health Bar\nbar: Background 0.75", Screen);

        // Its bar hides with it (the other bar left is the chieftain's).
        bear.TakeDamage(1000f);
        // The extra 10 points after death must not count as a second death: the count of 2 is
        // bears[1], killed earlier, plus this bear.
        bear.TakeDamage(10f);
        Run("wait 0.1");
        Assert.Equal(2, Count("sound: BearDeath"));
        Assert.Single(Lines(), line => line == "canvas: Bear Health Bar");
        Run("wait 2.7");
        // Destroyed objects compare equal to null in Unity style, so the bear is still present 2.8
        // s after dying and gone by 3.1 s.
        Assert.False(bear == null);
        Run("wait 0.3");
        Assert.True(bear == null);
    }

    [Fact]
    public void ADodgedChargeMissesAndTheBearRecovers()
    {
        OpenChapter("Level1");
        var bears = StartingBears();
        bears[1].TakeDamage(1000f);
        var bear = bears[0].transform;
        var seal = Find<PlayerController>().transform;
        var health = seal.GetComponent<PlayerHealth>();

        Run("hold w");
        Assert.True(Until(() => Count("sound: BearRoar") == 2, 4f));
        Run("release w");
        // The charge fixes its aim 8 m out; the seal steps aside.
        Assert.True(Until(() => Vector3.Distance(bear.position, seal.position) <= 8f, 4f));
        // Strafing left for 1.2 s takes the seal off the charge line that was fixed at 8 m, so
        // health stays at 100.
        Run("hold a", "wait 1.2", "release a");
        Assert.Equal(100f, health.CurrentHealth);
        // After the miss, the bear stays exactly where it stopped for the next 0.6 s.
        var stopped = bear.position;
        Run("wait 0.6");
        Assert.Equal(stopped, bear.position);
        // Recovered, it comes again.
        Assert.True(Until(() => health.CurrentHealth < 100f, 5f));
    }

    [Fact]
    public void ArenaGatesCloseBehindTheSealAndOpenWhenItsBearsFall()
    {
        OpenChapter("Level1");
        var seal = Find<PlayerController>().transform;
        Run("press w", "hold w");
        Assert.True(Until(() => seal.position.z < -19f, 4f));
        Run("release w", "hold s", "wait 1", "release s");
        Assert.True(seal.position.z < -17.2f, "the entrance gate at z -17 holds the seal in");

        // StartingBears leaves out the chieftain, so this kills only the arena's bears, and that
        // is what opens the gate.
        foreach (var bear in StartingBears()) bear.TakeDamage(1000f);
        Run("hold s", "wait 1", "release s");
        Assert.True(seal.position.z > -16f, "the gate is open again");
    }

    [Fact]
    public void TauntBannersShareOneCooldown()
    {
        OpenChapter("Level1");
        var bears = StartingBears();
        var chieftain = Find<BearBossEncounter>().GetComponent<BearEnemy>();

        Assert.True(BearBattleDialogue.TryShow(bears[0], false));
        Run("wait 0.1");
        Assert.Contains("text: BEAR", Lines());
        // The cooldown is shared: within 0.1 s of the first banner, both the other bear and the
        // chieftain are refused.
        Assert.False(BearBattleDialogue.TryShow(bears[1], false));
        Assert.False(BearBattleDialogue.TryShow(chieftain, true));
        Run("wait 3.2");
        Assert.DoesNotContain("text: BEAR", Lines());

        // The banner is gone by about 3.3 s, and after another 3.3 s (about 6.6 s in all) the
        // cooldown has passed.
        Run("wait 3.3");
        bears[1].TakeDamage(1000f);
        // With the cooldown over, a dead bear is still refused, while the living chieftain's
        // banner is shown.
        Assert.False(BearBattleDialogue.TryShow(bears[1], false));
        Assert.True(BearBattleDialogue.TryShow(chieftain, true));
        Run("wait 0.1");
        Assert.Contains("text: BEAR CHIEFTAIN", Lines());
    }

    [Fact]
    public void ChieftainShutsItsDoorShowsItsBarSummonsWavesAndFallsOnce()
    {
        OpenChapter("Level1");
        // With the starting bears dead, FindAll<BearEnemy> counts only the chieftain and its
        // summons.
        foreach (var bear in StartingBears()) bear.TakeDamage(1000f);
        var encounter = Find<BearBossEncounter>();
        var chieftain = encounter.GetComponent<BearEnemy>();
        var defeats = 0;
        encounter.Defeated += () => defeats++;
        var seal = Find<PlayerController>().transform;
        Assert.DoesNotContain("text: Bear Chieftain", Lines());

        Run("press w", "hold w");
        Assert.True(Until(() => encounter.EncounterStarted, 15f));
        Run("release w");
        Assert.Contains("text: Bear Chieftain\nbar: Background 1", Screen);
        // The fight starts with one bear, after the chieftain's roar.
        Run("wait 1.4");
        // At 1.4 s only the chieftain exists; the first summon appears by 1.6 s.
        Assert.Single(FindAll<BearEnemy>());
        Assert.True(Until(() => FindAll<BearEnemy>().Length == 2, 0.2f));
        Assert.Contains(Lines(), line => line.StartsWith("object: BossDoor"));
        Run("hold s", "wait 0.5", "release s");
        Assert.True(seal.position.z < -82.2f, "the door at z -82 holds the seal in");

        // At 2/3 health two more come; they roar in place, holding the seal's last two attack slots.
        chieftain.TakeDamage(100f);
        // A hit of 100 gives a fill of 0.67, so the chieftain has 300 health: 200 / 300 = 0.67.
        Assert.Contains("text: Bear Chieftain\nbar: Background 0.67", Screen);
        Assert.True(Until(() => FindAll<BearEnemy>().Length == 4, 1.6f));
        // Skip(2) relies on FindAll listing the new wave after the chieftain and the first summon.
        var second = FindAll<BearEnemy>().Skip(2).Select(bear => bear.transform).ToArray();
        var secondAt = second.Select(bear => bear.position).ToArray();
        Run("wait 0.5");
        Assert.Equal(secondAt, second.Select(bear => bear.position));

        // At 1/3 three more come; with the slots held they circle at once.
        chieftain.TakeDamage(100f);
        // 100 more damage leaves 100 / 300, and 4 + 3 bears makes 7.
        Assert.True(Until(() => FindAll<BearEnemy>().Length == 7, 1.6f));
        var third = FindAll<BearEnemy>().Skip(4).Select(bear => bear.transform).ToArray();
        var thirdAt = third.Select(bear => bear.position).ToArray();
        Run("wait 0.5");
        Assert.All(third.Zip(thirdAt), pair => Assert.True(Vector3.Distance(pair.First.position, pair.Second) > 1f));

        chieftain.TakeDamage(1000f);
        // The extra hit after death must not raise the Defeated event a second time.
        chieftain.TakeDamage(10f);
        Run("wait 0.1");
        Assert.Equal(1, defeats);
        Assert.DoesNotContain("text: Bear Chieftain", Lines());
        Assert.DoesNotContain(Lines(), line => line.StartsWith("object: BossDoor"));

        // The victory waits for the last of its bears.
        Run("wait 1.6");
        Assert.DoesNotContain("text: Victory!", Lines());
        foreach (var bear in FindAll<BearEnemy>()) bear.TakeDamage(1000f);
        Run("wait 1.6");
        Assert.Contains("text: Victory!", Lines());
    }

    /// <summary>
    /// Only whole log entries count: the entry must equal "[log] " plus the line.
    /// </summary>
    int Count(string line) => Log.Count(entry => entry == "[log] " + line);

    /// <summary>
    /// The chieftain is the only bear carrying a BearBossEncounter, and the filter leaves it out;
    /// summons made after this call are not included.
    /// </summary>
    static BearEnemy[] StartingBears() => FindAll<BearEnemy>().Where(bear => bear.GetComponent<BearBossEncounter>() == null).ToArray();

    /// <summary>
    /// Whole lines are compared here, unlike Screen.Contains, which can match text across two
    /// lines, such as a canvas and its bar.
    /// </summary>
    static string[] Lines() => Screen.Split('\n');
}
