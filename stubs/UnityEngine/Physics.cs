// Stands in for Unity's engine (UnityEngine): 2D colliders, the rigidbody move, line casts and
// layers the game's scripts call. Boxes are axis-aligned; there is no rotation. Not the real engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        /// <summary>
        /// The box's corners through its transform, so parents' positions and scales count.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 a = transform.TransformPoint(new Vector3(offset.x - size.x / 2, offset.y - size.y / 2));
                Vector3 b = transform.TransformPoint(new Vector3(offset.x + size.x / 2, offset.y + size.y / 2));
                var min = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), a.z);
                var max = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), a.z);
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public void MovePosition(Vector2 p)
        {
            transform.position = new Vector3(p.x, p.y, transform.position.z);
        }
    }

    public struct RaycastHit2D
    {
        public Transform transform;
    }

    public static class LayerMask
    {
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Bounds" };

        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
        {
            return Linecast(start, end, ~LayerMask.GetMask("Ignore Raycast"));
        }

        /// <summary>
        /// The first enabled collider on a layer in the mask that the segment crosses, nearest the
        /// start; a start inside a box hits it.
        /// </summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            Transform hit = null;
            float nearest = float.MaxValue;
            foreach (var c in Host.Components.OfType<Collider2D>())
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0)
                    continue;
                float t = Cross(start, end, c.bounds);
                if (t < nearest)
                {
                    nearest = t;
                    hit = c.transform;
                }
            }
            return new RaycastHit2D { transform = hit };
        }

        /// <summary>
        /// Where along the segment, 0 to 1, it enters the box; MaxValue when it misses.
        /// </summary>
        private static float Cross(Vector2 start, Vector2 end, Bounds b)
        {
            float enter = 0, leave = 1;
            float[] from = { start.x, start.y }, delta = { end.x - start.x, end.y - start.y };
            float[] min = { b.min.x, b.min.y }, max = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (delta[i] == 0)
                {
                    if (from[i] < min[i] || from[i] > max[i])
                        return float.MaxValue;
                    continue;
                }
                float t1 = (min[i] - from[i]) / delta[i], t2 = (max[i] - from[i]) / delta[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                leave = Math.Min(leave, Math.Max(t1, t2));
            }
            return enter <= leave ? enter : float.MaxValue;
        }
    }
}
