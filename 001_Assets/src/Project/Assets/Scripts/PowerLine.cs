/*
 * Builds and reveals a wavy ribbon mesh running from a power generator to a turret. Setup picks
 * random sideways offsets for a chain of control points and sizes the mesh buffers. GenerateMesh
 * then samples a cubic Hermite curve through the offset points, giving each sample a two-vertex
 * cross-section and storing the running length in uv.x. SetVisibility reveals the ribbon up to a
 * given length by writing vertex alpha, and GenerateMesh reapplies the last revealed length after
 * each rebuild. Setup must run before either GenerateMesh overload, because it creates the point
 * and buffer arrays they write into.
 */
using UnityEngine;

namespace Our
{
    public class PowerLine : MonoBehaviour
    {
        private PowerGeneratorBase _Source;
        private TurretBase _Target;

        [SerializeField]
        private int _MinNumberOfCorners = 3;

        [SerializeField]
        private int _MaxNumberOfCorners = 8;

        [SerializeField]
        private float _MaxPointDistance = 1.0f;

        [SerializeField]
        private float _CurvatureMultiplier = 1.5f;

        /// <summary>
        /// Curve samples per control-point segment. Together with the point count, this fixes the
        /// size of every buffer.
        /// </summary>
        [SerializeField]
        private int _NumSamplesPerSegment = 10;

        [SerializeField]
        private float _Width = 0.025f;

        [SerializeField]
        private float _AnimatedPatternLength = 0.5f; // length of repeating pattern in world space

        [SerializeField]
        private float _FadingSpeed = 1.5f;

        private MeshFilter _MeshFilter;
        /// <summary>
        /// Sideways offset for each control point. The first and last entries are always 0, so the
        /// curve starts and ends exactly on its end points.
        /// </summary>
        private float[] _Points;
        private Vector3[] _Vertices;
        private Vector3[] _Normals;
        private Vector2[] _Uvs;
        private Color[] _Colors;
        private int[] _Triangles;
        /// <summary>
        /// Curve length in world units, summed from the samples during the last GenerateMesh.
        /// </summary>
        private float _Length;
        /// <summary>
        /// The length passed to the last SetVisibility call. It starts at 0, so a freshly built
        /// line is fully transparent until SetVisibility is called with a positive value.
        /// </summary>
        private float _VisibleLength;

        public PowerGeneratorBase Source
        {
            get { return _Source; }
        }

        public TurretBase Target
        {
            get { return _Target; }
        }

        public float Length
        {
            get { return _Length; }
        }

        public float FadingSpeed
        {
            get { return _FadingSpeed; }
        }

        public float VisibleLength
        {
            get { return _VisibleLength; }
        }

        private void Awake()
        {
            _MeshFilter = GetComponent<MeshFilter>();
            // Each instance gets its own new Mesh, so rebuilding one line does not change another
            // line's geometry.
            _MeshFilter.mesh = new Mesh();
        }

        public void Setup(PowerGeneratorBase generator, TurretBase turret)
        {
            _Source = generator;
            _Target = turret;
            // The int overload of Random.Range excludes its maximum, so the defaults give 3 to 7
            // interior points.
            GeneratePoints(Random.Range(this._MinNumberOfCorners, this._MaxNumberOfCorners));
            AllocBuffers();
            Vector3 sourcePoint = generator.transform.position;
            // The ribbon ends short of the turret's connection point, pulled back toward the
            // generator by the turret's connection distance.
            Vector3 targetPoint = FindConnectionPoint(turret.PowerLineConnectionPoint, turret.PowerLineConnectionPointDistance, sourcePoint);
            GenerateMesh(sourcePoint, targetPoint);
        }

        private Vector3 FindConnectionPoint(Vector3 connectionPointCenter, float distance, Vector3 sourcePosition)
        {
            // If the source lies exactly on the connection point, the normalized direction is
            // zero, and the centre itself is returned.
            Vector3 directionT2S = (sourcePosition - connectionPointCenter).normalized;
            Vector3 targePoint = connectionPointCenter + distance * directionT2S;
            return targePoint;
        }

        private void GeneratePoints(int count)
        {
            // Example: a count of 4 gives 6 entries. Entries 0 and 5 are 0, and entries 1 to 4 are
            // random within plus or minus _MaxPointDistance.
            _Points = new float[count + 2];
            _Points[0] = _Points[_Points.Length - 1] = 0;
            for (var i = _Points.Length - 2; i > 0; i--)
                _Points[i] = Random.Range(-_MaxPointDistance, _MaxPointDistance);
        }

