// Stands in for Unity's ray casts and colliders; not Unity itself.
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        /// <summary>
        /// Unity's enum also has UseGlobal, which defers to the project setting, while this one has
        /// only these two values.
        /// </summary>
        Ignore,
        Collide
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }

    public struct Ray
    {
        public Vector3 origin { get; }
        public Vector3 direction { get; }

        internal Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }

        // Distance along the ray to where it enters the collider, or null.
        internal abstract float? Cast(Ray ray);
    }

    public static class Physics
    {
        // The nearest hit among the colliders of active objects whose layer is in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            var hits = from c in Object.FindObjectsOfType<Collider>()
                       where (layerMask & (1 << c.gameObject.layer)) != 0
                       where !c.isTrigger || queryTriggerInteraction == QueryTriggerInteraction.Collide
                       let d = c.Cast(ray)
                       where d.HasValue && d.Value <= maxDistance
                       orderby d.Value
                       select new RaycastHit { collider = c, point = ray.origin + ray.direction * d.Value, distance = d.Value };
            foreach (var hit in hits)
            {
                hitInfo = hit;
                return true;
            }
            return false;
        }
    }
}
