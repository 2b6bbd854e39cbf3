// Stand-in for Unity ProBuilder's mesh operations: MeshImporter, MeshTransform, AppendElements, ExtrudeElements, SurfaceTopology.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.ProBuilder.MeshOperations
{
    /// <summary>Turns a GameObject's MeshFilter mesh into a ProBuilderMesh on the same object (one face per triangle, UVs kept as manual);
    /// the source mesh is only read: the next ToMesh writes the geometry.</summary>
    public sealed class MeshImporter
    {
        readonly Mesh m_Source;
        readonly ProBuilderMesh m_Destination;

        public MeshImporter(GameObject gameObject)
        {
            var filter = gameObject.GetComponent<MeshFilter>();
            m_Source = filter != null ? filter.sharedMesh : null;
            if (m_Source == null) throw new ArgumentException("GameObject does not contain a valid MeshFilter.sharedMesh.", nameof(gameObject));
            if (!gameObject.TryGetComponent(out m_Destination)) m_Destination = gameObject.AddComponent<ProBuilderMesh>();
        }

        /// <summary>
        /// This stub's Import takes no settings and makes one face per triangle, unlike
        /// ProBuilder's Import, which accepts MeshImportSettings whose quads option can merge
        /// triangle pairs into quad faces.
        /// </summary>
        public bool Import()
        {
            var vertices = m_Source.vertices;
            var faces = new List<Face>();
            for (int s = 0; s < m_Source.subMeshCount; s++)
            {
                if (m_Source.GetTopology(s) != MeshTopology.Triangles) continue;
                var tris = m_Source.GetTriangles(s);
                for (int i = 0; i + 2 < tris.Length; i += 3)
                    faces.Add(new Face(new[] { tris[i], tris[i + 1], tris[i + 2] }) { submeshIndex = s, manualUV = true });
            }
            var uv = m_Source.uv;
            m_Destination.m_Positions = vertices.ToList();
            m_Destination.m_Faces = faces;
            m_Destination.m_Textures = uv.Length == vertices.Length ? uv.ToList() : new List<Vector2>(new Vector2[vertices.Length]);
            return true;
        }
    }

    /// <summary>Moves the pivot or bakes the scale while the geometry stays where it is in the world; the mesh is rebuilt.</summary>
    public static class MeshTransform
    {
        /// <summary>Pivot to the centre of the bounds of the given vertex indexes (all positions when null).</summary>
        public static void CenterPivot(this ProBuilderMesh mesh, int[] indexes)
        {
            var pos = mesh.m_Positions;
            var chosen = indexes == null || indexes.Length == 0 ? pos : indexes.Where(i => i >= 0 && i < pos.Count).Select(i => pos[i]).ToList();
            if (chosen.Count == 0) return;
            Vector3 min = chosen[0], max = chosen[0];
            foreach (var p in chosen) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            MovePivot(mesh, (min + max) * 0.5f);
        }

        public static void SetPivot(this ProBuilderMesh mesh, Vector3 worldPosition) => MovePivot(mesh, mesh.transform.InverseTransformPoint(worldPosition));

        static void MovePivot(ProBuilderMesh mesh, Vector3 localPivot)
        {
            var world = mesh.transform.TransformPoint(localPivot);
            var pos = mesh.m_Positions;
            for (int i = 0; i < pos.Count; i++) pos[i] -= localPivot;
            mesh.transform.position = world;
            mesh.ToMesh();
            mesh.Refresh();
        }

        /// <summary>Bakes the local scale into the positions and sets it to one (a mirroring scale reverses the triangles).</summary>
        public static void FreezeScaleTransform(this ProBuilderMesh mesh)
        {
            var scale = mesh.transform.localScale;
            var pos = mesh.m_Positions;
            for (int i = 0; i < pos.Count; i++) pos[i] = Vector3.Scale(pos[i], scale);
            if (scale.x * scale.y * scale.z < 0)
                foreach (var face in mesh.m_Faces) face.indexesInternal = Geometry.Flipped(face.indexesInternal);
            mesh.transform.localScale = Vector3.one;
            mesh.ToMesh();
            mesh.Refresh();
        }
    }

    public static class AppendElements
    {
        /// <summary>Adds a copy of each face with its own vertices and reversed triangles (a back side).</summary>
        public static void DuplicateAndFlip(this ProBuilderMesh mesh, Face[] faces)
        {
            foreach (var face in faces)
            {
                var map = new Dictionary<int, int>();
                var copy = face.indexesInternal.Select(i => map.TryGetValue(i, out var n) ? n : map[i] = Geometry.CopyVertex(mesh, i)).ToArray();
                mesh.m_Faces.Add(new Face(Geometry.Flipped(copy), face));
            }
            mesh.ToMesh();
            mesh.Refresh();
        }
    }

    public static class ExtrudeElements
    {
        /// <summary>Moves the faces along their normals by distance and joins their outer edges to where they were with new side faces (returned).</summary>
        public static Face[] Extrude(this ProBuilderMesh mesh, IEnumerable<Face> faces, ExtrudeMethod method, float distance)
        {
            var selected = faces?.Where(f => f != null && mesh.m_Faces.Contains(f)).Distinct().ToList() ?? new List<Face>();
            if (selected.Count == 0) return new Face[0];
            var sides = new List<Face>();
            // This stub handles every method other than IndividualFaces alike, moving each vertex
            // along the normalised sum of the group's face normals, unlike ProBuilder, where
            // FaceNormal and VertexNormal choose the extrude direction differently.
            if (method == ExtrudeMethod.IndividualFaces)
                foreach (var face in selected) sides.AddRange(ExtrudeGroup(mesh, new List<Face> { face }, distance));
            else
                sides.AddRange(ExtrudeGroup(mesh, selected, distance));
            mesh.ToMesh();
            mesh.Refresh();
            return sides.ToArray();
        }

        static List<Face> ExtrudeGroup(ProBuilderMesh mesh, List<Face> group, float distance)
        {
            mesh.SyncTextures();
            var pos = mesh.m_Positions;
            var inGroup = new HashSet<Face>(group);
            // Vertices that other faces also use are split off so that only the group moves.
            var usedByOthers = new HashSet<int>(mesh.m_Faces.Where(f => !inGroup.Contains(f)).SelectMany(f => f.indexesInternal));
            var split = new Dictionary<int, int>();
            foreach (var face in group)
                face.indexesInternal = face.indexesInternal.Select(i => !usedByOthers.Contains(i) ? i : split.TryGetValue(i, out var n) ? n : split[i] = Geometry.CopyVertex(mesh, i)).ToArray();

            // Coincident vertices count as one (by position) for edges and normals.
            var key = new Dictionary<int, Vector3>();
            var normals = new Dictionary<Vector3, Vector3>();
            var edgeUse = new Dictionary<(Vector3, Vector3), int>();
            var directed = new List<(int a, int b, Face face)>();
            foreach (var face in group)
            {
                var t = face.indexesInternal;
                var n = Geometry.Normal(pos, t);
                for (int k = 0; k + 2 < t.Length; k += 3)
                    for (int e = 0; e < 3; e++)
                    {
                        int a = t[k + e], b = t[k + (e + 1) % 3];
                        Vector3 ka = pos[a], kb = pos[b];
                        key[a] = ka; key[b] = kb;
                        normals[ka] = (normals.TryGetValue(ka, out var s) ? s : Vector3.zero) + n;
                        var edge = Geometry.Less(ka, kb) ? (ka, kb) : (kb, ka);
                        edgeUse[edge] = (edgeUse.TryGetValue(edge, out var c) ? c : 0) + 1;
                        directed.Add((a, b, face));
                    }
            }
            Vector3 Offset(int i) => normals[key[i]].normalized * distance;

            var sides = new List<Face>();
            foreach (var (a, b, face) in directed)
            {
                Vector3 ka = key[a], kb = key[b];
                if (edgeUse[Geometry.Less(ka, kb) ? (ka, kb) : (kb, ka)] != 1) continue;
                Vector3 a0 = pos[a], b0 = pos[b], a1 = a0 + Offset(a), b1 = b0 + Offset(b);
                int n = pos.Count;
                foreach (var p in new[] { a0, b0, a1, b1 }) { pos.Add(p); mesh.m_Textures.Add(Vector2.zero); }
                var tris = distance >= 0 ? new[] { n, n + 1, n + 3, n, n + 3, n + 2 } : new[] { n, n + 3, n + 1, n, n + 2, n + 3 };
                var side = new Face(tris, face) { manualUV = false };
                sides.Add(side);
                mesh.m_Faces.Add(side);
            }
            foreach (var i in group.SelectMany(f => f.indexesInternal).Distinct().ToArray()) pos[i] += Offset(i);
            return sides;
        }
    }

    public static class SurfaceTopology
    {
        /// <summary>Splits each given face into one face per triangle; returns the resulting faces.</summary>
        public static Face[] ToTriangles(this ProBuilderMesh mesh, IList<Face> faces)
        {
            var chosen = new HashSet<Face>(faces ?? new Face[0]);
            var result = new List<Face>();
            var all = new List<Face>();
            foreach (var face in mesh.m_Faces.ToArray())
            {
                var t = face.indexesInternal;
                if (!chosen.Contains(face) || t.Length <= 3) { all.Add(face); if (chosen.Contains(face)) result.Add(face); continue; }
                for (int k = 0; k + 2 < t.Length; k += 3)
                {
                    var tri = new Face(new[] { t[k], t[k + 1], t[k + 2] }, face);
                    all.Add(tri);
                    result.Add(tri);
                }
            }
            mesh.m_Faces = all;
            mesh.ToMesh();
            mesh.Refresh();
            return result.ToArray();
        }
    }

    static class Geometry
    {
        internal static int[] Flipped(int[] t)
        {
            var r = (int[])t.Clone();
            for (int k = 0; k + 2 < r.Length; k += 3) (r[k + 1], r[k + 2]) = (r[k + 2], r[k + 1]);
            return r;
        }

        internal static int CopyVertex(ProBuilderMesh mesh, int i)
        {
            mesh.SyncTextures();
            mesh.m_Positions.Add(mesh.m_Positions[i]);
            mesh.m_Textures.Add(mesh.m_Textures[i]);
            return mesh.m_Positions.Count - 1;
        }

        /// <summary>Unit normal of a triangle list (clockwise front faces, as Unity's RecalculateNormals).</summary>
        internal static Vector3 Normal(List<Vector3> pos, int[] t)
        {
            var n = Vector3.zero;
            for (int k = 0; k + 2 < t.Length; k += 3)
                n += Vector3.Cross(pos[t[k + 1]] - pos[t[k]], pos[t[k + 2]] - pos[t[k]]);
            return n.normalized;
        }

        internal static bool Less(Vector3 a, Vector3 b) => a.x != b.x ? a.x < b.x : a.y != b.y ? a.y < b.y : a.z < b.z;
    }
}
