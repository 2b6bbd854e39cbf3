// Stand-in for the pb_CSG plugin (namespace Parabox.CSG): Boolean.Intersect keeps the first mesh's part inside the second object's box.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Parabox.CSG
{
    /// <summary>The result of a boolean operation: a mesh in world space and the materials of its submeshes.</summary>
    public sealed class CSG_Model
    {
        public Mesh mesh { get; }
        public List<Material> materials { get; }

        internal CSG_Model(Mesh mesh, List<Material> materials)
        {
            this.mesh = mesh;
            this.materials = materials;
        }
    }

    /// <summary>
    /// Plain stand-in for constructive solid geometry: no served package does CSG, so Intersect clips the first
    /// object's mesh triangles for real against the second object's oriented bounding box (its mesh bounds in
    /// its own space) and returns the kept part in world coordinates, one submesh per submesh of the first mesh.
    /// </summary>
    public static class Boolean
    {
        const float Epsilon = 1e-5f;

        public static CSG_Model Intersect(GameObject lhs, GameObject rhs)
        {
            if (lhs == null || rhs == null) throw new ArgumentNullException(lhs == null ? nameof(lhs) : nameof(rhs));
            var source = MeshOf(lhs);
            var box = MeshOf(rhs).bounds;
            var toBox = rhs.transform.worldToLocalMatrix;
            var fromBox = rhs.transform.localToWorldMatrix;
            var lhsToWorld = lhs.transform.localToWorldMatrix;

            var vertices = source.vertices;
            var normals = source.normals;
            var uvs = source.uv;
            bool hasNormals = normals.Length == vertices.Length, hasUv = uvs.Length == vertices.Length;

            var outPos = new List<Vector3>();
            var outNormal = new List<Vector3>();
            var outUv = new List<Vector2>();
            var outTriangles = new List<int[]>();

            // Only triangles of the first mesh are kept, so the result stays open where the box
            // cuts through it. A real pb_CSG intersection also keeps the second solid's surface
            // inside the first, which closes the result and brings that object's materials into
            // the list.
            for (int sub = 0; sub < source.subMeshCount; sub++)
            {
                var tris = source.GetTriangles(sub);
                var kept = new List<int>();
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    var polygon = new List<Corner>(3);
                    foreach (int index in new[] { tris[i], tris[i + 1], tris[i + 2] })
                    {
                        var world = lhsToWorld.MultiplyPoint3x4(vertices[index]);
                        polygon.Add(new Corner
                        {
                            Position = toBox.MultiplyPoint3x4(world),
                            Normal = hasNormals ? lhsToWorld.MultiplyVector(normals[index]) : Vector3.zero,
                            Uv = hasUv ? uvs[index] : Vector2.zero
                        });
                    }
                    for (int axis = 0; axis < 3 && polygon.Count >= 3; axis++)
                    {
                        polygon = Clip(polygon, axis, box.min[axis] - Epsilon, true);
                        if (polygon.Count >= 3) polygon = Clip(polygon, axis, box.max[axis] + Epsilon, false);
                    }
                    if (polygon.Count < 3) continue;
                    int first = outPos.Count;
                    foreach (var c in polygon)
                    {
                        outPos.Add(fromBox.MultiplyPoint3x4(c.Position));
                        outNormal.Add(c.Normal.normalized);
                        outUv.Add(c.Uv);
                    }
                    for (int k = 1; k + 1 < polygon.Count; k++) { kept.Add(first); kept.Add(first + k); kept.Add(first + k + 1); }
                }
                outTriangles.Add(kept.ToArray());
            }

            var mesh = new Mesh { name = lhs.name + " ∩ " + rhs.name };
            if (outPos.Count > 65535) mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh.vertices = outPos.ToArray();
            if (hasNormals) mesh.normals = outNormal.ToArray();
            if (hasUv) mesh.uv = outUv.ToArray();
            mesh.subMeshCount = outTriangles.Count;
            for (int sub = 0; sub < outTriangles.Count; sub++) mesh.SetTriangles(outTriangles[sub], sub);
            mesh.RecalculateBounds();

            var materials = new List<Material>();
            var renderer = lhs.GetComponent<Renderer>();
            var shared = renderer != null ? renderer.sharedMaterials : new Material[0];
            for (int sub = 0; sub < outTriangles.Count; sub++) materials.Add(sub < shared.Length ? shared[sub] : null);
            return new CSG_Model(mesh, materials);
        }

        struct Corner
        {
            public Vector3 Position, Normal;
            public Vector2 Uv;
            public static Corner Lerp(Corner a, Corner b, float t) => new Corner
            {
                Position = Vector3.LerpUnclamped(a.Position, b.Position, t),
                Normal = Vector3.LerpUnclamped(a.Normal, b.Normal, t),
                Uv = Vector2.LerpUnclamped(a.Uv, b.Uv, t)
            };
        }

        /// <summary>Sutherland–Hodgman against one axis-aligned plane: keeps the side at or above (keepAbove) or below the limit.</summary>
        static List<Corner> Clip(List<Corner> polygon, int axis, float limit, bool keepAbove)
        {
            var result = new List<Corner>(polygon.Count + 2);
            for (int i = 0; i < polygon.Count; i++)
            {
                var a = polygon[i];
                var b = polygon[(i + 1) % polygon.Count];
                float da = keepAbove ? a.Position[axis] - limit : limit - a.Position[axis];
                float db = keepAbove ? b.Position[axis] - limit : limit - b.Position[axis];
                if (da >= 0) result.Add(a);
                if ((da >= 0) != (db >= 0)) result.Add(Corner.Lerp(a, b, da / (da - db)));
            }
            return result;
        }

        static Mesh MeshOf(GameObject go)
        {
            var filter = go.GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null) throw new InvalidOperationException($"CSG: '{go.name}' has no MeshFilter with a mesh.");
            return filter.sharedMesh;
        }
    }
}
