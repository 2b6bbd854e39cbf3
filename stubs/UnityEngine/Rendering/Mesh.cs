// Stand-in for Unity's Mesh and MeshFilter: real vertex/index data with bounds, normals and tangents computed (no GPU side).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector4[] _tangents = new Vector4[0];
        Color[] _colors = new Color[0];
        readonly Vector2[][] _uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        List<int[]> _indices = new List<int[]> { new int[0] };
        List<MeshTopology> _topology = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds _bounds;
        bool _written;

        /// <summary>An empty mesh (a placeholder asset becomes a unit cube on first use: DESIGN.md).</summary>
        public Mesh() { }

        /// <summary>A placeholder mesh stands for model data that is not written: a unit cube, filled in on first use.</summary>
        void Ready()
        {
            if (_written) return;
            _written = true;
            if (_placeholder) CopyFrom(Box(Vector3.one));
        }
        void Touch() => _written = true;
        /// <summary>The MeshFilter whose own copy this is (MeshFilter.mesh copies a shared mesh once).</summary>
        internal MeshFilter _owner;
        internal Mesh Copy(string name, MeshFilter owner)
        {
            Ready();
            var m = new Mesh { name = name, _owner = owner, _written = true, indexFormat = indexFormat };
            m._placeholder = _placeholder;
            m.CopyFrom(this);
            return m;
        }
        void CopyFrom(Mesh m)
        {
            _vertices = m._vertices; _normals = m._normals; _tangents = m._tangents; _colors = m._colors;
            for (int i = 0; i < _uvs.Length; i++) _uvs[i] = m._uvs[i];
            _indices = m._indices.Select(a => a).ToList(); _topology = m._topology.ToList(); _bounds = m._bounds;
        }

        /// <summary>
        /// The format limits nothing here. In Unity a UInt16 mesh holds at most 65535 vertices, and
        /// more than that need UInt32.
        /// </summary>
        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;
        public bool isReadable => true;
        public int vertexCount { get { Ready(); return _vertices.Length; } }
        public int subMeshCount
        {
            get { Ready(); return _indices.Count; }
            set
            {
                Ready(); Touch();
                value = Math.Max(0, value);
                while (_indices.Count < value) { _indices.Add(new int[0]); _topology.Add(MeshTopology.Triangles); }
                if (_indices.Count > value) { _indices.RemoveRange(value, _indices.Count - value); _topology.RemoveRange(value, _topology.Count - value); }
            }
        }
        public Bounds bounds { get { Ready(); return _bounds; } set { Ready(); Touch(); _bounds = value; } }

        /// <summary>As in Unity: a new vertex count resizes the other per-vertex arrays; the first vertices set compute the bounds.</summary>
        public Vector3[] vertices
        {
            get { Ready(); return (Vector3[])_vertices.Clone(); }
            set
            {
                Ready(); Touch();
                bool first = _vertices.Length == 0;
                _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                int n = _vertices.Length;
                _normals = Resized(_normals, n); _tangents = Resized(_tangents, n); _colors = Resized(_colors, n);
                for (int i = 0; i < _uvs.Length; i++) _uvs[i] = Resized(_uvs[i], n);
                if (first) RecalculateBounds();
            }
        }
        static T[] Resized<T>(T[] a, int n)
        {
            if (a.Length == 0 || a.Length == n) return a;
            var r = new T[n];
            Array.Copy(a, r, Math.Min(n, a.Length));
            return r;
        }
        public Vector3[] normals { get { Ready(); return (Vector3[])_normals.Clone(); } set { Ready(); Touch(); _normals = Checked(value); } }
        public Vector4[] tangents { get { Ready(); return (Vector4[])_tangents.Clone(); } set { Ready(); Touch(); _tangents = Checked(value); } }
        public Color[] colors { get { Ready(); return (Color[])_colors.Clone(); } set { Ready(); Touch(); _colors = Checked(value); } }
        public Color32[] colors32 { get => colors.Select(c => (Color32)c).ToArray(); set => colors = value?.Select(c => (Color)c).ToArray(); }
        public Vector2[] uv { get => GetUV(0); set => SetUV(0, value); }
        public Vector2[] uv2 { get => GetUV(1); set => SetUV(1, value); }
        public Vector2[] uv3 { get => GetUV(2); set => SetUV(2, value); }
        public Vector2[] uv4 { get => GetUV(3); set => SetUV(3, value); }
        Vector2[] GetUV(int channel) { Ready(); return (Vector2[])_uvs[channel].Clone(); }
        void SetUV(int channel, Vector2[] value) { Ready(); Touch(); _uvs[channel] = Checked(value); }

        /// <summary>Per-vertex arrays must match the vertex count (or be empty), as Unity requires.</summary>
        T[] Checked<T>(T[] value)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != _vertices.Length)
            {
                Debug.LogError($"Mesh.{typeof(T).Name}: the supplied array needs to be the same size as the Mesh.vertices array.");
                return value.Length > _vertices.Length ? value.Take(_vertices.Length).ToArray() : value.Concat(new T[_vertices.Length - value.Length]).ToArray();
            }
            return (T[])value.Clone();
        }

        /// <summary>All triangle indices of all sub-meshes.</summary>
        public int[] triangles
        {
            get { Ready(); return _indices.Where((a, i) => _topology[i] == MeshTopology.Triangles).SelectMany(a => a).ToArray(); }
            set
            {
                Ready(); Touch();
                _indices = new List<int[]> { CheckIndices(value) };
                _topology = new List<MeshTopology> { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }
        int[] CheckIndices(IEnumerable<int> value)
        {
            var a = value?.ToArray() ?? new int[0];
            if (a.Any(i => i < 0 || i >= _vertices.Length))
            {
                Debug.LogError("Mesh.triangles: some indices are referencing out of bounds vertices.");
                return new int[0];
            }
            return a;
        }

        public int[] GetTriangles(int submesh) { Ready(); CheckSub(submesh); return _topology[submesh] == MeshTopology.Triangles ? (int[])_indices[submesh].Clone() : new int[0]; }
        /// <summary>
        /// applyBaseVertex is ignored here. SetIndices has already added any base vertex into the
        /// stored indices, so they always come with it. Unity returns them without it when the flag
        /// is false.
        /// </summary>
        public int[] GetTriangles(int submesh, bool applyBaseVertex) => GetTriangles(submesh);
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }
        public int[] GetIndices(int submesh) { Ready(); CheckSub(submesh); return (int[])_indices[submesh].Clone(); }
        public int[] GetIndices(int submesh, bool applyBaseVertex) => GetIndices(submesh);
        public void GetIndices(List<int> indices, int submesh) { indices.Clear(); indices.AddRange(GetIndices(submesh)); }
        public MeshTopology GetTopology(int submesh) { Ready(); CheckSub(submesh); return _topology[submesh]; }
        public uint GetIndexCount(int submesh) { Ready(); CheckSub(submesh); return (uint)_indices[submesh].Length; }
        void CheckSub(int submesh)
        {
            if (submesh < 0 || submesh >= _indices.Count) throw new IndexOutOfRangeException($"Mesh: sub-mesh index {submesh} out of bounds ({_indices.Count} sub-meshes).");
        }

        public void SetTriangles(int[] triangles, int submesh) => SetIndices(triangles, MeshTopology.Triangles, submesh, true);
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) => SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds);
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds, int baseVertex) => SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
        public void SetTriangles(List<int> triangles, int submesh) => SetIndices(triangles?.ToArray(), MeshTopology.Triangles, submesh, true);
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) => SetIndices(triangles?.ToArray(), MeshTopology.Triangles, submesh, calculateBounds);
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds, int baseVertex) => SetIndices(triangles?.ToArray(), MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh) => SetIndices(indices?.ToArray(), topology, submesh, true);
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds) => SetIndices(indices?.ToArray(), topology, submesh, calculateBounds);
        /// <summary>
        /// The base vertex is added into the stored indices here, whereas Unity keeps it apart as
        /// the sub-mesh's base vertex.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex = 0)
        {
            Ready(); Touch();
            if (submesh < 0 || submesh >= _indices.Count) { Debug.LogError($"Mesh.SetIndices: sub-mesh index {submesh} out of bounds."); return; }
            var a = (indices ?? new int[0]).Select(i => i + baseVertex);
            _indices[submesh] = CheckIndices(a);
            _topology[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void GetVertices(List<Vector3> list) { list.Clear(); list.AddRange(vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals?.ToArray();
        public void SetNormals(Vector3[] inNormals) => normals = inNormals;
        public void GetNormals(List<Vector3> list) { list.Clear(); list.AddRange(normals); }
        public void SetTangents(List<Vector4> inTangents) => tangents = inTangents?.ToArray();
        public void SetTangents(Vector4[] inTangents) => tangents = inTangents;
        public void GetTangents(List<Vector4> list) { list.Clear(); list.AddRange(tangents); }
        public void SetColors(List<Color> inColors) => colors = inColors?.ToArray();
        public void SetColors(Color[] inColors) => colors = inColors;
        public void SetColors(List<Color32> inColors) => colors32 = inColors?.ToArray();
        public void SetColors(Color32[] inColors) => colors32 = inColors;
        public void GetColors(List<Color> list) { list.Clear(); list.AddRange(colors); }
        public void SetUVs(int channel, List<Vector2> uvs) => SetUV(channel, uvs?.ToArray());
        public void SetUVs(int channel, Vector2[] uvs) => SetUV(channel, uvs);
        /// <summary>
        /// Only x and y are kept here, whereas Unity stores all the components of Vector3 and
        /// Vector4 UVs.
        /// </summary>
        public void SetUVs(int channel, List<Vector3> uvs) => SetUV(channel, uvs?.Select(v => new Vector2(v.x, v.y)).ToArray());
        public void SetUVs(int channel, List<Vector4> uvs) => SetUV(channel, uvs?.Select(v => new Vector2(v.x, v.y)).ToArray());
        public void GetUVs(int channel, List<Vector2> list) { list.Clear(); list.AddRange(GetUV(channel)); }

        /// <summary>Removes all data (keepVertexLayout is irrelevant here).</summary>
        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            _written = true;
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector4[0]; _colors = new Color[0];
            for (int i = 0; i < _uvs.Length; i++) _uvs[i] = new Vector2[0];
            _indices = new List<int[]> { new int[0] }; _topology = new List<MeshTopology> { MeshTopology.Triangles };
            _bounds = default;
        }
        public void MarkDynamic() { }
        public void MarkModified() { }
        /// <summary>
        /// Optimize leaves the data as it is here, whereas Unity's Optimize reorders vertices and
        /// indices for rendering.
        /// </summary>
        public void Optimize() { }
        public void OptimizeIndexBuffers() { }
        public void OptimizeReorderVertexBuffer() { }
        /// <summary>
        /// markNoLongerReadable is ignored here and isReadable stays true. In Unity, passing true
        /// frees the CPU copy of the data and makes the mesh unreadable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        public void RecalculateBounds()
        {
            Ready(); Touch();
            if (_vertices.Length == 0) { _bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            _bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Vertex normals: the area-weighted sum of the normals of the triangles that use each vertex.</summary>
        public void RecalculateNormals()
        {
            Ready(); Touch();
            var n = new Vector3[_vertices.Length];
            ForEachTriangle((a, b, c) =>
            {
                var face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            });
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        /// <summary>Tangents from positions, normals and the first UV channel (w = handedness).</summary>
        public void RecalculateTangents()
        {
            Ready(); Touch();
            int count = _vertices.Length;
            var uv = _uvs[0];
            var tan = new Vector3[count]; var bit = new Vector3[count];
            if (uv.Length == count)
                ForEachTriangle((a, b, c) =>
                {
                    Vector3 e1 = _vertices[b] - _vertices[a], e2 = _vertices[c] - _vertices[a];
                    Vector2 d1 = uv[b] - uv[a], d2 = uv[c] - uv[a];
                    float det = d1.x * d2.y - d2.x * d1.y;
                    if (Math.Abs(det) < 1e-12f) return;
                    float r = 1f / det;
                    var t = (e1 * d2.y - e2 * d1.y) * r;
                    var s = (e2 * d1.x - e1 * d2.x) * r;
                    tan[a] += t; tan[b] += t; tan[c] += t;
                    bit[a] += s; bit[b] += s; bit[c] += s;
                });
            var result = new Vector4[count];
            for (int i = 0; i < count; i++)
            {
                var n = i < _normals.Length ? _normals[i] : Vector3.up;
                var t = tan[i] - n * Vector3.Dot(n, tan[i]);
                if (t.sqrMagnitude < 1e-12f) t = Vector3.Cross(n, Math.Abs(n.y) < 0.99f ? Vector3.up : Vector3.right);
                t = t.normalized;
                float w = Vector3.Dot(Vector3.Cross(n, t), bit[i]) < 0f ? -1f : 1f;
                result[i] = new Vector4(t.x, t.y, t.z, w);
            }
            _tangents = result;
        }

        void ForEachTriangle(Action<int, int, int> f)
        {
            for (int s = 0; s < _indices.Count; s++)
            {
                if (_topology[s] != MeshTopology.Triangles) continue;
                var idx = _indices[s];
                for (int i = 0; i + 2 < idx.Length; i += 3) f(idx[i], idx[i + 1], idx[i + 2]);
            }
        }

        /// <summary>Merges the meshes, each through its transform, into this one (one sub-mesh each unless mergeSubMeshes).</summary>
        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);
        /// <summary>
        /// Only positions, normals and the first UV channel are merged here, and every sub-mesh
        /// becomes triangles. Unity's CombineMeshes also carries over tangents, colours and the
        /// other UV channels.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>();
            var subs = new List<int[]>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                var m = ci.mesh; int baseIndex = verts.Count;
                var mat = useMatrices ? ci.transform : Matrix4x4.identity;
                verts.AddRange(m.vertices.Select(v => mat.MultiplyPoint3x4(v)));
                var mn = m.normals;
                norms.AddRange(mn.Length == m.vertexCount ? mn.Select(v => mat.MultiplyVector(v).normalized) : new Vector3[m.vertexCount]);
                var mu = m.uv;
                uvs.AddRange(mu.Length == m.vertexCount ? mu : new Vector2[m.vertexCount]);
                if (ci.subMeshIndex >= 0 && ci.subMeshIndex < m.subMeshCount) subs.Add(m.GetIndices(ci.subMeshIndex).Select(i => i + baseIndex).ToArray());
            }
            Clear();
            _vertices = verts.ToArray(); _normals = norms.ToArray(); _uvs[0] = uvs.ToArray();
            _indices = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { subs.SelectMany(a => a).ToArray() } : subs;
            _topology = _indices.Select(_ => MeshTopology.Triangles).ToList();
            RecalculateBounds();
        }

        /// <summary>A centred box of the given size: 24 vertices (4 a face, for flat normals), 12 triangles, one sub-mesh.</summary>
        internal static Mesh Box(Vector3 size)
        {
            var h = size * 0.5f;
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>(); var tris = new List<int>();
            void Face(Vector3 n, Vector3 u, Vector3 v)
            {
                // corners at n ± u ± v (each already scaled by the half size), wound clockwise seen from outside (Unity's front face)
                int b = verts.Count;
                verts.Add(n - u - v); verts.Add(n - u + v); verts.Add(n + u + v); verts.Add(n + u - v);
                for (int i = 0; i < 4; i++) norms.Add(n.normalized);
                uvs.Add(new Vector2(0, 0)); uvs.Add(new Vector2(0, 1)); uvs.Add(new Vector2(1, 1)); uvs.Add(new Vector2(1, 0));
                tris.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
            }
            Face(new Vector3(0, 0, -h.z), new Vector3(h.x, 0, 0), new Vector3(0, h.y, 0));   // front (-z)
            Face(new Vector3(0, 0, h.z), new Vector3(-h.x, 0, 0), new Vector3(0, h.y, 0));   // back (+z)
            Face(new Vector3(h.x, 0, 0), new Vector3(0, 0, h.z), new Vector3(0, h.y, 0));    // right (+x)
            Face(new Vector3(-h.x, 0, 0), new Vector3(0, 0, -h.z), new Vector3(0, h.y, 0));  // left (-x)
            Face(new Vector3(0, h.y, 0), new Vector3(h.x, 0, 0), new Vector3(0, 0, h.z));    // top (+y)
            Face(new Vector3(0, -h.y, 0), new Vector3(h.x, 0, 0), new Vector3(0, 0, -h.z));  // bottom (-y)
            var m = new Mesh { name = "Cube" };
            m._written = true;
            m._vertices = verts.ToArray(); m._normals = norms.ToArray(); m._uvs[0] = uvs.ToArray();
            m._indices = new List<int[]> { tris.ToArray() };
            m.RecalculateBounds();
            m.RecalculateTangents();
            return m;
        }

        /// <summary>A flat quad in the plane of the two half-axes u, v, facing n (clockwise seen from n), split into cells×cells squares.</summary>
        internal static Mesh Grid(Vector3 u, Vector3 v, Vector3 n, int cells, string name)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>(); var tris = new List<int>();
            for (int j = 0; j <= cells; j++)
                for (int i = 0; i <= cells; i++)
                {
                    float s = (float)i / cells, t = (float)j / cells;
                    verts.Add(u * (s * 2f - 1f) + v * (t * 2f - 1f));
                    norms.Add(n.normalized);
                    uvs.Add(new Vector2(s, t));
                }
            // Unity's front faces wind clockwise seen from outside: Cross(b - a, c - a) points along the normal
            bool flip = Vector3.Dot(Vector3.Cross(v, u), n) < 0f;
            for (int j = 0; j < cells; j++)
                for (int i = 0; i < cells; i++)
                {
                    int a = j * (cells + 1) + i, b = a + 1, c = a + cells + 1, d = c + 1;
                    tris.AddRange(flip ? new[] { a, d, c, a, b, d } : new[] { a, c, d, a, d, b });
                }
            var m = new Mesh { name = name };
            m._written = true;
            m._vertices = verts.ToArray(); m._normals = norms.ToArray(); m._uvs[0] = uvs.ToArray();
            m._indices = new List<int[]> { tris.ToArray() };
            m.RecalculateBounds();
            m.RecalculateTangents();
            return m;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;
        internal MeshFilter() { }
        /// <summary>The mesh; on a placeholder object (scene content not written) a unit-cube placeholder mesh.</summary>
        public Mesh sharedMesh
        {
            get
            {
                if (_mesh == null && _gameObject != null && _gameObject._placeholder) _mesh = (Mesh)Placeholders.Asset(typeof(Mesh), name);
                return _mesh;
            }
            set => _mesh = value;
        }
        /// <summary>The filter's own copy of the shared mesh, made on first access (as Unity does), so edits stay on this object.</summary>
        public Mesh mesh
        {
            get
            {
                var m = sharedMesh;
                if (m == null || m._owner == this) return m;
                return _mesh = m.Copy(m.name + " Instance", this);
            }
            set => sharedMesh = value;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}