        private void AllocBuffers()
        {
            // Example: 6 points with 10 samples give 5 segments x 10 + 1 = 51 cross-sections, or
            // 102 vertices. The extra cross-section is the starting edge. Triangles hold 6 x 10 x
            // 5 = 300 indices, two triangles per sample.
            _Vertices = new Vector3[((_Points.Length - 1) * _NumSamplesPerSegment + 1) * 2];
            _Colors = new Color[_Vertices.Length];
            _Normals = new Vector3[_Vertices.Length];
            _Uvs = new Vector2[_Vertices.Length];
            _Triangles = new int[6 * _NumSamplesPerSegment * (_Points.Length - 1)];
        }

        // for shader: vertex animation color blending
        private float ComputeVertexAnimBlendColor(int vertexIdx, int verticesCount)
        {
            // Ramps from 0 at the first vertex to 1 at the middle index and back toward 0 at the
            // end. With 102 vertices, index 51 gives 1 and index 0 gives 0.
            float b = (float)vertexIdx / (float)verticesCount;
            float a = 1.0f - Mathf.Abs((b - 0.5f) * 2.0f);
            return a;
        }

        private Vector3 Point(int idx, Vector3 start, Vector3 delta, Vector3 right)
        {

            // Control points are spaced evenly along the straight line from start to end and
            // pushed sideways by their offset along the right vector.
            return start + (float)idx / (float)(_Points.Length - 1) * delta + _Points[idx] * right;
        }

        /// <summary>
        /// Rebuilds the mesh from the current positions of the source and target. It does nothing
        /// if either one is missing.
        /// </summary>
        public void GenerateMesh()
        {
            if (_Source != null && _Target != null)
			{
                Vector3 sourcePoint = _Source.transform.position;
                Vector3 targePoint = FindConnectionPoint(_Target.PowerLineConnectionPoint, _Target.PowerLineConnectionPointDistance, sourcePoint);
                GenerateMesh(sourcePoint, targePoint);
            }
        }

        public void GenerateMesh(Vector3 sourcePoint, Vector3 targetPoint)
        {
            int vertexCounter = 0;
            int indexCounter = 0;
            _Length = 0;

            Vector3 start = sourcePoint;
            Vector3 delta = targetPoint - start;
            // The right vector is horizontal and perpendicular to the line. If the line is
            // vertical, the cross product is zero and all sideways offsets vanish.
            Vector3 right = Vector3.Cross((delta).normalized, Vector3.up);
            Color col;
            // One random value per rebuild, written into the green channel of every vertex colour.
            float yValue = Random.value * 255.0f;

            Vector3 lastPos = Point(0, start, delta, right);

            // Tangents follow the Catmull-Rom style: interior points average the directions of
            // their two neighbouring segments, while end points use their own segment's direction.
            // _CurvatureMultiplier exaggerates the bend.
            int numPoints = _Points.Length - 1;
            for (int i = 0; i < numPoints; i++)
            {
                Vector3 p0 = Point(i, start, delta, right);
                Vector3 p1 = Point(i + 1, start, delta, right);
              
                Vector3 m0 = i > 0              ? 0.5f * (p0 - Point(i - 1, start, delta, right)) + 0.5f * (p1 - p0) : p1 - p0;
                Vector3 m1 = i < (numPoints -1) ? 0.5f * (p1 - p0) + 0.5f * (Point(i + 2, start, delta, right) - p1)  : p1 - p0;

		        m0 *= _CurvatureMultiplier;
		        m1 *= _CurvatureMultiplier;
                
                for (int sample = 0; sample < this._NumSamplesPerSegment; sample++)
                {
                    // t runs from 1/N to 1, never 0, because the t = 0 point is already emitted,
                    // either as the previous segment's last sample or as the starting edge. With N
                    // = 10, t goes 0.1, 0.2, and so on up to 1.0.
                    float t = (float)(sample + 1) / (float)this._NumSamplesPerSegment;
                    float t2 = t * t;
                    float t3 = t2 * t;

			        // This is the cubic Hermite basis. At t = 1 it gives exactly p1, so segments
			        // join without gaps.
			        Vector3 pos = (2.0f * t3 - 3.0f * t2 + 1.0f) * p0 +
                        (t3 - 2.0f * t2 + t) * m0 +
                        (-2.0f * t3 + 3.0f * t2) * p1 +
                        (t3 - t2) * m1;

                    _Length += (pos - lastPos).magnitude;
                    // Each cross-section is turned to face its own sample's direction of travel.
                    // The starting edge reuses the first sample's direction.
                    Vector3 normToSeg = Vector3.Cross((pos - lastPos).normalized, Vector3.up);

                    if (i == 0 && sample == 0)
                    {
                        // add initial gap
                        col = new Color(ComputeVertexAnimBlendColor(vertexCounter, _Vertices.Length), yValue, 0);
                        // Vertices are stored in this object's local space, because mesh positions
                        // are local to its transform.
                        _Vertices[vertexCounter] = transform.InverseTransformPoint(lastPos - this._Width * normToSeg);
                        _Colors[vertexCounter] = col;
                        _Normals[vertexCounter] = Vector3.up;
                        _Uvs[vertexCounter].x = 0;
                        _Uvs[vertexCounter].y = 0;
                        ++vertexCounter;
                        _Vertices[vertexCounter] = transform.InverseTransformPoint(lastPos + this._Width * normToSeg);
                        _Colors[vertexCounter] = col;
                        _Normals[vertexCounter] = Vector3.up;
                        _Uvs[vertexCounter].x = 0;
                        _Uvs[vertexCounter].y = 1;
                        ++vertexCounter;
                    }

                    col = new Color(ComputeVertexAnimBlendColor(vertexCounter, _Vertices.Length), yValue, 0);
                    _Vertices[vertexCounter] = transform.InverseTransformPoint(pos - this._Width * normToSeg);
                    _Colors[vertexCounter] = col;
                    _Normals[vertexCounter] = Vector3.up;
                    // uv.x temporarily holds the running world length. It is divided by the
                    // pattern length after the loop, and SetVisibility depends on that scale. uv.y
                    // spans the ribbon's width from 0 to 1.
                    _Uvs[vertexCounter].x = _Length;
                    _Uvs[vertexCounter].y = 0;
                    ++vertexCounter;

                    _Vertices[vertexCounter] = transform.InverseTransformPoint(pos + this._Width * normToSeg);
                    _Colors[vertexCounter] = col;
                    _Normals[vertexCounter] = Vector3.up;
                    _Uvs[vertexCounter].x = _Length;
                    _Uvs[vertexCounter].y = 1;
                    ++vertexCounter;

                    // Two triangles join the previous cross-section (n-4, n-3) to the new one
                    // (n-2, n-1). After the first sample, n is 4, giving the triangles (0,1,2) and
                    // (2,1,3).
                    _Triangles[indexCounter++] = vertexCounter - 4;
                    _Triangles[indexCounter++] = vertexCounter - 3;
                    _Triangles[indexCounter++] = vertexCounter - 2;

                    _Triangles[indexCounter++] = vertexCounter - 2;
                    _Triangles[indexCounter++] = vertexCounter - 3;
                    _Triangles[indexCounter++] = vertexCounter - 1;

                    lastPos = pos;
                }
            }

            // normalize mesh uv.x to follow the current shader requirements
            for (int i = 0; i < _Uvs.Length; i++)
                _Uvs[i].x = _Uvs[i].x / _AnimatedPatternLength;

            Mesh mesh = _MeshFilter.mesh;
            // Vertices are assigned before triangles so that the indices always refer to a vertex
            // array of the matching size.
            mesh.vertices = _Vertices;
            mesh.colors = _Colors;
            mesh.normals = _Normals;
            mesh.uv = _Uvs;
            mesh.triangles = _Triangles;

            // reset visible length  
            float vl = Mathf.Min(_VisibleLength, _Length);
            // Clamping to the new length keeps a rebuilt, shorter line from holding a revealed
            // length that lies past its end.
            SetVisibility(vl);
        }

