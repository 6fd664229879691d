// Stand-in for Unity's physics, plain: every collider is an axis-aligned box. Colliders, the
// CharacterController's Move, trigger contacts and Physics.SphereCast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        /// <summary>
        /// Every collider is a unit cube scaled by its absolute lossy scale; Unity colliders use
        /// their own shape, size and center, such as a BoxCollider's size.
        /// </summary>
        internal virtual Vector3 half => lossy / 2;
        Vector3 lossy { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }

        /// <summary>The boxes overlap on every axis but skipAxis; touching faces do not count.</summary>
        internal bool Overlaps(Vector3 center, Vector3 extents, int skipAxis = -1)
        {
            Vector3 c = transform.position, h = half;
            for (int i = 0; i < 3; i++)
                if (i != skipAxis && Math.Abs(center[i] - c[i]) >= extents[i] + h[i] - 1e-4f) return false;
            return true;
        }

        internal bool Touches(Vector3 sphereCenter, float radius)
        {
            Vector3 c = transform.position, h = half;
            float d = 0;
            for (int i = 0; i < 3; i++)
            {
                float e = Math.Max(Math.Abs(sphereCenter[i] - c[i]) - h[i], 0);
                d += e * e;
            }
            return d < radius * radius;
        }
    }

    /// <summary>A box of radius and height around its transform's position.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public bool isGrounded { get; private set; }
        internal override Vector3 half => new Vector3(radius, height / 2, radius);

        /// <summary>Moves axis by axis (y, x, z), stopping on the solid boxes it meets; boxes it already overlaps don't stop it.</summary>
        public void Move(Vector3 motion)
        {
            // There is no stepOffset or slope handling: any box face ahead stops the move, where
            // Unity's controller climbs ledges up to its stepOffset, 0.3 by default. Move also
            // returns no CollisionFlags.
            if (!enabled) return;
            isGrounded = false;
            List<Collider> solids = Physics.Colliders().Where(c => c != this && !c.isTrigger).ToList();
            List<Collider> touched = new List<Collider>();
            Vector3 pos = transform.position, h = half;
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float step = motion[axis];
                if (step == 0) continue;
                var ahead = solids.Where(s => s.Overlaps(pos, h, axis) && Math.Sign(s.transform.position[axis] - pos[axis]) == Math.Sign(step))
                    .Select(s => (s, gap: Math.Abs(s.transform.position[axis] - pos[axis]) - h[axis] - s.half[axis]))
                    .Where(x => x.gap >= -1e-4f && x.gap <= Math.Abs(step)).ToList();
                if (ahead.Count == 0) { pos[axis] += step; continue; }
                float nearest = ahead.Min(x => x.gap);
                pos[axis] += Math.Sign(step) * Math.Max(nearest, 0);
                touched.AddRange(ahead.Where(x => x.gap <= nearest + 1e-4f).Select(x => x.s));
                if (axis == 1 && step < 0) isGrounded = true;
            }
            transform.position = pos;
            foreach (Collider c in touched.Distinct())
                Host.SendAll(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = c, moveDirection = motion.normalized });
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public Vector3 moveDirection;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> Colliders() =>
            Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled);

        /// <summary>The swept sphere, in steps of 0.01, against the boxes it does not start inside.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            List<Collider> boxes = Colliders().Where(c => !c.Touches(origin, radius)).ToList();
            Vector3 dir = direction.normalized;
            for (float d = 0; d <= maxDistance; d += 0.01f)
                foreach (Collider c in boxes)
                    if (c.Touches(origin + dir * d, radius))
                    {
                        hitInfo = new RaycastHit { transform = c.transform };
                        return true;
                    }
            hitInfo = default;
            return false;
        }

        /// <summary>The physics step: a controller that starts to overlap a trigger box tells both.</summary>
        internal static void Step()
        {
            // Only controllers against triggers, and only on entry: Unity also sends OnTriggerStay
            // and OnTriggerExit and reports triggers touched by rigidbodies.
            List<Collider> live = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (CharacterController cc in live.OfType<CharacterController>())
                foreach (Collider t in live.Where(t => t.isTrigger && t.gameObject != cc.gameObject && t.Overlaps(cc.transform.position, cc.half)))
                {
                    now.Add((cc, t));
                    if (contacts.Contains((cc, t))) continue;
                    Host.SendAll(cc.gameObject, "OnTriggerEnter", t);
                    Host.SendAll(t.gameObject, "OnTriggerEnter", cc);
                }
            contacts = now;
        }
    }
}
