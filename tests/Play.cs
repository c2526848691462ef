using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh run of the game through the host for each test: its own PlayerPrefs file, the log kept,
/// and no exception allowed in the game's code.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    protected readonly string PrefsFile = Path.GetTempFileName();

    protected Play(string language = "en_US")
    {
        File.WriteAllText(PrefsFile, language == null ? "" : "Language=" + language + "\n");
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Engine.Logged += Log.Add;
        Host.Boot();
    }

    /// <summary>Host commands, as a user plays.</summary>
    protected void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Run(command);
    }

    /// <summary>A fresh start of the program on the same PlayerPrefs file.</summary>
    protected void Restart() => Host.Boot();

    protected static string Screen => Host.Show();
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();
    protected static T[] FindAll<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>();
    protected static string SceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Opens a chapter from the main menu's Load window and lets its loading finish.</summary>
    protected void OpenChapter(string sceneName)
    {
        Run("button LoadButton", "button " + sceneName, "wait 1");
        Assert.Equal(sceneName, SceneName);
    }

    /// <summary>Steps frames until the condition holds, at most the given seconds of game time.</summary>
    protected static bool Until(Func<bool> condition, float seconds)
    {
        for (var frames = 0; frames < seconds * 60f; frames++)
        {
            if (condition()) return true;
            Engine.Step();
        }
        return condition();
    }

    public void Dispose()
    {
        Engine.Logged -= Log.Add;
        File.Delete(PrefsFile);
        Assert.DoesNotContain(Log, line => line.StartsWith("[exception]"));
    }
}