        /// <summary>
        /// Walks the cross-sections in order and recovers each one's length from uv.x times the
        /// pattern length. Sections at or before the cutoff get alpha 1, the section that straddles
        /// it gets partial alpha, and every later section gets 0. Only alpha is changed, so the
        /// colour channels written by GenerateMesh are kept.
        /// </summary>
        public void SetVisibility(float visibleLength)
        {
            Vector2[] uvs = _MeshFilter.mesh.uv;
            Color[] cs = _MeshFilter.mesh.colors;

            // Vertices 2i and 2i+1 form cross-section i, so both always receive the same alpha.
            int half = cs.Length / 2;
            float lastLength = 0;
            for (int i = 0; i < half; i++)
            {
                // Once the cutoff has been passed, lastLength stays above visibleLength, and every
                // remaining section is hidden.
                if (visibleLength <= lastLength)
                {
                    cs[2 * i + 0].a = 0.0f;
                    cs[2 * i + 1].a = 0.0f;
                    continue;
                }

                float currentLength = uvs[2 * i + 0].x * _AnimatedPatternLength;

                if (currentLength <= visibleLength)
                {
                    cs[2 * i + 0].a = 1.0f;
                    cs[2 * i + 1].a = 1.0f;
                }
                else
                {
                    // Example: the previous section at 2.0, this one at 2.5 and a cutoff of 2.2
                    // give an alpha of 0.2 / 0.5 = 0.4.
                    float normedHeight = Mathf.Max(0.0f, (visibleLength - lastLength) / (currentLength - lastLength));
                    cs[2 * i + 0].a = normedHeight;
                    cs[2 * i + 1].a = normedHeight;
                }

                lastLength = currentLength;
            }

            _MeshFilter.mesh.colors = cs;
            // The value is kept so that the next GenerateMesh can reapply the same reveal.
            _VisibleLength = visibleLength;
        }
    }
}
