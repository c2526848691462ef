/*
 * Exercises the main menu through its buttons and sliders, and checks that language and volume
 * choices survive Restart. Shows asserts that each given line appears in one snapshot of the
 * screen dump. The tests also follow Start and Load into the prologue, the saved chapter or
 * Scene3's examiner slide, and confirm that Exit requests a quit.
 */
using System;
using DefaultNamespace.Audio;
using InitializeScene;
using UnityEngine;
using Xunit;

/// <summary>The main menu's labels, pages, language and volume settings, Start and Exit.</summary>
public class MainMenuTests : Play
{
    /// <summary>
    /// Screen is read once, so every line is checked against the same frame.
    /// </summary>
    static void Shows(params string[] lines)
    {
        string screen = Screen;
        foreach (string line in lines) Assert.Contains(line, screen);
    }

    [Fact]
    public void PagesOpenFromTheirButtonsAndCloseAgainAndExitQuits()
    {
        Shows("button: StartButtton [Start]", "button: LoadButton [Load]", "button: SettingButton [Settings]",
            "button: CreatorsButton [Credits]", "button: ExitButton [Exit]");
        Run("button CreatorsButton");
        Shows("text: Credits", "button: Close", "text: Programmer", "text: Петров Иван", "text: 3D artists",
            "text: Сидорова Анна", "text: Кузнецова Мария", "text: Орлова Дарья");
        // The open page's button again closes the window; another page's button switches to it.
        Run("button CreatorsButton");
        Assert.DoesNotContain("button: Close", Screen);
        // SettingButton opens the settings page, then LoadButton switches straight to the load
        // page, so the settings' Language label must be gone.
        Run("button SettingButton", "button LoadButton");
        Shows("text: Load", "button: Level1 [Chapter 1. Bear Forest]", "button: Level2 [Chapter 2. The Orca]",
            "button: LowPolyOfficeProps_LiteScene [Chapter 3. The Shrimp]", "button: Scene3 [Chapter 4. The Examiner]");
        Assert.DoesNotContain("text: Language", Screen);
        Run("button Close");
        Assert.DoesNotContain("button: Close", Screen);
        // The quit request is read through Engine, so the flag can be checked both before and
        // after Exit.
        Assert.False(Engine.QuitRequested);
        Run("button ExitButton");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void LoadOpensAChapterAndScene3ByWayOfTheExaminerSlide()
    {
        // Level2 is saved first, which shows that loading Scene3 still goes through its slide
        // while another chapter is saved.
        OpenChapter("Level2");
        Restart();
        Run("button LoadButton", "button Scene3", "wait 0.5");
        Assert.Equal("Game", SceneName);
        Shows("text: Space / Enter / LMB — start the fight     1/1");
        // The one slide shown is the texture named 7.
        Assert.Equal("7", Array.Find(FindAll<UnityEngine.UI.RawImage>(), i => i.name == "Current Slide").texture.name);
        Run("press enter", "wait 1");
        Assert.Equal("Scene3", SceneName);
    }

    [Fact]
    public void StartOpensThePrologueElseTheLastChapterSaved()
    {
        // With nothing saved, Start plays the six-slide prologue.
        Run("button StartButtton", "wait 0.5");
        Assert.Equal("Game", SceneName);
        Shows("text: Space / Enter / LMB — next     1/6");
        Restart();
        OpenChapter("Level2");
        Restart();
        // Once Level2 is saved and the game restarted, Start goes straight to Level2.
        Run("button StartButtton", "wait 1");
        Assert.Equal("Level2", SceneName);
        // A saved Scene3 goes through the slide before the Examiner again.
        Restart();
        Run("button LoadButton", "button Scene3", "wait 0.5", "press space", "wait 1");
        Restart();
        Run("button StartButtton", "wait 0.5");
        Shows("scene: Game", "start the fight     1/1");
    }

    [Fact]
    public void LanguageButtonsRelabelAtOnceAndAreRemembered()
    {
        // Choosing Russian relabels the menu and settings at once, without a restart.
        Run("button SettingButton", "button Russian");
        Shows("button: StartButtton [Старт]", "button: LoadButton [Загрузить]", "button: SettingButton [Настройки]",
            "button: CreatorsButton [Авторы]", "button: ExitButton [Выйти]",
            "text: Настройки", "text: Язык", "text: Фоновый звук", "text: Звуковые эффекты");
        // The labels stay Russian after Restart, so the language is stored; switching back to
        // English is stored the same way.
        Restart();
        Run("button LoadButton");
        Shows("button: StartButtton [Старт]", "text: Загрузить", "button: Level1 [Глава 1. Медвежий лес]");
        Run("button SettingButton", "button English");
        Shows("button: StartButtton [Start]", "text: Settings", "text: Background audio");
        Restart();
        Shows("button: StartButtton [Start]");
    }

    [Fact]
    public void VolumeSlidersShowPercentagesAndSetAndRememberTheVolumes()
    {
        Run("button SettingButton");
        // The default volumes are 0.3 and 0.8, shown as whole percentages.
        Shows("text: 30%", "slider: Background audio Slider = 0.3", "text: 80%", "slider: Sound effects Slider = 0.8");
        // 0.755 shows as 76%, so the percentage is rounded rather than cut off; the volumes are
        // compared to 3 decimal places.
        Run("slider Background audio Slider 0.755", "slider Sound effects Slider 0.2");
        Shows("text: 76%", "text: 20%");
        Assert.Equal(0.755f, AudioManager.Instance.BackgroundVolume, 3);
        Assert.Equal(0.2f, AudioManager.Instance.EffectsVolume, 3);
        // Restart keeps both volumes, and the sliders show them again when settings reopen.
        Restart();
        Assert.Equal(0.755f, AudioManager.Instance.BackgroundVolume, 3);
        Assert.Equal(0.2f, AudioManager.Instance.EffectsVolume, 3);
        Run("button SettingButton");
        Shows("text: 76%", "text: 20%", "slider: Sound effects Slider = 0.2");
    }
}
