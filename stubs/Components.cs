// Stand-in for the Unity engine (not the engine itself): renderers, the animator, UI, events and the
// navigation agent, with only the members that the scripts in src/ and the host call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Material
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component
    {
        Material own;
        /// <summary>Each renderer has a material of its own.</summary>
        public Material material => own ??= new Material();
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPositions(Vector3[] points) => Array.Copy(points, positions, Math.Min(points.Length, positions.Length));
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
    }

    public static class RectTransformUtility
    {
        /// <summary>The rect runs from anchoredPosition (its bottom left) by sizeDelta, in canvas units.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            float scale = rect.root.GetComponent<Canvas>().scaleFactor;
            Vector2 lo = rect.anchoredPosition * scale, hi = (rect.anchoredPosition + rect.sizeDelta) * scale;
            return screenPoint.x >= lo.x && screenPoint.x <= hi.x && screenPoint.y >= lo.y && screenPoint.y <= hi.y;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>UI is pressed by the host's click commands, never through the pointer.</summary>
    public class EventSystem : Behaviour
    {
        /// <summary>
        /// Always false in this stub, unlike Unity, where it reports whether the pointer is over a
        /// UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    /// <summary>Walks straight from corner to corner at its speed; there are no obstacles.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity { get; private set; }
        Vector3[] corners = new Vector3[0];
        int next;

        /// <summary>
        /// This stub always returns a straight two-corner path and true, unlike Unity, which
        /// searches the baked navmesh and can return false or a path around obstacles.
        /// </summary>
        public bool CalculatePath(Vector3 target, NavMeshPath path)
        {
            path.corners = new[] { transform.position, target };
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            corners = path.corners;
            next = 1;
            return true;
        }

        void Update()
        {
            velocity = Vector3.zero;
            if (next >= corners.Length) return;
            var way = corners[next] - transform.position;
            float step = speed * Time.deltaTime;
            if (way.magnitude <= step) transform.position = corners[next++];
            else transform.position += way.normalized * step;
            if (next < corners.Length) velocity = way.normalized * speed;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Persistent calls are the scene's own: a clone's event calls the clone.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<(object target, MethodInfo method, object argument)> persistent = new List<(object, MethodInfo, object)>();

        internal UnityEventBase Clone(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent.AddRange(persistent.Select(p => (remap(p.target), p.method, remap(p.argument))));
            return copy;
        }

        protected void InvokePersistent() => persistent.ForEach(p => p.method.Invoke(p.target, new[] { p.argument }));
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            InvokePersistent();
            listeners.ToList().ForEach(l => l());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            listeners.ToList().ForEach(l => l(arg0));
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) =>
            unityEvent.persistent.Add((call.Target, call.Method, argument));

        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object =>
            unityEvent.persistent.Add((call.Target, call.Method, argument));
    }
}
