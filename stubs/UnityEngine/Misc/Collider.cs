// Stand-in for Unity's colliders (Collider, BoxCollider, SphereCollider, MeshCollider): real world-space shapes that Physics tests rays and spheres against; nothing is simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; } }

        /// <summary>World-space box around the shape.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool Active { get { return enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; } }

        /// <summary>Ray against this collider only, ignoring layers and enabled state of other colliders.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!Active || !IntersectRay(ray, out float distance, out Vector3 normal) || distance > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
            return true;
        }

        /// <summary>Distance along the (unit) ray direction to the first surface in front of the origin, and the surface normal there.</summary>
        internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal virtual bool OverlapsSphere(Vector3 center, float radius) { return (ClosestPoint(center) - center).sqrMagnitude <= radius * radius; }

        /// <summary>Nearest point of the shape (of its bounds, for shapes without a better answer).</summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 min = bounds.min, max = bounds.max;
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        // World normal from a local one (inverse-transpose of the scale).
        internal Vector3 WorldNormal(Vector3 localNormal)
        {
            Vector3 s = transform.lossyScale;
            var n = new Vector3(s.x != 0f ? localNormal.x / s.x : 0f, s.y != 0f ? localNormal.y / s.y : 0f, s.z != 0f ? localNormal.z / s.z : 0f);
            return (transform.rotation * n).normalized;
        }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds { get { return Renderer.TransformBounds(transform, new Bounds(center, size)); } }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int nearAxis = -1;
            float nearSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-12f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearAxis = axis;
                    nearSign = sign;
                }
                tFar = Mathf.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            // Unity does not report hits from inside a collider.
            if (tNear < 0f || nearAxis < 0) return false;
            Vector3 local = o + d * tNear;
            distance = Vector3.Distance(ray.origin, t.TransformPoint(local));
            var ln = Vector3.zero;
            ln[nearAxis] = nearSign;
            normal = WorldNormal(ln);
            return true;
        }

        internal override bool OverlapsSphere(Vector3 worldCenter, float radius)
        {
            return (ClosestPoint(worldCenter) - worldCenter).sqrMagnitude <= radius * radius;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = t.InverseTransformPoint(position);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            var c = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            return t.TransformPoint(c);
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); } }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = WorldCenter, m = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(m, ray.direction), q = Vector3.Dot(m, m) - r * r;
            if (q <= 0f) return false;   // origin inside
            float disc = b * b - q;
            if (b > 0f || disc < 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 worldCenter, float r)
        {
            float sum = r + WorldRadius;
            return (worldCenter - WorldCenter).sqrMagnitude <= sum * sum;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter, d = position - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }
    }

    public class MeshCollider : Collider
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        /// <summary>
        /// convex is stored but never read. A convex mesh is still tested triangle by triangle for
        /// rays. For ClosestPoint and sphere overlap it is tested by its world bounds box, through
        /// the base ClosestPoint. Unity uses the convex hull for both.
        /// </summary>
        [field: SerializeField] public bool convex { get; set; }

        public override Bounds bounds { get { return sharedMesh != null ? Renderer.TransformBounds(transform, sharedMesh.bounds) : base.bounds; } }

        /// <summary>Nearest front- or back-facing triangle of the mesh (Möller–Trumbore).</summary>
        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] tri = sharedMesh.triangles;
            Transform t = transform;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = t.TransformPoint(v[tri[i]]), b = t.TransformPoint(v[tri[i + 1]]), c = t.TransformPoint(v[tri[i + 2]]);
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                // Both signs of det are kept, so rays hit back faces too. In Unity, raycasts skip
                // the back faces of a mesh collider unless Physics.queriesHitBackfaces is on,
                // which it is not by default.
                if (Mathf.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0f || u > 1f) continue;
                Vector3 qv = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ray.direction, qv) * inv;
                if (w < 0f || u + w > 1f) continue;
                float d = Vector3.Dot(e2, qv) * inv;
                if (d < 0f || d >= distance) continue;
                distance = d;
                normal = Vector3.Cross(e1, e2).normalized;
            }
            return !float.IsPositiveInfinity(distance);
        }
    }
}
