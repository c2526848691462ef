/*
 * Checks the loading screen that every scene change passes through and the GameInitializes steps
 * that report to it. LoadingFrames samples the screen's status text and bar on each frame until
 * the canvas disappears. Bars reduces those samples to the distinct fill values in order. The
 * tests cover loads into Level1 and back to the menu, Escape being ignored while loading, and null
 * SceneLoadData. They also check which scene SceneLoader saves as last, and drive a scene
 * registered only here through four initializer steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InitializeScene;
using InitializeScene.Data;
using UnityEngine;
using Xunit;

/// <summary>Every load goes through the loading screen, and the generic initializer behind it.</summary>
public class LoadingTests : Play
{
    // Steps until the loading screen is gone (at most 3 s), keeping its status and bar each frame.
    static List<string> LoadingFrames()
    {
        var frames = new List<string>();
        Assert.True(Until(() =>
        {
            // Carriage returns are removed so that the split gives clean lines. The two lines
            // after the canvas header are the status text and the slider.
            string[] lines = Screen.Replace("\r", "").Split('\n');
            int i = Array.IndexOf(lines, "canvas: LoadingScreen");
            // Each frame is stored as "status | slider", so one string holds both; the loop ends
            // on the first frame without the canvas.
            if (i >= 0) frames.Add(lines[i + 1] + " | " + lines[i + 2]);
            return i < 0;
        }, 3));
        return frames;
    }

    /// <summary>
    /// Each frame is split on " = " and the slider value is kept. Distinct keeps the first-seen
    /// order, so a Level1 load gives 0, 0.2 and so on up to 1.
    /// </summary>
    static string[] Bars(List<string> frames) => frames.Select(f => f.Split(" = ")[1]).Distinct().ToArray();

    [Fact]
    public void EveryLoadGoesThroughTheLoadingScreenAndSetsTheCursor()
    {
        Run("button LoadButton", "button Level1");
        var frames = LoadingFrames();
        // The first frame shows the loader's own preparing status with an empty bar, before any
        // scene step runs.
        Assert.Equal("text: Preparing game... | slider: LoadingSlider = 0", frames[0]);
        Assert.Contains("text: Loading game... | slider: LoadingSlider = 0.2", frames);
        // Level1's four steps plus the load itself: fifths up to a full bar.
        Assert.Equal(new[] { "0", "0.2", "0.4", "0.6", "0.8", "1" }, Bars(frames));
        Assert.Equal("Level1", SceneName);
        Assert.Contains("cursor: Locked, hidden", Screen);

        Run("press escape", "button Main Menu");
        frames = LoadingFrames();
        // The main menu runs no initialization steps, so its bar goes from 0 straight to full.
        Assert.Equal(new[] { "0", "1" }, Bars(frames));
        Assert.Equal("MainMenu", SceneName);
        Assert.Contains("cursor: None, visible", Screen);
    }

    [Fact]
    public void EscapeDoesNotPauseOverTheLoadingScreen()
    {
        // The 0.05 s wait leaves the loading screen up when Escape is pressed.
        Run("button LoadButton", "button Level2", "wait 0.05");
        Assert.Contains("canvas: LoadingScreen", Screen);
        Run("press escape", "wait 0.5");
        Assert.DoesNotContain("canvas: Pause Menu", Screen);
        // Once loading ends, Escape pauses as usual, which shows that only the loading screen
        // blocked it.
        Run("wait 2");
        Assert.DoesNotContain("canvas: LoadingScreen", Screen);
        Run("press escape");
        Assert.Contains("canvas: Pause Menu", Screen);
    }

    [Fact]
    public void AMissingSceneLoadDataIsLoggedAndNothingLoads()
    {
        // Both entry points get null. Each must log its own error, the main menu must stay, and no
        // examiner slideshow may be left pending.
        SceneLoader.LoadScene(null);
        GameSlideshow.PlayBeforeExaminer(null);
        Run("wait 0.5");
        Assert.Contains("[error] SceneLoadData is missing.", Log);
        Assert.Contains("[error] Examiner SceneLoadData is missing.", Log);
        Assert.Equal("MainMenu", SceneName);
        Assert.False(GameSlideshow.IsExaminerSequencePending);
    }

    [Fact]
    public void TheLastGameplaySceneIsSavedButNotMenusOrAPendingExaminerSlideshow()
    {
        // The plain prologue counts as gameplay.
        Run("button StartButtton", "wait 0.5");
        // The prologue plays in the Game scene, so Game is recorded as the last scene.
        Assert.Equal("Game", SceneLoader.LastSceneName);
        Restart();
        OpenChapter("Level2");
        Assert.Equal("Level2", SceneLoader.LastSceneName);
        // Going back to the main menu leaves the saved Level2 in place.
        Run("press escape", "button Main Menu", "wait 0.5");
        Assert.Equal("MainMenu", SceneName);
        Assert.Equal("Level2", SceneLoader.LastSceneName);
        // Scene3 first shows a slide in the Game scene. While that slide waits, the saved scene
        // stays Level2; only pressing Space to go on records Scene3.
        Run("button LoadButton", "button Scene3", "wait 0.5");
        Assert.Equal("Game", SceneName);
        Assert.Contains("cursor: Locked, hidden", Screen);
        Assert.Equal("Level2", SceneLoader.LastSceneName);
        Run("press space", "wait 1");
        Assert.Equal("Scene3", SceneLoader.LastSceneName);
    }

    [Fact]
    public void GameInitializesRunsFourStepsThenShowsReadyForAFrameAndCloses()
    {
        // No scene of the game holds it, so this test alone gives it a scene of its own.
        Engine.RegisterScene("Init", () => new GameObject("Init", typeof(GameInitializes)));
        // A SceneLoadData is built in memory, and its fields are set by name to point at Init and
        // ask for four steps.
        var data = ScriptableObject.CreateInstance<SceneLoadData>();
        Engine.SetField(data, "_sceneName", "Init");
        Engine.SetField(data, "_initializationSteps", 4);
        SceneLoader.LoadScene(data);
        Engine.Step();
        var frames = LoadingFrames();
        // With four steps plus the load itself, each step is a fifth: the load reaches 0.2 and the
        // steps take the bar to 0.4, 0.6, 0.8 and 1. Each new status appears while the bar still
        // shows the previous step's end.
        Assert.Equal(new[]
        {
            "text: Preparing game... | slider: LoadingSlider = 0",
            "text: Loading game... | slider: LoadingSlider = 0",
            "text: Loading game... | slider: LoadingSlider = 0.2",
            "text: Loading world... | slider: LoadingSlider = 0.2",
            "text: Loading player... | slider: LoadingSlider = 0.4",
            "text: Loading enemies... | slider: LoadingSlider = 0.6",
            "text: Loading interface... | slider: LoadingSlider = 0.8",
            "text: Ready! | slider: LoadingSlider = 1",
        }, frames.Distinct().ToArray());
        // Ready! lasts exactly one sampled frame before the screen closes and its Instance is
        // cleared.
        Assert.Single(frames, f => f.StartsWith("text: Ready!"));
        Assert.Equal("Init", SceneName);
        Assert.Null(LoadingScreen.Instance);
    }
}
