// Stand-in for the Unity engine: 2D physics (raycasts against box and polygon colliders, Rigidbody2D velocity).
using System.Collections.Generic;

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
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The default mask of -1 includes every layer, so colliders on layer 2 are hit. Unity's
        /// default is DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        // One hit per collider (where the ray enters it), nearest first.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in StandIn.AllComponents<Collider2D>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Vector2[] poly = c.WorldPath();
                if (poly.Length < 3)
                    continue;
                // As Unity's default (queries start in colliders): a ray starting inside hits at distance 0.
                if (Contains(poly, origin))
                {
                    hits.Add(new RaycastHit2D { collider = c, point = origin, normal = -d, distance = 0 });
                    continue;
                }
                float best = distance;
                Vector2 edge = Vector2.zero;
                bool found = false;
                for (int i = 0; i < poly.Length; i++)
                {
                    Vector2 a = poly[i], e = poly[(i + 1) % poly.Length] - a, ao = a - origin;
                    float den = Cross(d, e);
                    if (Mathf.Abs(den) < 1e-9f)
                        continue;
                    float t = Cross(ao, e) / den, s = Cross(ao, d) / den;
                    // A start on the outline (t a rounding error below 0) hits at distance 0, as a start inside does.
                    if (t >= -1e-4f && t <= best && s >= 0 && s <= 1)
                    {
                        best = Mathf.Max(t, 0);
                        edge = e;
                        found = true;
                    }
                }
                if (!found)
                    continue;
                Vector2 normal = new Vector2(edge.y, -edge.x).normalized;
                if (Vector2.Dot(normal, d) > 0)
                    normal = -normal;
                hits.Add(new RaycastHit2D { collider = c, point = origin + d * best, normal = normal, distance = best });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static bool Contains(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal abstract Vector2[] LocalPath();

        // The outline in world space: offset, then lossyScale, z rotation and position.
        internal Vector2[] WorldPath()
        {
            Vector3 p = transform.position, sc = transform.lossyScale;
            float r = transform.eulerAngles.z * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
            Vector2[] local = LocalPath();
            Vector2[] world = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++)
            {
                float x = (local[i].x + offset.x) * sc.x, y = (local[i].y + offset.y) * sc.y;
                world[i] = new Vector2(p.x + x * cos - y * sin, p.y + x * sin + y * cos);
            }
            return world;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] LocalPath()
        {
            float x = size.x * 0.5f, y = size.y * 0.5f;
            return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2[] LocalPath() => points;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        /// <summary>
        /// Each fixed step only moves the position by velocity, with no gravity and no collision
        /// response. Unity's dynamic Rigidbody2D also applies gravity, at a scale of 1 by default,
        /// and resolves contacts.
        /// </summary>
        void FixedUpdate()
        {
            transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
        }
    }
}
