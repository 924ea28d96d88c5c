// Stand-in of the Unity engine: 2D/3D physics; colliders keep their shapes, bodies keep their values, and raycasts hit nothing.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        protected virtual Vector2 Size { get { return Vector2.zero; } }
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 center = transform.TransformPoint(offset);
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), new Vector3(Mathf.Abs(Size.x * s.x), Mathf.Abs(Size.y * s.y), 0f));
            }
        }
    }
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        protected override Vector2 Size { get { return size; } }
    }
    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        protected override Vector2 Size { get { return new Vector2(radius * 2f, radius * 2f); } }
    }
    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        protected override Vector2 Size { get { return size; } }
    }

    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
    public enum ForceMode2D { Force, Impulse }
    public sealed class Rigidbody2D : Component
    {
        /// <summary>
        /// Nothing here applies velocity or gravity, so a body moves only when its position is set,
        /// whereas Unity's physics step moves it every fixed update.
        /// </summary>
        public Vector2 velocity;
        public float mass = 1f, gravityScale = 1f;
        public RigidbodyConstraints2D constraints;
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public void MovePosition(Vector2 position) { this.position = position; }
        /// <summary>
        /// A Force-mode push is dropped in this stub, while Unity accelerates the body with it over
        /// the fixed steps; an Impulse changes velocity by force divided by mass, as in Unity.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) { if (mode == ForceMode2D.Impulse && mass > 0f) velocity += force / mass; }
        public void AddTorque(float torque, ForceMode2D mode) { }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public sealed class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collision2D(Collider2D collider) { this.collider = collider; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        /// <summary>
        /// Every cast in this class returns an empty hit or an empty array, where Unity tests the
        /// scene's colliders.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D(); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D(); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D[0]; }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D[0]; }
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return new RaycastHit2D(); }
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return new RaycastHit2D(); }
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return new RaycastHit2D[0]; }
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask) { return new RaycastHit2D(); }
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray) { return new RaycastHit2D[0]; }
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance) { return new RaycastHit2D[0]; }
    }

    public class Collider : Component { }
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
    }
}
