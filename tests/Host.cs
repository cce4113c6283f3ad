using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Drives the player's scenes through the stand-in's loop as the player does, with the time
/// advanced by the test, the console dialog answered and the log captured.
/// </summary>
internal class Host
{
    public readonly string dir = Directory.CreateTempSubdirectory().FullName;
    public readonly StringWriter log = new StringWriter();

    /// <summary>A fresh program: no file picked, no delay, no social law, the scene loaded.</summary>
    public Host(int scene = 0)
    {
        foreach (PropertyInfo path in typeof(FileManager).GetProperties(BindingFlags.Static | BindingFlags.Public))
            path.SetValue(null, null);
        typeof(AgentDelayProbText).GetProperty("agentDelayProb").SetValue(null, 0f);
        SocialLaws._socialRules.Clear();
        SocialLaws._socialRulesStat.Clear();
        PlayerLoop.quit = false;
        Time.time = 0;
        Console.SetOut(log);
        Scenes.Register();
        PlayerLoop.LoadScene(scene);
        PlayerLoop.Frame();
    }

    public string Write(string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>Works a control, answering its dialog if it opens one, then runs a frame.</summary>
    public void Control(string control, string answer = "")
    {
        Console.SetIn(new StringReader(answer + "\n"));
        Scenes.Control(control);
        PlayerLoop.Frame();
    }

    /// <summary>Picks map, scenario and output, sets the agent slider and starts the simulation.</summary>
    public void Start(string map, string scenario, int agents, string before = null)
    {
        Control("1", map);
        Control("2", scenario);
        Control("3", Path.Combine(dir, "output.txt"));
        Control("6 " + agents);
        if (before != null)
            Control(before);
        Control("8");
        PlayerLoop.Frame();
    }

    /// <summary>Runs frames a quarter of a second apart: one step a frame once two seconds have passed.</summary>
    public void Run(int frames, KeyCode? key = null)
    {
        for (int i = 0; i < frames; i++)
        {
            if (key.HasValue)
                Input.PressKey(key.Value);
            Time.time += 0.25f;
            PlayerLoop.Frame();
        }
    }

    /// <summary>Runs the simulation until it has written its results, and returns them.</summary>
    public string[] Results()
    {
        string output = Path.Combine(dir, "output.txt");
        for (int i = 0; i < 1000 && !File.Exists(output); i++)
            Run(1);
        return File.ReadAllLines(output);
    }

    public string label(string start) => PlayerLoop.labels.Find(l => l.StartsWith(start));

    public static string Repository(string path)
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets")))
            dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, path);
    }
}
