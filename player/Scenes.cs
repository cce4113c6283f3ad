/*
 * Builds each scene in code and registers the builders with PlayerLoop under build indexes 0, 1
 * and Samples. The menu and samples builders fill controls with numbered actions. The host prints
 * them, passes each typed line to Control, runs a frame and calls PrintTexts. The simulation
 * builder clears controls, which sends the host to its keyboard loop. Serialize wires components
 * together after they are added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The program's scenes, built in code in place of Unity's scene files: build index 0 is the
/// settings menu and 1 the simulation; the samples scene, opened in place of the menu, stands for
/// the sample scenes of the file browser and TextMeshPro. A console scene lists its controls, which
/// the host works.
/// </summary>
public static class Scenes
{
    public const int Samples = 2;

    /// <summary>The controls of the loaded console scene, numbered from 1; null in the simulation.</summary>
    public static List<(string name, Action<float> use)> controls;

    /// <summary>
    /// Must run before PlayerLoop.LoadScene, whose dictionary lookup throws for an unregistered
    /// index.
    /// </summary>
    public static void Register()
    {
        PlayerLoop.RegisterScene(0, BuildMenu);
        PlayerLoop.RegisterScene(1, BuildSimulation);
        PlayerLoop.RegisterScene(Samples, BuildSamples);
    }

    /// <summary>Works one control: its number, and a value for a slider ("6 35").</summary>
    public static void Control(string line)
    {
        // Runs of spaces count as one, so "6   35" gives two words. Words past the second are
        // ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float value = 0;
        // Rejects an empty line, a number outside 1 to controls.Count, or a value that is not an
        // invariant-culture float, so "6 3.5" passes and "6 3,5" is refused. With no second word,
        // value stays 0, which the button entries ignore.
        if (words.Length == 0 || !int.TryParse(words[0], out int number) || number < 1 || number > controls.Count
            || words.Length > 1 && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            Console.WriteLine("Unknown control: " + line);
            return;
        }
        // Numbers start at 1, so "8" in the menu works Start, the eighth entry.
        controls[number - 1].use(value);
    }

    public static void PrintControls()
    {
        Console.WriteLine("Controls (type the number, and a value for a slider):");
        for (int i = 0; i < controls.Count; i++)
            Console.WriteLine($"  {i + 1} {controls[i].name}");
    }

    /// <summary>The texts of the scene's UI, and the size of an image's texture, one line an object.</summary>
    public static void PrintTexts()
    {
        // Only objects of the loaded scene are listed, so prefabs never print. An object with both
        // a Text and a RawImage prints two lines.
        foreach (GameObject o in PlayerLoop.sceneObjects)
        {
            if (o.GetComponent<Text>() is Text text)
                Console.WriteLine($"{o.name}: {text.text}");
            if (o.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI textMesh)
                Console.WriteLine($"{o.name}: {textMesh.text}");
            // The null-conditional skips objects without a RawImage, and the pattern skips a
            // RawImage whose texture is still null.
            if (o.GetComponent<RawImage>()?.texture is Texture texture)
                Console.WriteLine($"{o.name}: texture {texture.width} x {texture.height}");
        }
    }

    private static void BuildMenu()
    {
        // These five labels are in the scene before FileManager is added, so they already exist
        // when its Awake runs inside AddComponent.
        foreach (string name in new[] { "SelectedMapFileText", "SelectedScenarioFileText", "SelectedOutputFileText", "SelectedPathsFileText", "SelectedSocialRulesFileText" })
            new GameObject(name).AddComponent<Text>().text = "No file selected";
        var fileManager = new GameObject("FileManager").AddComponent<FileManager>();
        var agentCount = new GameObject("AgentCountText");
        // Each Text is added before the script on the same object, so the script's Awake can reach
        // it through GetComponent.
        agentCount.AddComponent<Text>().text = "20 agents";
        var agentSlider = agentCount.AddComponent<AgentCountSliderText>();
        var delay = new GameObject("AgentDelayProbText");
        delay.AddComponent<Text>().text = "0";
        var delaySlider = delay.AddComponent<AgentDelayProbText>();
        var menu = new GameObject("SettingsMenu").AddComponent<SettingsMenu>();

        // List order sets the numbers: 6 and 7 are the sliders, whose textUpdate receives the
        // typed value, and 8 is Start.
        controls = new List<(string, Action<float>)>
        {
            ("Map file", v => fileManager.OpenMapFileExplorer()),
            ("Scenario file", v => fileManager.OpenScenarioFileExplorer()),
            ("Output file", v => fileManager.OpenOutputFileExplorer()),
            ("Paths file", v => fileManager.OpenPathsFileExplorer()),
            ("Social rules file", v => fileManager.OpenSocialRulesFileExplorer()),
            ("Agents slider (a count)", agentSlider.textUpdate),
            ("Delay probability slider (0 to 1)", delaySlider.textUpdate),
            ("Start", v => menu.onStartButton()),
        };
    }

    private static void BuildSimulation()
    {
        // A null list makes the host stop reading lines and switch to its keyboard loop.
        controls = null;
        var cameraObject = new GameObject("Main Camera");
        var camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        cameraObject.AddComponent<MoveCameraWithMouse>();
        cameraObject.AddComponent<ZoomWithMouseWheel>();

        // Prefabs stay out of the scene, so their Awake and Start wait until Instantiate copies
        // them in, and their fields can be filled directly here.
        var agentBody = PlayerLoop.Prefab("AgentCircle").AddComponent<AgentCircle>();
        agentBody._spriteRenderer = agentBody.gameObject.AddComponent<SpriteRenderer>();
        var target = PlayerLoop.Prefab("TargetSquare").AddComponent<TargetSquare>();
        target._spriteRenderer = target.gameObject.AddComponent<SpriteRenderer>();
        var numberText = PlayerLoop.Prefab("AgentNumberText");
        numberText.AddComponent<Renderer>();
        numberText.AddComponent<TextMesh>();

        var agentManager = new GameObject("AgentManager").AddComponent<AgentManager>();
        // AgentManager's Awake already ran inside AddComponent, so these fields are in place only
        // from Start on.
        Serialize(agentManager, "_agentBody", agentBody);
        Serialize(agentManager, "_target", target);
        Serialize(agentManager, "_numberText", numberText.AddComponent<AgentNumberText>());

        var passable = PlayerLoop.Prefab("PassableTileSquare").AddComponent<PassableTileSquare>();
        passable._spriteRenderer = passable.gameObject.AddComponent<SpriteRenderer>();
        // Passable tiles get a light grey base and a slightly darker offset grey; obstacles get a
        // dark grey.
        passable._baseColor = new Color(0.9f, 0.9f, 0.9f);
        passable._offsetColor = new Color(0.8f, 0.8f, 0.8f);
        var obstacle = PlayerLoop.Prefab("ObstacleTileSquare").AddComponent<ObstacleTileSquare>();
        obstacle._spriteRenderer = obstacle.gameObject.AddComponent<SpriteRenderer>();
        obstacle._color = new Color(0.2f, 0.2f, 0.2f);

        // Built last, so the AgentManager and camera handed to it already exist in the scene. Its
        // own Awake likewise runs before these fields are set.
        var grid = new GameObject("GridManager").AddComponent<GridManager>();
        Serialize(grid, "_passableSquare", passable);
        Serialize(grid, "_obstacleSquare", obstacle);
        Serialize(grid, "_agentManager", agentManager);
        Serialize(grid, "_transform", cameraObject.transform);
        Serialize(grid, "_cam", camera);
        Serialize(grid, "_gridTimer", PlayerLoop.Prefab("GridTimer").AddComponent<GridTimer>());
        Serialize(grid, "_gridAgentCountField", PlayerLoop.Prefab("AgentCountField").AddComponent<AgentCountField>());
    }

    private static void BuildSamples()
    {
        // The image opener outputs to a RawImage and the others to a Text; each sits on an object
        // named after its sample type.
        Button openImage = CanvasSample<CanvasSampleOpenFileImage, RawImage>();
        Button openText = CanvasSample<CanvasSampleOpenFileText, Text>();
        Button openTexts = CanvasSample<CanvasSampleOpenFileTextMultiple, Text>();
        Button saveImage = CanvasSample<CanvasSampleSaveFileImage, Text>();
        Button saveText = CanvasSample<CanvasSampleSaveFileText, Text>();

        var dropdown = new GameObject("Dropdown").AddComponent<TMP_Dropdown>();
        var dropdownWithPlaceholder = new GameObject("Dropdown with placeholder").AddComponent<TMP_Dropdown>();
        dropdownWithPlaceholder.value = -1;
        var dropdownSample = new GameObject("DropdownSample");
        var sample = dropdownSample.AddComponent<DropdownSample>();
        // The text field gets a TextMeshProUGUI on the sample's own object, which PrintTexts lists
        // under the name DropdownSample.
        Serialize(sample, "text", dropdownSample.AddComponent<TextMeshProUGUI>());
        Serialize(sample, "dropdownWithoutPlaceholder", dropdown);
        Serialize(sample, "dropdownWithPlaceholder", dropdownWithPlaceholder);
        var dropdownButton = dropdownSample.AddComponent<Button>();
        dropdownButton.onClick.AddListener(sample.OnButtonClick);

        // Dropdown entries set value directly and truncate the typed number: "7 2.9" sets 2, and
        // "7" alone sets 0.
        controls = new List<(string, Action<float>)>
        {
            ("Open an image (.png)", v => openImage.onClick.Invoke()),
            ("Open a text file", v => openText.onClick.Invoke()),
            ("Open several files", v => openTexts.onClick.Invoke()),
            ("Save the red image", v => saveImage.onClick.Invoke()),
            ("Save the sample text", v => saveText.onClick.Invoke()),
            ("Dropdown button", v => dropdownButton.onClick.Invoke()),
            ("Dropdown (a value)", v => dropdown.value = (int)v),
            ("Dropdown with placeholder (a value)", v => dropdownWithPlaceholder.value = (int)v),
        };
    }

    /// <summary>A canvas sample on an object with its Button and its output; returns the Button.</summary>
    private static Button CanvasSample<TSample, TOutput>() where TSample : Component, new() where TOutput : Component, new()
    {
        // The object's name is the sample type's name, the prefix PrintTexts puts on its lines.
        var sample = new GameObject(typeof(TSample).Name);
        Button button = sample.AddComponent<Button>();
        // Arguments evaluate left to right, so the sample's Awake runs before its output component
        // is added, and the output field is set only after both Awakes.
        Serialize(sample.AddComponent<TSample>(), "output", sample.AddComponent<TOutput>());
        return button;
    }

    /// <summary>Sets a serialized field, as Unity's scene loader does.</summary>
    private static void Serialize(object component, string field, object value)
    {
        // Private fields of a base class are not found. A name that matches nothing gives null
        // from GetField and a NullReferenceException here.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }
}
