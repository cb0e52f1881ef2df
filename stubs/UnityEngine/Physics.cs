// Stand-in for the Unity engine's 2D physics queries and camera: point casts against box colliders
// on the masked layers, and a camera whose screen units are world units offset by its position.
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        /// <summary>Width and height in the object's own units, scaled with it.</summary>
        public Vector2 size = Vector2.one;

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 center = transform.position;
            Vector3 scale = transform.lossyScale;
            return System.Math.Abs(point.x - center.x) <= size.x * System.Math.Abs(scale.x) / 2
                && System.Math.Abs(point.y - center.y) <= size.y * System.Math.Abs(scale.y) / 2;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The scripts cast with a zero direction, which asks for the collider under the origin: of
        /// the active colliders on a layer in the mask, the one nearest the camera (smallest z).
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { point = origin };
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.OverlapPoint(origin) && (hit.collider == null || collider.transform.position.z < hit.collider.transform.position.z))
                {
                    hit.collider = collider;
                }
            }
            return hit;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => System.Linq.Enumerable.FirstOrDefault(FindObjectsOfType<Camera>());

        public Vector3 ScreenToWorldPoint(Vector3 position) => position + transform.position;
    }
}
