/*
 * Play-mode tests drive the game with scripted Run commands and then assert on the Screen text and
 * the Log. They check that the forest ambience plays only in the game and Level1, that cues play
 * where they happen with a slight pitch change, and that the dialogue plays its blip. The nested
 * class passes a null language so that the system locale decides.
 */
using System;
using System.Linq;
using DefaultNamespace.Player;
using UnityEngine;
using Xunit;

/// <summary>Sound, and language (the saved choice is covered in MainMenuTests).</summary>
public class SoundAndLanguageTests : Play
{
    /// <summary>
    /// Screen line shown while the ambience plays, matched as a substring.
    /// </summary>
    const string Forest = "playing: ForestAmbience";

    [Fact]
    public void ForestAmbienceLoopsInGameAndLevel1AndStopsElsewhere()
    {
        Assert.DoesNotContain(Forest, Screen);
        Run("button StartButtton", "wait 0.5");
        Assert.Contains(Forest, Screen);
        GamePauseMenu.Toggle();
        Run("button Main Menu", "wait 0.5");
        Assert.DoesNotContain(Forest, Screen);
        OpenChapter("Level1");
        // The clip lasts 2 s; it loops.
        Run("wait 3");
        Assert.Contains(Forest, Screen);
        Run("press escape", "button Main Menu", "wait 0.5");
        OpenChapter("Level2");
        Assert.DoesNotContain(Forest, Screen);
    }

    [Fact]
    public void CuesPlayWhereTheyHappenWithASmallPitchChange()
    {
        OpenChapter("Level1");
        // Walking right first moves the seal well away from the origin, so the position check
        // below means something.
        Run("hold d", "wait 0.5", "release d", "wait 0.5", "click");
        Vector3 seal = Find<MiniSealPlayer>().transform.position;
        Assert.True(seal.magnitude > 1f);
        AudioSource swing = FindAll<AudioSource>().Single(source => source.name == "Sound PlayerSwing");
        Assert.Contains("[log] sound: PlayerSwing", Log);
        Assert.True(Vector3.Distance(seal, swing.transform.position) < 0.1f);
        // Pitch within 0.94 to 1.06 but not exactly 1 shows that an offset of up to about 6% was
        // applied.
        Assert.InRange(swing.pitch, 0.94f, 1.06f);
        Assert.NotEqual(1f, swing.pitch);
        // The swing source is expected to go away within 2 seconds once it finishes.
        Assert.True(Until(() => !FindAll<AudioSource>().Any(source => source.name == "Sound PlayerSwing"), 2));
    }

    [Fact]
    public void TheShrimpsDialoguePlaysTheBlip()
    {
        OpenChapter("LowPolyOfficeProps_LiteScene");
        // The blip must stay silent while walking up and sound only once e is pressed.
        Run("hold w", "wait 0.5", "release w");
        Assert.DoesNotContain("[log] sound: Dialogue Signal", Log);
        Run("press e");
        Assert.Contains("[log] sound: Dialogue Signal", Log);
    }

    /// <summary>The language with no saved choice, and a choice over the system's.</summary>
    public class NoSavedLanguage : Play
    {
        public NoSavedLanguage() : base(language: null) { }

        [Fact]
        public void WithoutASavedChoiceTheSystemLanguageDecides()
        {
            // Both locale variables are saved here so that the finally block can restore them for
            // later tests.
            string lang = Environment.GetEnvironmentVariable("LANG"), all = Environment.GetEnvironmentVariable("LC_ALL");
            try
            {
                // LC_ALL overrides LANG under POSIX locale rules, so it is cleared for LANG to
                // take effect.
                Environment.SetEnvironmentVariable("LC_ALL", null);
                Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
                Restart();
                Assert.Contains("button: StartButtton [Start]", Screen);
                Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
                Restart();
                Assert.Contains("button: StartButtton [Старт]", Screen);
                // Every screen follows: the loading screen and the slideshow's hint.
                Run("button StartButtton");
                Assert.Contains("text: Подготавливаем игру...", Screen);
                Run("wait 0.5");
                Assert.Contains("text: Пробел / Enter / ЛКМ — дальше     1/6", Screen);
                // A choice made wins over the system's language in the next run.
                Restart();
                // LANG is still ru_RU here, so English after the restart can only come from the
                // saved choice.
                Run("button SettingButton", "button English");
                Restart();
                Assert.Contains("button: StartButtton [Start]", Screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", lang);
                Environment.SetEnvironmentVariable("LC_ALL", all);
            }
        }
    }
}
