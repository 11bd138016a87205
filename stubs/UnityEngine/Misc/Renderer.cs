// Stand-in for Unity's Renderer family (Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer): keeps state, draws nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_Instanced;

        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingOrder { get; set; }
        /// <summary>
        /// Kept apart from sortingLayerID here; in Unity both name one layer, so setting either one
        /// changes the other.
        /// </summary>
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        [field: SerializeField] public bool receiveShadows { get; set; } = true;
        [field: SerializeField] public bool useLightProbes { get; set; } = true;
        [field: SerializeField] public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        /// <summary>Visible when enabled on an active object and inside the frustum of an enabled camera.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (Camera c in Camera.allCameras)
                {
                    // Unity instead reports whether the renderer was actually drawn by any camera,
                    // scene view and shadow passes included, so occlusion can make its answer
                    // differ from this frustum test.
                    if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(c), b)) return true;
                }
                return false;
            }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; m_Instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
        }

        /// <summary>The first material, copied on first access so changes stay on this renderer (as in Unity).</summary>
        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set { m_Materials = new[] { value }; m_Instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = true; }
        }

        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            }
        }

        /// <summary>World-space box around what is drawn; a unit-less point at the transform for renderers without geometry.</summary>
        public Bounds bounds { get { return WorldBounds(LocalBounds()); } }

        internal virtual Bounds? LocalBounds() { return null; }

        internal Bounds WorldBounds(Bounds? local)
        {
            Transform t = transform;
            if (t == null) return new Bounds();
            if (!local.HasValue) return new Bounds(t.position, Vector3.zero);
            return TransformBounds(t, local.Value);
        }

        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            Bounds result = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(t.TransformPoint(corner));
            }
            return result;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            MeshFilter f = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            Mesh m = f != null ? f.sharedMesh : null;
            return m != null ? m.bounds : (Bounds?)null;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        [field: SerializeField] public Bounds localBounds { get; set; }
        [field: SerializeField] public Transform rootBone { get; set; }

        internal override Bounds? LocalBounds()
        {
            if (localBounds.size != Vector3.zero) return localBounds;
            return sharedMesh != null ? sharedMesh.bounds : (Bounds?)null;
        }
    }

    public class TrailRenderer : Renderer
    {
        [field: SerializeField] public float time { get; set; } = 5f;
        [field: SerializeField] public float startWidth { get; set; } = 1f;
        [field: SerializeField] public float endWidth { get; set; } = 1f;
        [field: SerializeField] public bool emitting { get; set; } = true;
        [field: SerializeField] public bool autodestruct { get; set; }
        /// <summary>
        /// Does nothing here; Unity's Clear removes every point of the trail.
        /// </summary>
        public void Clear() { }
    }
}
