// Stand-in for the Unity engine (not the engine itself): objects, components and the transform
// hierarchy, as far as the scripts in src/ and the host's scene building use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Engine.Clone(original, null);
            clone.transform.position = position;
            return Engine.Awaken(clone);
        }

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            Engine.Awaken(Engine.Clone(original, parent));

        /// <summary>
        /// Destroys at once here, unlike Unity, which waits until the end of the frame; and only a
        /// GameObject is accepted, as the cast throws for a component, which Unity would remove.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = (GameObject)obj;
            go.transform.SetParent(null);
            foreach (var t in go.transform.Hierarchy().ToList())
            {
                Engine.scene.Remove(t.gameObject);
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(c => c.destroyed = true);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.ActiveComponents().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        /// <summary>A new object is in the loaded scene; Engine.KeepOut takes a prefab out of it.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.scene.Add(this);
        }

        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is called here, unlike Unity, where changing activation calls
        /// them.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            return Add((Component)Activator.CreateInstance(type));
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => transform.Hierarchy().Where(t => t.gameObject.activeInHierarchy)
            .SelectMany(t => t.gameObject.components).OfType<T>().FirstOrDefault();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    /// <summary>Position is the parent's position plus a local offset; there is no rotation or scale.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            var keep = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = keep;
        }

        public void SetAsFirstSibling() => MoveTo(0);
        public void SetAsLastSibling() => MoveTo(parent.children.Count - 1);

        void MoveTo(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }

        /// <summary>This transform and all below it, depth first.</summary>
        internal IEnumerable<Transform> Hierarchy() => children.SelectMany(c => c.Hierarchy()).Prepend(this);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }
}
