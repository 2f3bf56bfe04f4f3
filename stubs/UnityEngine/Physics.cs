// Stand-in for the Unity engine's physics: colliders are boxes in world space, Raycast returns the
// nearest one, and OnTriggerEnter goes to both objects when two colliders start to overlap and one of
// them is a trigger.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collision
    {
    }

    public class Rigidbody : Component
    {
    }

    public abstract class Collider : Component
    {
        static int count;
        [NonSerialized] internal readonly int id = ++count;
        internal bool isTrigger;
        public bool enabled = true;

        public Bounds bounds { get { return WorldBox(LocalCenter, LocalSize); } }
        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }

        Bounds WorldBox(Vector3 center, Vector3 size)
        {
            transform.World(out Vector3 position, out Quaternion rotation, out Vector3 scale);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = position + rotation * Vector3.Scale(scale, center + Vector3.Scale(corner, size));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) / 2, max - min);
        }

        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        internal Vector3 center;
        internal Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    /// <summary>
    /// A capsule is handled as the box around it here, for raycasts and triggers alike, while the
    /// engine uses the true capsule shape.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        internal Vector3 center;
        internal float radius = 0.5f, height = 2f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, height, radius * 2); } }
    }

    /// <summary>
    /// The mesh is reduced to a box of meshSize here; the engine's mesh collider follows the mesh
    /// itself.
    /// </summary>
    public class MeshCollider : Collider
    {
        /// <summary>The mesh's extent in its own units, around its pivot; the start gives it.</summary>
        internal Vector3 meshSize = Vector3.one;
        internal override Vector3 LocalCenter { get { return Vector3.zero; } }
        internal override Vector3 LocalSize { get { return meshSize; } }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // As in the engine, queries see the colliders where the last physics step left them; one
        // that came since is placed as it stands.
        static Dictionary<Collider, Bounds> stepped = new Dictionary<Collider, Bounds>();

        static Bounds BoundsOf(Collider collider)
        {
            return stepped.TryGetValue(collider, out Bounds box) ? box : collider.bounds;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity);
        }

        /// <summary>The nearest enabled collider of an active object within the distance; one that
        /// holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float nearest = maxDistance;
            foreach (Collider collider in Engine.colliders)
            {
                if (!collider.Live) continue;
                Bounds box = BoundsOf(collider);
                float enter = 0, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3 && enter <= exit; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                    float lo = axis == 0 ? box.min.x : axis == 1 ? box.min.y : box.min.z;
                    float hi = axis == 0 ? box.max.x : axis == 1 ? box.max.y : box.max.z;
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi) exit = -1;
                        continue;
                    }
                    float t0 = (lo - o) / d, t1 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t0, t1));
                    exit = Math.Min(exit, Math.Max(t0, t1));
                }
                bool inside = origin.x > box.min.x && origin.x < box.max.x && origin.y > box.min.y && origin.y < box.max.y && origin.z > box.min.z && origin.z < box.max.z;
                if (enter <= exit && !inside && enter <= nearest)
                {
                    nearest = enter;
                    hitInfo.collider = collider;
                    hitInfo.distance = enter;
                    hitInfo.point = origin + direction * enter;
                }
            }
            return hitInfo.collider != null;
        }

        internal static void StepTriggers()
        {
            var live = new List<(Collider, Bounds)>();
            stepped = new Dictionary<Collider, Bounds>();
            foreach (Collider collider in Engine.colliders)
            {
                if (!collider.Live) continue;
                stepped[collider] = collider.bounds;
                live.Add((collider, stepped[collider]));
            }
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i].Item1, b = live[j].Item1;
                    // No Rigidbody is looked for here; the engine sends trigger messages only when
                    // at least one of the two objects has one.
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || !live[i].Item2.Intersects(live[j].Item2)) continue;
                    var pair = a.id < b.id ? (a, b) : (b, a);
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            }
            touching = now;
            // Only OnTriggerEnter is ever sent here; the engine also sends OnTriggerStay and
            // OnTriggerExit.
            foreach (var (a, b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        static void SendTrigger(Collider to, Collider other)
        {
            foreach (Component component in to.gameObject.components.ToArray())
            {
                if (component is MonoBehaviour && to.Live && other.Live) Engine.Send(component, "OnTriggerEnter", other);
            }
        }

        internal static void Clear()
        {
            touching.Clear();
            stepped.Clear();
        }
    }
}
