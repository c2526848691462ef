// Stand-in for Unity (not the engine): Time, Debug, Application, Cursor, Screen, GUI, Gizmos and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; timeScale = 1f; frameCount = 0; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log("log", message?.ToString());
        public static void LogWarning(object message, Object context = null) => Engine.Log("warning", message?.ToString());
        public static void LogError(object message, Object context = null) => Engine.Log("error", message?.ToString());
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        /// <summary>From the environment's language (LC_ALL, then LANG): ru… is Russian.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var language = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(language)) language = Environment.GetEnvironmentVariable("LANG") ?? "";
                return language.StartsWith("ru", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Russian : SystemLanguage.English;
            }
        }

        public static void Quit()
        {
            Engine.Log("log", "Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class GUI
    {
        /// <summary>Nothing is drawn: the text is kept for the host for this frame.</summary>
        public static void Box(Rect position, string text) => Engine.GuiTexts.Add(text);
    }

    /// <summary>Editor-only drawing: no effect in a player.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>Kept in memory; Save writes them to the file named by PLAYERPREFS_FILE (default
    /// playerprefs.prefs in the working folder), and Engine.Boot reads that file back.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is { Length: > 0 } path ? path : "playerprefs.prefs";

        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue)
            => values.TryGetValue(key, out var value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void Save() => File.WriteAllLines(FilePath, values.Select(pair => pair.Key + "=" + pair.Value));

        internal static void Reload()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var split = line.IndexOf('=');
                if (split > 0) values[line.Substring(0, split)] = line.Substring(split + 1);
            }
        }
    }
}
