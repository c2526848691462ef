/*
 * Tests the shrimp's dialogue in the office scene. It covers the proximity prompt, a six-question
 * quiz in which each right answer opens a dossier chapter, and the hand-off to the examiner slide.
 * Quiz progress is kept when the dialogue closes, and closing restores the locked cursor and the
 * Cinemachine look controller. A last test checks that the shrimp's two idle animator states
 * alternate.
 */
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

/// <summary>The shrimp's dossier in the office.</summary>
public class ShrimpTests : Play
{
    const string Office = "LowPolyOfficeProps_LiteScene";
    /// <summary>
    /// The prompt shows as a box line only while the seal is close enough to talk.
    /// </summary>
    const string Prompt = "box: E — Talk to the shrimp";

    // Right answers and the chapters they open, in order.
    static readonly (int answer, string chapter)[] Quiz =
    {
        (1, "The beginning"), (0, "The promotion"), (0, "Laziness"), (0, "The mistake"), (0, "Food"), (0, "The desk")
    };

    [Fact]
    public void SixRightAnswersOpenTheDossierAndLeadToTheExaminer()
    {
        OpenChapter(Office);
        // Backing away for 1 s leaves the seal out of range, so no prompt shows and E opens
        // nothing; walking forward for 1 s brings the prompt back.
        Run("hold s", "wait 1", "release s");
        Assert.DoesNotContain(Prompt, Screen);
        Run("press e");
        Assert.DoesNotContain("canvas: Dialogue Canvas", Screen);
        Run("hold w", "wait 1", "release w");
        Assert.Contains(Prompt, Screen);

        Run("press e");
        Assert.Contains("canvas: Dialogue Canvas\ntext: SHRIMP", Screen);
        Assert.DoesNotContain(Prompt, Screen);
        // Answer 2 is wrong for the first question: the question stays and a retry note shows.
        Run("button Start Quiz", "button Answer 2");
        Assert.Contains("text: QUESTION 1 / 6", Screen);
        Assert.Contains("text: Not quite. Try again.", Screen);
        // Each right answer opens the dossier chapter of the same number and clears the retry
        // note. The objective stays open until all six chapters are read.
        for (int i = 0; i < Quiz.Length; i++)
        {
            Assert.Contains($"text: QUESTION {i + 1} / 6", Screen);
            Run("button Answer " + Quiz[i].answer);
            Assert.Contains($"text: DOSSIER {i + 1} / 6 — {Quiz[i].chapter}", Screen);
            Assert.DoesNotContain("Not quite", Screen);
            Assert.Contains("• Talk to the shrimp", Screen);
            Run("button Next");
        }
        // After the sixth Next the dossier closes and the objective is ticked.
        Assert.Contains("text: DOSSIER CLOSED", Screen);
        Assert.Contains("✓ Talk to the shrimp", Screen);

        // Face Examiner shows the single examiner slide in the Game scene before Scene3 loads.
        Run("button Face Examiner", "wait 0.5");
        Assert.Equal("Game", SceneName);
        Assert.Contains("text: Space / Enter / LMB — start the fight     1/1", Screen);
        Run("press space");
        Assert.True(Until(() => SceneName == "Scene3", 2));
    }

    [Fact]
    public void ClosingGivesBackCursorAndCameraAndReopeningResumes()
    {
        OpenChapter(Office);
        var look = Find<CinemachineInputAxisController>();
        Assert.StartsWith("scene: " + Office + "\ncursor: Locked, hidden", Screen);
        Run("press e");
        Assert.Contains("cursor: None, visible", Screen);
        Assert.False(look.enabled);
        // Escape closes the dialogue without opening the pause menu, and gives back the locked
        // cursor, the camera look and the prompt.
        Run("button Start Quiz", "button Answer 1", "press escape");
        Assert.DoesNotContain("canvas: Dialogue Canvas", Screen);
        Assert.DoesNotContain("canvas: Pause Menu", Screen);
        Assert.Contains("cursor: Locked, hidden", Screen);
        Assert.True(look.enabled);
        Assert.Contains(Prompt, Screen);

        // Reopening shows the dossier for the question already answered.
        Run("press e");
        Assert.Contains("text: DOSSIER 1 / 6 — The beginning", Screen);
        // Close acts like Escape. Answer 1 was wrong for question 2, so the next opening resumes
        // there with the retry note.
        Run("button Next", "button Answer 1", "button Close");
        Assert.DoesNotContain("canvas: Dialogue Canvas", Screen);
        Assert.Contains("cursor: Locked, hidden", Screen);
        Assert.True(look.enabled);
        Run("press e");
        Assert.Contains("text: QUESTION 2 / 6", Screen);
        Assert.Contains("text: Not quite. Try again.", Screen);
    }

    [Fact]
    public void TheShrimpsTwoIdleClipsTakeTurns()
    {
        OpenChapter(Office);
        var animator = GameObject.Find("KrevetkaKresloStol_Anim").GetComponent<Animator>();
        // The polling limits bound how long each idle state may last before the other one starts.
        Assert.Equal("Armature|1", animator.CurrentState);
        Assert.True(Until(() => animator.CurrentState == "Armature|2", 2));
        Assert.True(Until(() => animator.CurrentState == "Armature|1", 2.1f));
    }
}
