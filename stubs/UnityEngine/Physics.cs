// Stand-in for the engine's physics: box and capsule colliders as world-aligned boxes, rigid bodies
// that own the colliders below them, raycasts, and trigger contacts found after each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        public Bounds bounds { get { return Bounds.Transformed(transform.localToWorldMatrix, LocalCenter, LocalSize); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance)
                return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(distance), distance);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    // Stands as the box around the capsule, upright along y.
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float height = 2;
        public float radius = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
    }

    // Marks a moving body: the colliders on its object and below it belong to it.
    public class Rigidbody : Component
    {
    }

    /// <summary>
    /// Only the collider is carried here, unlike Unity's Collision, which also gives the contacts,
    /// the relative velocity and the other body; this stub never sends OnCollision messages at all.
    /// </summary>
    public class Collision
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        readonly Collider hitCollider;
        readonly Vector3 hitPoint;
        readonly float hitDistance;

        internal RaycastHit(Collider collider, Vector3 point, float distance) { hitCollider = collider; hitPoint = point; hitDistance = distance; }

        public Vector3 point { get { return hitPoint; } }
        public float distance { get { return hitDistance; } }
        public Collider collider { get { return hitCollider; } }
        public Transform transform { get { return hitCollider == null ? null : hitCollider.transform; } }
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 1 << 2;
        const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static IEnumerable<Collider> Colliders()
        {
            return Engine.FindComponents(typeof(Collider)).Cast<Collider>().Where(c => c.enabled);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return Hits(ray, Mathf.Infinity, DefaultRaycastLayers);
        }

        // Nearest first.
        static RaycastHit[] Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance))
                    hits.Add(hit);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        internal static void Clear()
        {
            touching.Clear();
        }

        // The pairs of overlapping colliders, one a trigger and one on a rigid body, are found first;
        // then each object hears of the new, lasting and ended contacts.
        internal static void Step()
        {
            var all = Colliders().Select(c => new { c, box = c.bounds, body = c.attachedRigidbody }).ToList();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (var a in all.Where(x => x.body != null))
                foreach (var b in all)
                {
                    // Overlaps where neither collider is a trigger are skipped, so solid bodies
                    // pass through each other unnoticed, unlike in Unity, where they are pushed
                    // apart and told through OnCollisionEnter, OnCollisionStay and
                    // OnCollisionExit.
                    if (a.c == b.c || a.body == b.body || !(a.c.isTrigger || b.c.isTrigger) || !a.box.Intersects(b.box))
                        continue;
                    now.Add(a.c.id < b.c.id ? new KeyValuePair<Collider, Collider>(a.c, b.c) : new KeyValuePair<Collider, Collider>(b.c, a.c));
                }
            var ended = touching.Where(p => !now.Contains(p) && p.Key && p.Value).ToList();
            var contacts = now.Select(p => new { p, message = touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter" })
                .Concat(ended.Select(p => new { p, message = "OnTriggerExit" }))
                .OrderBy(c => c.p.Key.id).ThenBy(c => c.p.Value.id).ToList();
            touching = now;
            foreach (var contact in contacts)
            {
                Engine.SendToObject(contact.p.Key.gameObject, contact.message, contact.p.Value);
                Engine.SendToObject(contact.p.Value.gameObject, contact.message, contact.p.Key);
            }
        }
    }
}
