// Stand-in for the Unity engine (not the engine itself): axis-aligned box colliders, raycasts,
// trigger overlaps and a camera that looks straight down.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Boxes here sit at the transform's position plus center and span size, and Collider itself
    /// carries center and size, which Unity keeps on BoxCollider.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;

        internal bool Overlaps(Collider o)
        {
            Vector3 a = min, b = max, c = o.min, d = o.max;
            for (int i = 0; i < 3; i++)
                if (a[i] >= d[i] || c[i] >= b[i]) return false;
            return true;
        }

        /// <summary>The slab test: where the ray enters the box, with the point on the face it enters by.</summary>
        internal bool Hit(Ray ray, out float distance, out Vector3 point)
        {
            Vector3 lo = min, hi = max;
            float near = 0, far = float.MaxValue;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (d == 0)
                {
                    if (o < lo[i] || o > hi[i]) far = -1;
                    continue;
                }
                float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                far = Math.Min(far, t2);
            }
            distance = near;
            point = ray.origin + ray.direction * near;
            if (axis >= 0) point[axis] = ray.direction[axis] > 0 ? lo[axis] : hi[axis];
            return near <= far;
        }
    }

    public class BoxCollider : Collider { }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        static readonly Dictionary<Collider, HashSet<Collider>> touching = new Dictionary<Collider, HashSet<Collider>>();

        /// <summary>
        /// A ray that starts inside a box hits it at distance 0 here, unlike Unity, which skips
        /// colliders that contain the ray's origin. RaycastHit is filled with only point and
        /// transform.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            bool found = false;
            foreach (var c in Engine.ActiveComponents().OfType<Collider>())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, out var distance, out var point) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hit = new RaycastHit { point = point, transform = c.transform };
                    found = true;
                }
            return found;
        }

        /// <summary>The physics step: a trigger's scripts hear when overlaps with other colliders begin and end.</summary>
        internal static void Step()
        {
            var all = Engine.ActiveComponents().OfType<Collider>().ToList();
            foreach (var trigger in all.Where(c => c.isTrigger))
            {
                var now = all.Where(o => o != trigger && trigger.Overlaps(o)).ToHashSet();
                var before = touching.GetValueOrDefault(trigger) ?? new HashSet<Collider>();
                touching[trigger] = now;
                foreach (var o in now.Except(before)) Send(trigger, "OnTriggerEnter", o);
                foreach (var o in before.Except(now)) Send(trigger, "OnTriggerExit", o);
            }
        }

        /// <summary>
        /// Only the trigger's own object hears the message here, while Unity also messages the
        /// other collider's object.
        /// </summary>
        static void Send(Collider trigger, string message, Collider other) =>
            trigger.gameObject.components.ToList().ForEach(c => Engine.Call(c, message, other));
    }

    /// <summary>Looks straight down from its position, with a 60 degree field of view over the screen's height.</summary>
    public class Camera : Behaviour
    {
        static readonly float focal = Screen.height / 2f / MathF.Tan(MathF.PI / 6);

        /// <summary>
        /// Any Camera is returned here, while Unity returns only a camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            float depth = c.y - p.y;
            return new Vector3(Screen.width / 2f + (p.x - c.x) * focal / depth, Screen.height / 2f + (p.z - c.z) * focal / depth, depth);
        }

        public Ray ScreenPointToRay(Vector3 s) =>
            new Ray(transform.position, new Vector3((s.x - Screen.width / 2f) / focal, -1, (s.y - Screen.height / 2f) / focal));
    }
}
