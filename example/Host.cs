// The host: does the Unity player's part (boot, scenes, prefabs) and feeds the user's keys and mouse.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    static bool _quit;

    // Boots the engine, registers the scenes and prefabs, and opens the main menu.
    public static void Boot()
    {
        _quit = false;
        Engine.Boot(typeof(DefaultNamespace.MainMenu).Assembly);
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Step(3);
    }

    // Runs one command line; false once the run should end (quit, or the game asked to quit).
    public static bool Run(string commandLine)
    {
        if (_quit) return false;
        int commentStart = commandLine.IndexOf('#');
        string line = (commentStart >= 0 ? commandLine.Substring(0, commentStart) : commandLine).Trim();
        if (line.Length == 0) return true;
        Console.WriteLine("> " + line);
        string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1] : null;
        // Object names may hold spaces: a button's name is the rest of the line, a slider's all but the value.
        string rest = line.Substring(parts[0].Length).Trim();
        try { Execute(parts, arg, rest); }
        catch (ArgumentException e) { Console.WriteLine("error: " + e.Message); }
        if (Engine.QuitRequested) _quit = true;
        return !_quit;
    }

    // A press or click is down one frame and up the next before the next command runs.
    static void Execute(string[] parts, string arg, string rest)
    {
        switch (parts[0])
        {
            case "wait": Engine.Wait(Number(arg)); break;
            case "press": InputSystemProbe.Press(arg); Engine.Step(2); break;
            case "hold": InputSystemProbe.Hold(arg); break;
            case "release": InputSystemProbe.Release(arg); break;
            case "click": InputSystemProbe.Click(); Engine.Step(2); break;
            case "look": InputSystemProbe.Look(Number(arg), Number(parts.Length > 2 ? parts[2] : "0")); Engine.Step(); break;
            case "button":
                if (UiProbe.Click(rest)) Engine.Step();
                else Console.WriteLine("error: no button " + rest);
                break;
            case "slider":
                string slider = rest.Substring(0, Math.Max(0, rest.Length - parts[parts.Length - 1].Length)).Trim();
                if (!UiProbe.Drag(slider, Number(parts[parts.Length - 1])))
                    Console.WriteLine("error: no slider " + slider);
                break;
            case "show": Console.Write(Show()); break;
            case "quit": _quit = true; break;
            default: Console.WriteLine("error: unknown command " + parts[0]); break;
        }
    }

    // What is on screen now.
    public static string Show()
    {
        var text = new StringBuilder();
        text.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        text.AppendLine("cursor: " + Cursor.lockState + (Cursor.visible ? ", visible" : ", hidden"));
        foreach (string ui in UiProbe.Describe()) text.AppendLine(ui);
        foreach (string box in Engine.GuiTexts) text.AppendLine("box: " + box);
        // A paused listener plays nothing aloud.
        if (!AudioListener.pause)
            foreach (AudioSource source in UnityEngine.Object.FindObjectsByType<AudioSource>())
                foreach (string clip in source.PlayingClips) text.AppendLine("playing: " + clip);
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            if (root.activeSelf) text.AppendLine("object: " + root.name + " " + Format(root.transform.position));
        return text.ToString();
    }

    static float Number(string text)
        => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;

    static string Format(Vector3 v)
        => string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", Math.Round(v.x, 1) + 0d, Math.Round(v.y, 1) + 0d, Math.Round(v.z, 1) + 0d);
}
