// Stand-in for Unity ProBuilder's Face, AutoUnwrapSettings and ExtrudeMethod: a face is a triangle list into the mesh's positions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UnityEngine.ProBuilder
{
    [Serializable]
    public sealed class Face
    {
        [SerializeField] int[] m_Indexes;
        [SerializeField] int m_SubmeshIndex;
        [SerializeField] AutoUnwrapSettings m_Uv;
        [SerializeField] bool m_ManualUV;

        /// <summary>A face from triangle indices (every three make one triangle, clockwise in front).</summary>
        public Face(IEnumerable<int> indices)
        {
            // A null list gives an empty face here, and any length is kept, whereas ProBuilder
            // throws on a null list or one that is not a multiple of three.
            m_Indexes = indices != null ? indices.ToArray() : new int[0];
            m_Uv = AutoUnwrapSettings.tile;
        }
        internal Face(int[] indices, Face like) : this(indices)
        {
            m_SubmeshIndex = like.m_SubmeshIndex;
            m_Uv = like.m_Uv;
            m_ManualUV = like.m_ManualUV;
        }

        public ReadOnlyCollection<int> indexes => Array.AsReadOnly(m_Indexes);
        internal int[] indexesInternal { get => m_Indexes; set => m_Indexes = value ?? new int[0]; }
        public int submeshIndex { get => m_SubmeshIndex; set => m_SubmeshIndex = value; }
        /// <summary>Projection settings used by ProBuilderMesh.RefreshUV when manualUV is false.</summary>
        public AutoUnwrapSettings uv { get => m_Uv; set => m_Uv = value; }
        public bool manualUV { get => m_ManualUV; set => m_ManualUV = value; }
    }

    /// <summary>How RefreshUV projects a face: world or local positions, fill mode, scale and offset.</summary>
    [Serializable]
    public struct AutoUnwrapSettings
    {
        public enum Fill { Fit = 0, Tile = 1, Stretch = 2 }

        [SerializeField] bool m_UseWorldSpace;
        [SerializeField] Fill m_Fill;
        [SerializeField] Vector2 m_Scale;
        [SerializeField] Vector2 m_Offset;

        /// <summary>The default: local space, tiled, scale one, no offset.</summary>
        internal static AutoUnwrapSettings tile => new AutoUnwrapSettings { m_Fill = Fill.Tile, m_Scale = Vector2.one };

        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public Fill fill { get => m_Fill; set => m_Fill = value; }
        public Vector2 scale { get => m_Scale; set => m_Scale = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
    }

    public enum ExtrudeMethod { IndividualFaces = 0, VertexNormal = 1, FaceNormal = 2 }
}
