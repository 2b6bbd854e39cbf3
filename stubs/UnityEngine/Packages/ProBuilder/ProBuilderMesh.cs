// Stand-in for Unity ProBuilder's ProBuilderMesh and RefreshMask: positions and triangle faces built into the object's MeshFilter mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine.ProBuilder
{
    /// <summary>What Refresh recomputes on the built mesh.</summary>
    [Flags]
    public enum RefreshMask
    {
        UV = 1,
        Normals = 4,
        Tangents = 8,
        Collisions = 16,
        Bounds = 32,
        All = UV | Normals | Tangents | Collisions | Bounds
    }

    /// <summary>Editable mesh: ToMesh writes positions and face triangles (one sub-mesh per submeshIndex) into the
    /// MeshFilter's mesh; Refresh projects UVs and recomputes normals, tangents, bounds and the MeshCollider's mesh.</summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public sealed class ProBuilderMesh : MonoBehaviour
    {
        internal List<Vector3> m_Positions = new List<Vector3>();
        internal List<Face> m_Faces = new List<Face>();
        /// <summary>Per-vertex UVs: projected by RefreshUV for automatic faces, kept for manual ones.</summary>
        internal List<Vector2> m_Textures = new List<Vector2>();
        /// <summary>Which ProBuilderMesh last built each mesh, so that a clone builds its own instead of writing into the original's.</summary>
        static readonly ConditionalWeakTable<Mesh, ProBuilderMesh> s_Builders = new ConditionalWeakTable<Mesh, ProBuilderMesh>();

        public IList<Vector3> positions
        {
            get => m_Positions.AsReadOnly();
            set => m_Positions = value != null ? new List<Vector3>(value) : new List<Vector3>();
        }
        public IList<Face> faces
        {
            get => m_Faces.AsReadOnly();
            set => m_Faces = value != null ? new List<Face>(value) : new List<Face>();
        }

        /// <summary>A new GameObject with MeshFilter, MeshRenderer and this component, built from the positions and faces.</summary>
        public static ProBuilderMesh Create(IEnumerable<Vector3> positions, IEnumerable<Face> faces)
        {
            var go = new GameObject("ProBuilder Mesh");
            var pb = go.AddComponent<ProBuilderMesh>();
            pb.m_Positions = positions.ToList();
            pb.m_Faces = faces.ToList();
            pb.ToMesh();
            pb.Refresh();
            return pb;
        }

        MeshFilter Filter()
        {
            var filter = gameObject.GetComponent<MeshFilter>();
            return filter != null ? filter : gameObject.AddComponent<MeshFilter>();
        }

        /// <summary>Whether the mesh can be written: not missing, not a placeholder asset, not built by another live ProBuilderMesh.</summary>
        bool IsOwn(Mesh mesh) => mesh != null && !mesh.IsPlaceholder && (!s_Builders.TryGetValue(mesh, out var builder) || builder == this || builder == null);

        /// <summary>Writes positions and triangles into the MeshFilter's mesh (a new mesh when it has none, holds a placeholder asset
        /// or holds the mesh of another ProBuilderMesh, e.g. after Instantiate).</summary>
        public void ToMesh()
        {
            var filter = Filter();
            var mesh = filter.sharedMesh;
            if (!IsOwn(mesh))
            {
                mesh = new Mesh { name = "pb_Mesh" + GetInstanceID() };
                filter.sharedMesh = mesh;
            }
            s_Builders.AddOrUpdate(mesh, this);
            mesh.Clear();
            mesh.vertices = m_Positions.ToArray();
            int subCount = m_Faces.Count == 0 ? 1 : Math.Max(1, m_Faces.Max(f => f.submeshIndex) + 1);
            mesh.subMeshCount = subCount;
            for (int s = 0; s < subCount; s++)
                mesh.SetTriangles(m_Faces.Where(f => f.submeshIndex == s).SelectMany(f => f.indexesInternal).ToArray(), s, false);
            if (m_Textures.Count == m_Positions.Count && m_Positions.Count > 0) mesh.uv = m_Textures.ToArray();
            mesh.RecalculateBounds();
        }

        /// <summary>Recomputes the parts of the built mesh named by the mask (builds it first if there is none).</summary>
        public void Refresh(RefreshMask mask = RefreshMask.All)
        {
            var filter = Filter();
            if (!IsOwn(filter.sharedMesh)) ToMesh();
            var mesh = filter.sharedMesh;
            if ((mask & RefreshMask.UV) != 0) RefreshUV(m_Faces);
            if ((mask & RefreshMask.Normals) != 0) mesh.RecalculateNormals();
            if ((mask & RefreshMask.Tangents) != 0) mesh.RecalculateTangents();
            if ((mask & RefreshMask.Bounds) != 0) mesh.RecalculateBounds();
            if ((mask & RefreshMask.Collisions) != 0)
                foreach (var collider in gameObject.GetComponents<MeshCollider>())
                    collider.sharedMesh = mesh;
        }

        /// <summary>Projects UVs for the automatic (non-manual) faces and writes the UV channel of the built mesh.</summary>
        public void RefreshUV(IEnumerable<Face> facesToRefresh)
        {
            SyncTextures();
            if (facesToRefresh != null)
                foreach (var face in facesToRefresh.ToArray())
                    if (face != null && !face.manualUV) Project(face);
            var mesh = Filter().sharedMesh;
            if (IsOwn(mesh) && mesh.vertexCount == m_Textures.Count && m_Textures.Count > 0)
                mesh.uv = m_Textures.ToArray();
        }

        /// <summary>Keeps one UV per position.</summary>
        internal void SyncTextures()
        {
            while (m_Textures.Count < m_Positions.Count) m_Textures.Add(Vector2.zero);
            if (m_Textures.Count > m_Positions.Count) m_Textures.RemoveRange(m_Positions.Count, m_Textures.Count - m_Positions.Count);
        }

        /// <summary>Planar projection along the face's dominant normal axis, then fill, scale and offset.</summary>
        void Project(Face face)
        {
            var idx = face.indexesInternal.Where(i => i >= 0 && i < m_Positions.Count).Distinct().ToArray();
            if (idx.Length == 0) return;
            var settings = face.uv;
            Vector3 P(int i) => settings.useWorldSpace ? transform.TransformPoint(m_Positions[i]) : m_Positions[i];
            var tri = face.indexesInternal;
            var normal = Vector3.zero;
            for (int k = 0; k + 2 < tri.Length; k += 3)
                if (tri[k] < m_Positions.Count && tri[k + 1] < m_Positions.Count && tri[k + 2] < m_Positions.Count)
                    normal += Vector3.Cross(P(tri[k + 1]) - P(tri[k]), P(tri[k + 2]) - P(tri[k]));
            float ax = Math.Abs(normal.x), ay = Math.Abs(normal.y), az = Math.Abs(normal.z);
            var uvs = new Vector2[idx.Length];
            for (int k = 0; k < idx.Length; k++)
            {
                var p = P(idx[k]);
                if (ax >= ay && ax >= az) uvs[k] = new Vector2(normal.x > 0 ? -p.z : p.z, p.y);
                else if (ay >= az) uvs[k] = new Vector2(normal.y > 0 ? p.x : -p.x, p.z);
                else uvs[k] = new Vector2(normal.z > 0 ? p.x : -p.x, p.y);
            }
            if (settings.fill != AutoUnwrapSettings.Fill.Tile)
            {
                Vector2 min = uvs[0], max = uvs[0];
                foreach (var uv in uvs) { min = Vector2.Min(min, uv); max = Vector2.Max(max, uv); }
                var size = max - min;
                float w = size.x > 1e-6f ? size.x : 1f, h = size.y > 1e-6f ? size.y : 1f;
                if (settings.fill == AutoUnwrapSettings.Fill.Fit) w = h = Math.Max(w, h);
                for (int k = 0; k < uvs.Length; k++) uvs[k] = new Vector2((uvs[k].x - min.x) / w, (uvs[k].y - min.y) / h);
            }
            for (int k = 0; k < idx.Length; k++)
                m_Textures[idx[k]] = Vector2.Scale(uvs[k], settings.scale) + settings.offset;
        }
    }
}
