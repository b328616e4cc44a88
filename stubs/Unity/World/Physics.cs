// Stand-in for the Unity engine (UnityEngine): physics as boxes (Collider, BoxCollider, CharacterController, Rigidbody, Physics.Raycast, triggers). Not Unity's code; written from what the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A collider's shape in world space: centre, three unit axes and the half extents along them.
    internal class StubBox
    {
        public Vector3 c;
        public Vector3[] u = new Vector3[3];
        public float[] h = new float[3];

        public StubBox(Vector3 centre, Quaternion rot, Vector3 half)
        {
            c = centre;
            u[0] = rot * Vector3.right; u[1] = rot * Vector3.up; u[2] = rot * Vector3.forward;
            h[0] = Mathf.Abs(half.x); h[1] = Mathf.Abs(half.y); h[2] = Mathf.Abs(half.z);
        }

        public Vector3 Extents
        {
            get
            {
                Vector3 e = Vector3.zero;
                for (int i = 0; i < 3; i++)
                    e += new Vector3(Mathf.Abs(u[i].x), Mathf.Abs(u[i].y), Mathf.Abs(u[i].z)) * h[i];
                return e;
            }
        }

        // Slab test in the box's own frame; a ray starting inside (or behind) the box does not hit it.
        public bool Ray(Vector3 o, Vector3 d, out float t)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 p = o - c;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(u[i], p), f = Vector3.Dot(u[i], d);
                if (Mathf.Abs(f) < 1e-9f)
                {
                    if (Mathf.Abs(e) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - e) / f, t2 = (h[i] - e) / f;
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            t = tmin;
            return tmin >= 0;
        }

        // Separating-axis test of two oriented boxes; touching faces do not count as overlap.
        public bool Overlaps(StubBox b)
        {
            var axes = new List<Vector3>(15);
            for (int i = 0; i < 3; i++)
            {
                axes.Add(u[i]); axes.Add(b.u[i]);
                for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(u[i], b.u[j]));
            }
            Vector3 t = b.c - c;
            foreach (var l in axes)
            {
                if (l.sqrMagnitude < 1e-8f) continue;
                float r = 0;
                for (int i = 0; i < 3; i++)
                    r += Mathf.Abs(Vector3.Dot(u[i], l)) * h[i] + Mathf.Abs(Vector3.Dot(b.u[i], l)) * b.h[i];
                if (Mathf.Abs(Vector3.Dot(t, l)) >= r) return false;
            }
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual StubBox StubShape() { return null; }

        public Bounds bounds
        {
            get
            {
                var b = StubShape();
                return b == null ? new Bounds(transform.position, Vector3.zero) : new Bounds(b.c, b.Extents * 2);
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override StubBox StubShape()
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            return new StubBox(t.position + r * Vector3.Scale(center, s), r, Vector3.Scale(size, s) * 0.5f);
        }
    }

    /// <summary>
    /// Nothing moves a Rigidbody here: velocity is never integrated and gravity is never applied.
    /// Unity moves a non-kinematic body on each physics step.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Collision
    {
    }

    public class ControllerColliderHit
    {
        public Vector3 normal, moveDirection;
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f, stepOffset = 0.3f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        // Upright box around the capsule (it does not turn with the transform, as in Unity).
        internal override StubBox StubShape()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            float hy = Mathf.Max(height * Mathf.Abs(s.y) * 0.5f, r);
            return new StubBox(transform.position, Quaternion.identity, new Vector3(r, hy, r));
        }

        // Moves by motion; lands on top of a solid collider whose top the feet pass (or step up to) on the way.
        public void Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 start = t.position;
            StubBox before = StubShape();
            float feet0 = before.c.y - before.h[1];
            // The move is never blocked sideways or from above, and only landing on a top surface
            // changes it. Unity stops the controller against any collider in its path.
            t.position = start + motion;
            StubBox after = StubShape();
            float feet1 = after.c.y - after.h[1];
            float reach = feet0 + (motion.y <= 0 ? stepOffset : 1e-4f);
            Collider ground = null;
            float top = float.NegativeInfinity;
            foreach (var c in Physics.StubColliders())
            {
                if (c.isTrigger || Physics.StubRelated(this, c)) continue;
                Bounds b = c.bounds;
                float y = b.max.y;
                if (y < feet1 || y > reach || y <= top) continue;
                Vector3 p = after.c;
                if (p.x < b.min.x - 1e-4f || p.x > b.max.x + 1e-4f || p.z < b.min.z - 1e-4f || p.z > b.max.z + 1e-4f) continue;
                ground = c; top = y;
            }
            isGrounded = ground != null;
            if (isGrounded)
            {
                t.position += new Vector3(0, top - feet1, 0);
                var hit = new ControllerColliderHit
                {
                    normal = Vector3.up,
                    moveDirection = motion.normalized,
                    collider = ground
                };
                // Only the ground collider is reported, always with an upward normal. Unity sends
                // a hit for each collider touched during the move, with the contact normal.
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            }
            velocity = Time.deltaTime > 0 ? (t.position - start) / Time.deltaTime : Vector3.zero;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static partial class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Enabled colliders on active scene objects.
        internal static List<Collider> StubColliders()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled) list.Add(c);
            return list;
        }

        // Same object, or one object below the other in the hierarchy.
        internal static bool StubRelated(Component a, Component b)
        {
            for (var t = b.transform; t != null; t = t.parent) if (t == a.transform) return true;
            for (var t = a.transform; t != null; t = t.parent) if (t == b.transform) return true;
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = ray.direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance;
            foreach (var c in StubColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var box = c.StubShape();
                if (box == null || !box.Ray(ray.origin, d, out float t) || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { point = ray.origin + d * t, distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        struct Pair : IEquatable<Pair>
        {
            public Collider a, b;
            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
            }
        }

        static HashSet<Pair> overlapping = new HashSet<Pair>();
        static readonly Dictionary<Type, bool> receivesTrigger = new Dictionary<Type, bool>();

        static bool HasTriggerReceiver(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                Type ty = mb.GetType();
                if (!receivesTrigger.TryGetValue(ty, out bool has))
                {
                    for (Type x = ty; x != null && !has; x = x.BaseType)
                        has = x.GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null;
                    receivesTrigger[ty] = has;
                }
                if (has) return true;
            }
            return false;
        }

        // Each frame: OnTriggerEnter(other) to both objects of every pair of colliders that starts to overlap.
        static partial void StubStep()
        {
            var cols = StubColliders();
            int n = cols.Count;
            var boxes = new StubBox[n];
            var min = new Vector3[n];
            var max = new Vector3[n];
            var recv = new bool[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = cols[i].StubShape();
                if (boxes[i] == null) continue;
                Vector3 e = boxes[i].Extents;
                min[i] = boxes[i].c - e; max[i] = boxes[i].c + e;
                recv[i] = HasTriggerReceiver(cols[i].gameObject);
            }
            var now = new HashSet<Pair>();
            var started = new List<Pair>();
            for (int i = 0; i < n; i++)
            {
                if (!recv[i] || boxes[i] == null) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || boxes[j] == null || (recv[j] && j < i)) continue;
                    if (min[i].x >= max[j].x || min[j].x >= max[i].x || min[i].y >= max[j].y || min[j].y >= max[i].y
                        || min[i].z >= max[j].z || min[j].z >= max[i].z) continue;
                    // Neither isTrigger nor any Rigidbody is checked, so two plain solid colliders
                    // raise OnTriggerEnter here. Unity needs at least one of the pair to be a
                    // trigger and a Rigidbody on one side.
                    if (StubRelated(cols[i], cols[j]) || !boxes[i].Overlaps(boxes[j])) continue;
                    var p = new Pair { a = cols[i], b = cols[j] };
                    now.Add(p);
                    if (!overlapping.Contains(p)) started.Add(p);
                }
            }
            overlapping = now;
            // Only the start of an overlap is reported. Unity also sends OnTriggerStay while the
            // overlap lasts and OnTriggerExit when it ends.
            foreach (var p in started)
            {
                if (p.a != null && p.b != null) p.a.gameObject.SendMessage("OnTriggerEnter", p.b, SendMessageOptions.DontRequireReceiver);
                if (p.a != null && p.b != null) p.b.gameObject.SendMessage("OnTriggerEnter", p.a, SendMessageOptions.DontRequireReceiver);
            }
        }

        static partial void StubReset()
        {
            overlapping.Clear();
            Camera.StubCached = null;
        }
    }
}
