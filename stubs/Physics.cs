// Stand-in for the Unity engine: box colliders tested as axis-aligned boxes, overlap queries, and
// the contacts that World turns into trigger and collision messages. No forces are simulated.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 min, max;

        internal bool Touches(Bounds other, float margin = 1e-4f) =>
            min.x <= other.max.x + margin && other.min.x <= max.x + margin &&
            min.y <= other.max.y + margin && other.min.y <= max.y + margin &&
            min.z <= other.max.z + margin && other.min.z <= max.z + margin;

        internal Vector3 OverlapCentre(Bounds other) => new Vector3(
            (Math.Max(min.x, other.min.x) + Math.Min(max.x, other.max.x)) / 2f,
            (Math.Max(min.y, other.min.y) + Math.Min(max.y, other.max.y)) / 2f,
            (Math.Max(min.z, other.min.z) + Math.Min(max.z, other.max.z)) / 2f);

        internal Vector3 ClosestPoint(Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds { min = transform.position, max = transform.position };
    }

    /// <summary>Its box is centre and size scaled by the object's own scale, around its position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.localScale;
                Vector3 middle = transform.position + Vector3.Scale(center, scale);
                Vector3 half = Vector3.Scale(size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z))) / 2f;
                return new Bounds { min = middle - half, max = middle + half };
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }

        internal Collision(Collider other, Vector3 relativeVelocity, Vector3 point)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint { point = point } };
        }
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            World.FindAll<Collider>().Where(c => c.enabled && Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            Bounds box = new Bounds { min = center - halfExtents, max = center + halfExtents };
            return World.FindAll<Collider>().Where(c => c.enabled && c.bounds.Touches(box, 0f)).ToArray();
        }
    }
}
