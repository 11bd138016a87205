/*
 * Builds a flat ribbon mesh along a polyline of nodes, with optional square caps at corner nodes,
 * and renders it with its own copy of the assigned material. Awake adds the filter and renderer
 * and creates the mesh and node list, so rebuilds must come after Awake. Callers pass nodes to
 * RebuildMesh or edit the stored list and call the parameterless overload; DestroyMesh removes the
 * triangles. Each segment carries the node colour along its centre line, fades to clear at both
 * edges, and every normal points up.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutlineMeshBuilder : MonoBehaviour
{
    private const string TAG = "RangeOutlineMeshBuilder: ";

    [SerializeField]
    protected Material _RangeMaterial;

    /// <summary>
    /// Half-width of the ribbon: each edge sits this far, times a node's Width, from the centre
    /// line, so the full width is twice that.
    /// </summary>
    public float _MeshWidth = 0.5f;

    protected Mesh _RangeMesh;

    protected List<NodeInfo> _Nodes;

    public class NodeInfo
    {
        /// <summary>
        /// Selects which axis-aligned square cap a node gets; None adds no cap.
        /// </summary>
        public NodeInfoCorner Corner;

        public Vector3 WorldPosition;

        /// <summary>
        /// Multiplier on _MeshWidth; a segment uses its end node's Width, a cap uses the node's
        /// own.
        /// </summary>
        public float Width = 0.5f;

        public Color NodeColor = Color.black;
    }

    public enum NodeInfoCorner
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomRight = 4
    }

    protected virtual void Awake()
    {
        if (_RangeMaterial == null) 
        { 
            Debug.LogError(TAG + "RangeMaterial must be specified! Check prefab of: " + gameObject.name); 
        }
        else 
        { 
            // Uses a copy so changes made through this renderer stay off the shared asset; a
            // missing material is only logged, and the renderer then gets null.
            _RangeMaterial = new Material(_RangeMaterial); 
        }

        _Nodes = new List<NodeInfo>();

        _RangeMesh = new Mesh();
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = _RangeMesh;

        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = _RangeMaterial;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
    }

    void Start()
    {
    }

    public void RebuildMesh()
    {
        RebuildMeshInternal();
    }

    /// <summary>
    /// Keeps the caller's list itself, not a copy, so later edits to it show up on a parameterless
    /// RebuildMesh.
    /// </summary>
    public void RebuildMesh(List<NodeInfo> newNodes)
    {
        _Nodes = newNodes;
        RebuildMeshInternal();
    }

    public void DestroyMesh()
    {
        int[] destroyTriangles = new int[0];
        // Empties only the triangle list; vertex data stays until the next rebuild replaces
        // everything.
        _RangeMesh.triangles = destroyTriangles;
    }

    protected void RebuildMeshInternal()
    {
        // Needs at least one node, since an empty list gives negative sizes. With 3 nodes: 2
        // segments give 12 vertices and 24 indices, and 3 cap slots add 12 vertices and 18
        // indices, for 24 and 42.
        int verticesCount = (_Nodes.Count - 1) * 6; // 6 vertices per 1 node (2 triangles)
        int indicesCount = (_Nodes.Count - 1) * 2 * 3 * 2; // 2 triangles per 1 node * 3 indices per 1 triangles * 2 sides (3 re use indices)
        // Cap slots are reserved for every node, but unused ones keep default zeros; their indices
        // all point to vertex 0 and form degenerate triangles that draw nothing.
        verticesCount += _Nodes.Count * 4; // max 4 for first and last vertices
        indicesCount += _Nodes.Count * 6; // max 6 for fist and last vertices

        Vector3[] vertices = new Vector3[verticesCount];
        Color[] vertexColors = new Color[verticesCount];
        int[] indices = new int[indicesCount];
        Vector2[] uvs = new Vector2[verticesCount];
        Vector3[] normals = new Vector3[verticesCount];

        // Starts at -1 so that, with no segments, caps begin at slot 0; after the loop these mark
        // the last segment vertex and index, and the cap blocks follow right after.
        int lastLineVerticesStartId = -1;
        int lastLineIndicesStartId = -1;        
        
        // line mesh main
        for (int i = 1; i < _Nodes.Count; ++i)
        {
            NodeInfo leftNode = _Nodes[i - 1];
            NodeInfo rightNode = _Nodes[i];

            float meshWidth = _MeshWidth * rightNode.Width;

            // Segment i-1 owns vertices 6(i-1) to 6(i-1)+5: even offsets on the start node, odd
            // ones on the end node, with pairs 0/1 on the minus edge, 2/3 on the centre line and
            // 4/5 on the plus edge.
            int currentVerticesStartId = (i - 1) * 6;

            // calculate orth
            Vector3 worldDiff = rightNode.WorldPosition - leftNode.WorldPosition;
            Vector3 dirVec = worldDiff.normalized;
            // Turns the direction a quarter turn about Y in the XZ plane; start (0,0,0), end
            // (2,0,0) and width 0.5 give orth (0,0,1) and edges at z = -0.5 and z = 0.5.
            Vector3 orthVec = new Vector3(-dirVec.z, 0, dirVec.x); // y to 0 due front facing at start

            vertices[currentVerticesStartId] = leftNode.WorldPosition - orthVec * meshWidth;
            vertices[currentVerticesStartId + 1] = rightNode.WorldPosition - orthVec * meshWidth;
            vertices[currentVerticesStartId + 2] = leftNode.WorldPosition;
            vertices[currentVerticesStartId + 3] = rightNode.WorldPosition;
            vertices[currentVerticesStartId + 4] = leftNode.WorldPosition + orthVec * meshWidth;
            vertices[currentVerticesStartId + 5] = rightNode.WorldPosition + orthVec * meshWidth;

            vertexColors[currentVerticesStartId] = Color.clear;
            vertexColors[currentVerticesStartId + 1] = Color.clear;
            vertexColors[currentVerticesStartId + 2] = leftNode.NodeColor;
            vertexColors[currentVerticesStartId + 3] = rightNode.NodeColor;
            vertexColors[currentVerticesStartId + 4] = Color.clear;
            vertexColors[currentVerticesStartId + 5] = Color.clear;

            // U runs 0 to 1 along the segment and v is 0, 0.5 and 1 across it, so the texture's
            // middle row follows the centre line.
            uvs[currentVerticesStartId] = new Vector2(0, 0);
            uvs[currentVerticesStartId + 1] = new Vector2(1, 0);
            uvs[currentVerticesStartId + 2] = new Vector2(0, 0.5f);
            uvs[currentVerticesStartId + 3] = new Vector2(1, 0.5f);
            uvs[currentVerticesStartId + 4] = new Vector2(0, 1);
            uvs[currentVerticesStartId + 5] = new Vector2(1, 1);

            // Twelve indices form two quads: minus edge to centre (0,2,1 and 2,3,1) and centre to
            // plus edge (2,4,3 and 4,5,3).
            indices[(i - 1) * 12] = currentVerticesStartId;
            indices[(i - 1) * 12 + 1] = currentVerticesStartId + 2;
            indices[(i - 1) * 12 + 2] = currentVerticesStartId + 1;
            indices[(i - 1) * 12 + 3] = currentVerticesStartId + 2;
            indices[(i - 1) * 12 + 4] = currentVerticesStartId + 3;
            indices[(i - 1) * 12 + 5] = currentVerticesStartId + 1;
            indices[(i - 1) * 12 + 6] = currentVerticesStartId + 2;
            indices[(i - 1) * 12 + 7] = currentVerticesStartId + 4;
            indices[(i - 1) * 12 + 8] = currentVerticesStartId + 3;
            indices[(i - 1) * 12 + 9] = currentVerticesStartId + 4;
            indices[(i - 1) * 12 + 10] = currentVerticesStartId + 5;
            indices[(i - 1) * 12 + 11] = currentVerticesStartId + 3;

            normals[currentVerticesStartId] = Vector3.up;
            normals[currentVerticesStartId + 1] = Vector3.up;
            normals[currentVerticesStartId + 2] = Vector3.up;
            normals[currentVerticesStartId + 3] = Vector3.up;
            normals[currentVerticesStartId + 4] = Vector3.up;
            normals[currentVerticesStartId + 5] = Vector3.up;

            lastLineVerticesStartId = currentVerticesStartId + 5;
            lastLineIndicesStartId = (i - 1) * 12 + 11;
        }

        // line mesh caps
        float capMeshWidth = _MeshWidth * 1.0f; // caps are always 1 so no width need to be included
        // Visits nodes 0 to Count-2 only, so a Corner on the last node is ignored.
        for (int i = 0; i < _Nodes.Count - 1; ++i)
        {
            NodeInfo node = _Nodes[i];

            if (node.Corner == NodeInfoCorner.None)
            {
                continue;
            }

            float nodeMeshWidth = capMeshWidth * node.Width;

            // Slots are indexed by node, not by cap count, so skipped None nodes leave their slot
            // unused.
            int currentVertexStartId = lastLineVerticesStartId + 1 + i * 4;
            switch (node.Corner)
            {
                // Each cap is a square of side nodeMeshWidth along world X and Z that ignores the
                // segment direction and extends from the node toward its corner; TopLeft covers -X
                // and +Z, and only the vertex at the node gets its colour.
                case NodeInfoCorner.TopLeft:
                    vertices[currentVertexStartId] = node.WorldPosition - Vector3.right * nodeMeshWidth;
                    vertices[currentVertexStartId + 1] = node.WorldPosition;
                    vertices[currentVertexStartId + 2] = node.WorldPosition - Vector3.right * nodeMeshWidth + Vector3.forward * nodeMeshWidth;
                    vertices[currentVertexStartId + 3] = node.WorldPosition + Vector3.forward * nodeMeshWidth;

                    vertexColors[currentVertexStartId] = Color.clear;
                    vertexColors[currentVertexStartId + 1] = node.NodeColor;
                    vertexColors[currentVertexStartId + 2] = Color.clear;
                    vertexColors[currentVertexStartId + 3] = Color.clear;
                    break;

                case NodeInfoCorner.TopRight:
                    vertices[currentVertexStartId] = node.WorldPosition;
                    vertices[currentVertexStartId + 1] = node.WorldPosition + Vector3.forward * nodeMeshWidth;
                    vertices[currentVertexStartId + 2] = node.WorldPosition + Vector3.right * nodeMeshWidth;
                    vertices[currentVertexStartId + 3] = node.WorldPosition + Vector3.right * nodeMeshWidth + Vector3.forward * nodeMeshWidth;

                    vertexColors[currentVertexStartId] = node.NodeColor;
                    vertexColors[currentVertexStartId + 1] = Color.clear;
                    vertexColors[currentVertexStartId + 2] = Color.clear;
                    vertexColors[currentVertexStartId + 3] = Color.clear;
                    break;

                case NodeInfoCorner.BottomLeft:
                    vertices[currentVertexStartId] = node.WorldPosition - Vector3.right * nodeMeshWidth - Vector3.forward * nodeMeshWidth;
                    vertices[currentVertexStartId + 1] = node.WorldPosition - Vector3.forward * nodeMeshWidth;
                    vertices[currentVertexStartId + 2] = node.WorldPosition - Vector3.right * nodeMeshWidth;
                    vertices[currentVertexStartId + 3] = node.WorldPosition;

                    vertexColors[currentVertexStartId] = Color.clear;
                    vertexColors[currentVertexStartId + 1] = Color.clear;
                    vertexColors[currentVertexStartId + 2] = Color.clear;
                    vertexColors[currentVertexStartId + 3] = node.NodeColor;
                    break;

                case NodeInfoCorner.BottomRight:
                    vertices[currentVertexStartId] = node.WorldPosition - Vector3.forward * nodeMeshWidth;
                    vertices[currentVertexStartId + 1] = node.WorldPosition;
                    vertices[currentVertexStartId + 2] = node.WorldPosition + Vector3.right * nodeMeshWidth - Vector3.forward * nodeMeshWidth;
                    vertices[currentVertexStartId + 3] = node.WorldPosition + Vector3.right * nodeMeshWidth;

                    vertexColors[currentVertexStartId] = Color.clear;
                    vertexColors[currentVertexStartId + 1] = node.NodeColor;
                    vertexColors[currentVertexStartId + 2] = Color.clear;
                    vertexColors[currentVertexStartId + 3] = Color.clear;
                    break;
            }

            uvs[currentVertexStartId] = new Vector2(0, 0);
            uvs[currentVertexStartId + 1] = new Vector2(0.5f, 0);
            uvs[currentVertexStartId + 2] = new Vector2(0, 0.5f);
            uvs[currentVertexStartId + 3] = new Vector2(0.5f, 0.5f);

            int currentIndexStartId = lastLineIndicesStartId + 1 + i * 6;
            indices[currentIndexStartId] = currentVertexStartId;
            indices[currentIndexStartId + 1] = currentVertexStartId + 2;
            indices[currentIndexStartId + 2] = currentVertexStartId + 1;
            indices[currentIndexStartId + 3] = currentVertexStartId + 2;
            indices[currentIndexStartId + 4] = currentVertexStartId + 3;
            indices[currentIndexStartId + 5] = currentVertexStartId + 1;

            normals[currentVertexStartId] = Vector3.up;
            normals[currentVertexStartId + 1] = Vector3.up;
            normals[currentVertexStartId + 2] = Vector3.up;
            normals[currentVertexStartId + 3] = Vector3.up;
        }

        // Clearing first lets the new vertex count differ from the old one without old triangles
        // referring past it, and the triangles are set after the vertices for the same reason.
        _RangeMesh.Clear();
        _RangeMesh.vertices = vertices;
        _RangeMesh.colors = vertexColors;
        _RangeMesh.uv = uvs;
        _RangeMesh.triangles = indices;
        _RangeMesh.normals = normals;
    }
}
