// Stand-in for Unity's Mesh and MeshFilter: real vertex, index, uv, colour and normal arrays with real bounds; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector2[] m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        public Mesh() { name = ""; }

        public Bounds bounds { get; set; }
        public int vertexCount { get { return m_Vertices.Length; } }
        public bool isReadable { get { return true; } }

        /// <summary>Setting vertices recalculates bounds, as Unity does.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in t)
                {
                    if (i < 0 || i >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = (int[])t.Clone();
            }
        }

        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value, m_Normals, "normals"); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = Copy(value, m_Uv, "uv"); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = Copy(value, m_Uv2, "uv2"); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value, m_Colors, "colors"); } }

        // Unity logs and keeps the old data when an array does not have one entry per vertex.
        T[] Copy<T>(T[] value, T[] old, string what)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length == m_Vertices.Length) return (T[])value.Clone();
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return old;
        }

        /// <summary>One sub-mesh of triangles.</summary>
        public int subMeshCount { get { return 1; } }
        public MeshTopology GetTopology(int submesh) { return MeshTopology.Triangles; }
        /// <summary>
        /// The submesh index is ignored and the one triangle list returned, where Unity keeps a
        /// separate list for each sub-mesh.
        /// </summary>
        public int[] GetTriangles(int submesh) { return triangles; }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        /// <summary>
        /// submesh is ignored and the whole triangle list replaced, unlike Unity, which sets only
        /// that sub-mesh's indices.
        /// </summary>
        public void SetTriangles(int[] indices, int submesh) { triangles = indices; }
        public void SetTriangles(List<int> indices, int submesh) { triangles = indices.ToArray(); }
        /// <summary>
        /// Any channel but 0 writes uv2, where Unity writes only channel 1 to uv2 and sends higher
        /// channels to uv3 and up.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            bounds = b;
        }

        /// <summary>Area-weighted face normals summed per vertex and normalised.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void MarkDynamic() { }
        /// <summary>
        /// Does nothing: with markNoLongerReadable true, Unity frees the CPU-side copy and
        /// isReadable turns false, but here the arrays stay and isReadable stays true.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; m_Instanced = false; }
        }

        /// <summary>Copied on first access when it is a shared mesh, as in Unity.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Instanced)
                {
                    Mesh copy = new Mesh { name = m_Mesh.name + " Instance" };
                    copy.vertices = m_Mesh.vertices;
                    copy.normals = m_Mesh.normals;
                    copy.uv = m_Mesh.uv;
                    copy.uv2 = m_Mesh.uv2;
                    copy.colors = m_Mesh.colors;
                    copy.triangles = m_Mesh.triangles;
                    copy.bounds = m_Mesh.bounds;
                    m_Mesh = copy;
                }
                m_Instanced = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }
}
