// Stand-in for Unity's GeometryUtility: real camera frustum planes and plane-vs-box tests.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near, far; normals point into the frustum.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n));
            Vector3 nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n)), ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
            Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
            Vector3 fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f)), ftr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
            Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (n + f) * 0.5f));
            return new[]
            {
                Through(nbl, ntl, fbl, inside),
                Through(nbr, ntr, fbr, inside),
                Through(nbl, nbr, fbl, inside),
                Through(ntl, ntr, ftl, inside),
                Through(nbl, nbr, ntl, inside),
                Through(fbl, fbr, ftl, inside),
            };
        }

        static Plane Through(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
            if (Vector3.Dot(normal, inside - a) < 0f) normal = -normal;
            return new Plane(normal, a);
        }

        /// <summary>True unless the box lies wholly on the outer side of one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 nrm = p.normal;
                float r = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
                if (p.GetDistanceToPoint(c) + r < 0f) return false;
            }
            return true;
        }
    }
}
