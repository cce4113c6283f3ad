// Stand-in for the frame loop that the Unity player runs, and for the engine's static services the
// scripts read (Time, Input, Application, SceneManager, Debug, Screen). Whoever hosts the scripts
// (the player, or a test) registers the scenes, loads one, sets the time and input, and runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static List<GameObject> objects = new List<GameObject>();
        private static int? _sceneToLoad;

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool quit { get; set; }

        /// <summary>The texts GUILayout.Label drew in the last frame.</summary>
        public static List<string> labels { get; } = new List<string>();

        public static IEnumerable<GameObject> sceneObjects => objects;

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>Replaces every object of the loaded scene with what the scene's builder makes.</summary>
        public static void LoadScene(int buildIndex)
        {
            objects = new List<GameObject>();
            scenes[buildIndex]();
        }

        /// <summary>An object that stands for a prefab: out of the scene, and called by nothing.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        /// <summary>
        /// Start once for each new component, then Update and OnGUI for all; a scene asked for during
        /// the frame is loaded at its end.
        /// </summary>
        public static void Frame()
        {
            List<Component> fresh;
            while ((fresh = Components().Where(c => !c.started).ToList()).Count > 0)
            {
                foreach (Component component in fresh)
                {
                    component.started = true;
                    Call(component, "Start");
                }
            }
            foreach (Component component in Components().ToList())
                Call(component, "Update");
            labels.Clear();
            foreach (Component component in Components().ToList())
                Call(component, "OnGUI");
            Input.EndFrame();
            if (_sceneToLoad is int index)
            {
                _sceneToLoad = null;
                LoadScene(index);
            }
        }

        internal static void Add(GameObject gameObject)
        {
            gameObject.inScene = true;
            objects.Add(gameObject);
            foreach (Component component in gameObject.components)
                Call(component, "Awake");
        }

        /// <summary>
        /// Calls a message method found by name, whatever its access; as in Unity, an exception is
        /// written to the log and the frame goes on.
        /// </summary>
        internal static void Call(Component component, string method)
        {
            MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                info?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        internal static void RequestScene(int buildIndex) => _sceneToLoad = buildIndex;

        private static IEnumerable<Component> Components() => objects.SelectMany(o => o.components);
    }

    public static class Time
    {
        /// <summary>Seconds since the start, set by the host.</summary>
        public static float time { get; set; }
    }

    public enum KeyCode { Space, RightArrow, R, Escape }

    /// <summary>
    /// Input that the host sets: a pressed key is down, and held, for the next frame only; so is a
    /// turn of the wheel.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3];
        private static float wheel;

        public static Vector3 mousePosition { get; set; }

        public static void PressKey(KeyCode key) => pressed.Add(key);

        public static void SetMouseButton(int button, bool held) => buttons[button] = held;

        public static void TurnWheel(float amount) => wheel = amount;

        public static bool GetKey(KeyCode key) => pressed.Contains(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetMouseButton(int button) => buttons[button];

        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? wheel : 0;

        internal static void EndFrame()
        {
            pressed.Clear();
            wheel = 0;
        }
    }

    public static class Application
    {
        public static void Quit() => PlayerLoop.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.RequestScene(sceneBuildIndex);
    }
}
