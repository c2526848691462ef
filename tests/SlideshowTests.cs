/*
 * Tests the Game scene's slideshows through their caption text and the texture name on the Current
 * Slide image. It covers the six-slide prologue that ends in Level1, slide timing when left alone
 * and while paused, and the two slides after the examiner that return to the main menu.
 */
using System;
using DefaultNamespace.Player;
using InitializeScene;
using UnityEngine.UI;
using Xunit;

/// <summary>The slideshows of the Game scene.</summary>
public class SlideshowTests : Play
{
    /// <summary>
    /// The slide is identified by the texture name on the image named Current Slide.
    /// </summary>
    static string Slide => Array.Find(FindAll<RawImage>(), image => image.name == "Current Slide").texture.name;

    [Fact]
    public void ThePrologueShowsSixSlidesEachPressSkippingOneThenLevel1()
    {
        Run("button StartButtton", "wait 0.5");
        Assert.Contains("text: Space / Enter / LMB — next     1/6", Screen);
        Assert.Equal("1", Slide);
        // A second press during the fade is dropped: one press, one slide.
        Run("press space", "press space", "wait 1");
        Assert.Contains("text: Space / Enter / LMB — next     2/6", Screen);
        Assert.Equal("2", Slide);
        // Enter, click and Space all advance the slides; these four presses take the prologue from
        // slide 2 to slide 6.
        Run("press enter", "wait 1", "click", "wait 1", "press space", "wait 1", "press space", "wait 1");
        Assert.Contains("text: Space / Enter / LMB — start the game     6/6", Screen);
        Assert.Equal("6", Slide);
        // On the last slide the caption changes, and the next press loads Level1.
        Run("press space", "wait 1");
        Assert.Equal("Level1", SceneName);
    }

    [Fact]
    public void ASlideLastsItsTimeByItselfButPausedTimeDoesNotCount()
    {
        Run("button StartButtton");
        Assert.True(Until(() => Screen.Contains("1/6"), 1));
        // After 4.4 s the first slide still shows, and it must change within the next second.
        Run("wait 4.4");
        Assert.Contains("1/6", Screen);
        // 4.5 s of the slide and 0.7 s of fade.
        Assert.True(Until(() => Screen.Contains("2/6"), 1));
        Run("press escape");
        Assert.True(Until(() => Screen.Contains("text: Paused"), .5f));
        // While paused, 10 s and a Space press leave the slideshow on 2/6.
        Run("wait 10", "press space", "wait 1");
        Assert.Contains("2/6", Screen);
        Run("press escape");
        // After resuming, 2/6 still shows 4.4 s later, so the paused time was not counted.
        Run("wait 4.4");
        Assert.Contains("2/6", Screen);
        Assert.True(Until(() => Screen.Contains("3/6"), 1));
    }

    [Fact]
    public void AfterTheExaminerSlidesEightAndNineLeadToTheMainMenu()
    {
        // PlayAfterExaminer is called directly from the main menu, with no examiner fight before
        // it.
        GameSlideshow.PlayAfterExaminer();
        Run("wait 0.5");
        Assert.Equal("Game", SceneName);
        Assert.Contains("text: Space / Enter / LMB — next     1/2", Screen);
        Assert.Equal("8", Slide);
        Run("press space", "wait 1");
        Assert.Contains("text: Space / Enter / LMB — to menu     2/2", Screen);
        Assert.Equal("9", Slide);
        Run("click", "wait 1");
        Assert.Equal("MainMenu", SceneName);
        Assert.Contains("button: StartButtton [Start]", Screen);
    }
}
