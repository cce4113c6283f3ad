/*
 * Runs the scripts in a console. It registers and loads a scene, then each pass of the loop sets
 * Time.time from a stopwatch and runs one frame. A scene that fills Scenes.controls is driven by
 * typed lines, with one frame per line and its UI texts printed after. Otherwise, mapped keys go
 * to Input and GUI labels are printed when they change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// Hosts the scripts: registers the scenes, loads the menu (or, with "samples", the samples scene)
/// and runs frames with Time.time in real seconds until Application.Quit, or until standard input
/// ends where a scene reads it.
/// </summary>
public static class Program
{
    /// <summary>
    /// Console keys with no entry here are read and dropped.
    /// </summary>
    private static readonly Dictionary<ConsoleKey, KeyCode> keys = new Dictionary<ConsoleKey, KeyCode>
    {
        [ConsoleKey.Spacebar] = KeyCode.Space,
        [ConsoleKey.RightArrow] = KeyCode.RightArrow,
        [ConsoleKey.R] = KeyCode.R,
        [ConsoleKey.Escape] = KeyCode.Escape,
    };

    public static void Main(string[] args)
    {
        Scenes.Register();
        PlayerLoop.LoadScene(Array.IndexOf(args, "samples") >= 0 ? Scenes.Samples : 0);
        Stopwatch clock = Stopwatch.StartNew();
        object shownControls = null;
        string shownLabels = "";
        while (!PlayerLoop.quit)
        {
            Time.time = (float)clock.Elapsed.TotalSeconds;
            if (Scenes.controls != null)
            {
                // This is a reference check. Each scene build makes a new list, so a newly loaded
                // console scene prints its controls once, after a frame has run its Start methods.
                if (shownControls != Scenes.controls)
                {
                    shownControls = Scenes.controls;
                    PlayerLoop.Frame();
                    Scenes.PrintControls();
                    Scenes.PrintTexts();
                }
                string line = Console.ReadLine();
                if (line == null)
                    break;
                Scenes.Control(line);
                PlayerLoop.Frame();
                Scenes.PrintTexts();
                continue;
            }
            shownControls = null;
            // Console.KeyAvailable throws when input is redirected, so that is checked first.
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                if (keys.TryGetValue(Console.ReadKey(true).Key, out KeyCode key))
                    Input.PressKey(key);
            }
            PlayerLoop.Frame();
            string labels = string.Join("   ", PlayerLoop.labels);
            if (labels != shownLabels)
            {
                shownLabels = labels;
                Console.WriteLine(labels);
            }
            Thread.Sleep(10);
        }
    }
}
