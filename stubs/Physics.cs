// Stand-in for the Unity engine, not the engine itself: rigidbodies that fall and move by their
// velocity, axis-aligned box colliders with trigger and collision messages, and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1;

        /// <summary>
        /// Unlike Unity, this also changes a kinematic body's velocity; in Unity, AddForce has no
        /// effect on a kinematic Rigidbody.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force / mass * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1);
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    /// <summary>An axis-aligned box around the object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        /// <summary>The other side.</summary>
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add((layer1, layer2));
            ignoredLayers.Add((layer2, layer1));
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains((layer1, layer2));

        internal static void Reset()
        {
            ignoredLayers.Clear();
            contacts.Clear();
        }

        /// <summary>Tests the enabled solid boxes on the mask's layers, but not one the ray starts in.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Boxes().Any(b => !b.isTrigger && (layerMask & 1 << b.gameObject.layer) != 0 && Hits(b, origin, direction.normalized, maxDistance));

        static bool Hits(BoxCollider box, Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 low = box.min, high = box.max;
            float near = 0, far = maxDistance;
            bool inside = true;
            for (int axis = 0; axis < 3; axis++)
            {
                inside &= origin[axis] > low[axis] && origin[axis] < high[axis];
                if (direction[axis] == 0)
                {
                    if (origin[axis] < low[axis] || origin[axis] > high[axis])
                        return false;
                    continue;
                }
                float t1 = (low[axis] - origin[axis]) / direction[axis], t2 = (high[axis] - origin[axis]) / direction[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return !inside && near <= far;
        }

        static List<BoxCollider> Boxes() => Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled).ToList();

        static Rigidbody BodyOf(Component part)
        {
            for (var t = part.transform; t != null; t = t.parent)
            {
                var body = t.GetComponent<Rigidbody>();
                if (body != null)
                    return body;
            }
            return null;
        }

        /// <summary>The frame's physics step: gravity and motion, then contacts. A trigger pair gets
        /// OnTriggerEnter on both sides when it begins to overlap; a solid pair pushes the moving
        /// side out along the shallowest axis and gets OnCollisionEnter when the contact begins.</summary>
        internal static void Simulate()
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(r => !r.isKinematic))
            {
                // Gravity is fixed here at 9.81 downward for every non-kinematic body; Unity takes
                // it from Physics.gravity and skips bodies whose useGravity is off.
                body.velocity += Vector3.down * 9.81f * Time.fixedDeltaTime;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            var boxes = Boxes();
            var bodies = boxes.Select(BodyOf).ToList();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (bodies[i] == bodies[j] || ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)) ||
                        !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
                        continue;
                    Vector3 low = Vector3.Max(a.min, b.min), high = Vector3.Min(a.max, b.max), depth = high - low;
                    if (depth.x <= 0 || depth.y <= 0 || depth.z <= 0)
                        continue;
                    touching.Add((a, b));
                    bool begins = !contacts.Contains((a, b));
                    // Only the Enter messages are sent; Unity also sends Stay and Exit messages
                    // for triggers and collisions.
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (begins)
                        {
                            Engine.Send(a.gameObject, "OnTriggerEnter", b);
                            Engine.Send(b.gameObject, "OnTriggerEnter", a);
                        }
                        continue;
                    }
                    int axis = depth.x < depth.y ? (depth.x < depth.z ? 0 : 2) : (depth.y < depth.z ? 1 : 2);
                    float away = a.min[axis] + a.max[axis] < b.min[axis] + b.max[axis] ? -depth[axis] : depth[axis];
                    bool aMoves = bodies[i] != null && !bodies[i].isKinematic, bMoves = bodies[j] != null && !bodies[j].isKinematic;
                    float share = aMoves && bMoves ? 0.5f : 1;
                    if (aMoves)
                        Push(bodies[i], axis, away * share);
                    if (bMoves)
                        Push(bodies[j], axis, -away * share);
                    // Two kinematic sides, or a kinematic and a static one, get OnCollisionEnter
                    // here too; Unity sends no collision messages for such pairs by default.
                    if (begins)
                    {
                        var contact = new[] { new ContactPoint { point = (low + high) / 2 } };
                        Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = contact });
                        Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, contacts = contact });
                    }
                }
            }
            contacts = touching;
        }

        /// <summary>Moves the body out and takes away its velocity into the contact.</summary>
        static void Push(Rigidbody body, int axis, float distance)
        {
            var position = body.transform.position;
            position[axis] += distance;
            body.transform.position = position;
            var velocity = body.velocity;
            if (velocity[axis] * distance < 0)
            {
                velocity[axis] = 0;
                body.velocity = velocity;
            }
        }
    }

    /// <summary>This 3D scene holds no 2D colliders, so a 2D ray never hits one.</summary>
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D();
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public class Collider2D : Component
    {
    }
}
