// Stand-in for the Unity engine (not the engine itself): the scene, the frame loop, cloning, time,
// input, the screen and the log. The host loads a scene with Engine.Load and runs Engine.Frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameLength = 1f / 60;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly HashSet<Component> started = new HashSet<Component>();

        /// <summary>Destroys the loaded scene, lets build make the new one, then runs every Awake in creation order.</summary>
        public static void Load(Action build)
        {
            foreach (var go in scene.ToList()) Object.Destroy(go);
            started.Clear();
            Input.Reset();
            build();
            // Awake is called here for inactive objects too, unlike Unity, which calls it only
            // once an object is active.
            foreach (var c in scene.SelectMany(g => g.components).ToList()) Call(c, "Awake");
        }

        /// <summary>Takes a prefab out of the scene: it is only there to be cloned.</summary>
        public static void KeepOut(GameObject prefab)
        {
            foreach (var t in prefab.transform.Hierarchy()) scene.Remove(t.gameObject);
        }

        public static void Frame()
        {
            Physics.Step();
            foreach (var c in ActiveComponents().Where(started.Add)) Call(c, "Start");
            foreach (var c in ActiveComponents().Where(started.Contains)) Call(c, "Update");
            Input.EndFrame();
        }

        internal static List<Component> ActiveComponents() =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();

        /// <summary>Calls a script's method by name, private or not; an exception is printed and play goes on.</summary>
        internal static void Call(Component c, string method, params object[] args)
        {
            if (c.destroyed) return;
            try
            {
                c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"{e.InnerException.GetType().Name}: {e.InnerException.Message}");
            }
        }

        internal static GameObject Awaken(GameObject root)
        {
            foreach (var c in root.transform.Hierarchy().SelectMany(t => t.gameObject.components).ToList()) Call(c, "Awake");
            return root;
        }

        /// <summary>Clones the hierarchy; the copies' public fields that point into it point at the copies.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = CloneTree(original, parent, map);
            // Only public fields are copied to the clone here; Unity's Instantiate also copies
            // private fields marked SerializeField.
            foreach (var pair in map.Where(p => p.Key is Component))
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, original.transform.GetType()) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1))
                map[c] = copy.Add((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in original.transform.children)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out var copy): return copy;
                case UnityEventBase e: return e.Clone(v => Remap(v, map));
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                default: return value;
            }
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// A fixed 1/60 second scaled by timeScale, unlike Unity, where deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.FrameLength * timeScale;
    }

    /// <summary>Set by the host: the pointer, the held buttons and keys, and the scroll wheel for one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static float scroll;
        public static readonly HashSet<string> keys = new HashSet<string>();
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();

        public static bool GetKey(string name) => keys.Contains(name);
        /// <summary>
        /// Only the scroll wheel axis is read here; in Unity other axes such as Horizontal follow
        /// their input.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0;
        public static bool GetMouseButton(int button) => held.Contains(button);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetMouseButtonUp(int button) => up.Contains(button);

        public static void Press(int button)
        {
            if (held.Add(button)) down.Add(button);
        }

        public static void Release(int button)
        {
            if (held.Remove(button)) up.Add(button);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            scroll = 0;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            keys.Clear();
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 here, unlike Unity, where this is the actual window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }
}
