// Stand-in for Unity's Renderer family (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer): materials and world bounds, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Base of the renderers. A placeholder object asked for a Renderer gets this base type, which measures the object's mesh like a MeshRenderer.</summary>
    public class Renderer : Component
    {
        Material[] _shared = new Material[0];
        bool _enabled = true;
        internal Renderer() { }

        public bool enabled { get => _enabled; set => _enabled = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public bool forceRenderingOff { get; set; }
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        /// <summary>Whether the renderer would be drawn: enabled on an active object (no culling here).</summary>
        public bool isVisible => _enabled && _gameObject != null && _gameObject.activeInHierarchy && !_gameObject._isAsset;

        /// <summary>The materials as assigned; on a placeholder object (scene content) one blank placeholder material.</summary>
        public Material[] sharedMaterials
        {
            get { EnsurePlaceholder(); return (Material[])_shared.Clone(); }
            set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; }
        }
        public Material sharedMaterial
        {
            get { EnsurePlaceholder(); return _shared.Length > 0 ? _shared[0] : null; }
            set
            {
                if (_shared.Length == 0) _shared = new Material[1];
                else _shared = (Material[])_shared.Clone();
                _shared[0] = value;
            }
        }
        /// <summary>The renderer's own copy of the first material: the shared one is cloned on first access, as in Unity.</summary>
        public Material material
        {
            get
            {
                EnsurePlaceholder();
                if (_shared.Length == 0) return null;
                _shared[0] = Own(_shared[0]);
                return _shared[0];
            }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get
            {
                EnsurePlaceholder();
                for (int i = 0; i < _shared.Length; i++) _shared[i] = Own(_shared[i]);
                return (Material[])_shared.Clone();
            }
            set => sharedMaterials = value;
        }
        Material Own(Material m)
        {
            if (m == null || m._owner == this) return m;
            return new Material(m) { name = m.name + " (Instance)", _owner = this, _placeholder = m._placeholder };
        }
        void EnsurePlaceholder()
        {
            if (_shared.Length == 0 && _gameObject != null && _gameObject._placeholder)
                _shared = new[] { (Material)Placeholders.Asset(typeof(Material), _gameObject.name) };
        }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(sharedMaterials); }
        public void SetMaterials(List<Material> materials) => sharedMaterials = materials?.ToArray();
        public void SetSharedMaterials(List<Material> materials) => sharedMaterials = materials?.ToArray();

        /// <summary>The shape's local bounds (the mesh's, the sprite's …); none by default.</summary>
        internal virtual Bounds? LocalShapeBounds() => GetType() == typeof(Renderer) ? MeshBounds() : null;
        /// <summary>The bounds of the object's MeshFilter mesh (on a placeholder object the filter and a unit-cube mesh are supplied).</summary>
        internal Bounds? MeshBounds()
        {
            var mf = _gameObject?.GetComponent<MeshFilter>();
            var mesh = mf != null ? mf.sharedMesh : null;
            return mesh != null ? mesh.bounds : (Bounds?)null;
        }
        public Bounds localBounds
        {
            get => _localBounds ?? LocalShapeBounds() ?? new Bounds(Vector3.zero, Vector3.zero);
            set => _localBounds = value;
        }
        Bounds? _localBounds;
        public void ResetLocalBounds() => _localBounds = null;
        /// <summary>World-space axis-aligned box around the local bounds through the transform.</summary>
        public Bounds bounds
        {
            get => _bounds ?? WorldBounds(localBounds, transform.localToWorldMatrix);
            set => _bounds = value;
        }
        Bounds? _bounds;
        public void ResetBounds() => _bounds = null;

        internal static Bounds WorldBounds(Bounds local, Matrix4x4 m)
        {
            var c = m.MultiplyPoint3x4(local.center);
            var e = local.extents;
            var ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal MeshRenderer() { }
        public Mesh additionalVertexStreams { get; set; }
        internal override Bounds? LocalShapeBounds() => MeshBounds();
    }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bones2 = 2, Bones4 = 4 }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh _mesh;
        internal SkinnedMeshRenderer() { }
        public Mesh sharedMesh
        {
            get
            {
                if (_mesh == null && _gameObject != null && _gameObject._placeholder) _mesh = (Mesh)Placeholders.Asset(typeof(Mesh), name);
                return _mesh;
            }
            set => _mesh = value;
        }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
        readonly Dictionary<int, float> _weights = new Dictionary<int, float>();
        public float GetBlendShapeWeight(int index) => _weights.TryGetValue(index, out var w) ? w : 0f;
        /// <summary>
        /// Weights are only stored here and change neither the baked mesh nor the bounds, unlike
        /// Unity.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value) => _weights[index] = value;
        /// <summary>
        /// Copies the shared mesh's vertices, normals, uv and triangles unskinned, ignoring bones,
        /// blend shape weights and other channels, whereas Unity bakes the current pose.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null || sharedMesh == null) return;
            mesh.Clear();
            mesh.vertices = sharedMesh.vertices;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
            mesh.triangles = sharedMesh.triangles;
        }
        internal override Bounds? LocalShapeBounds() => sharedMesh != null ? sharedMesh.bounds : (Bounds?)null;
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
    public enum SpriteTileMode { Continuous = 0, Adaptive = 1 }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite _sprite;
        Vector2? _size;
        internal SpriteRenderer() { }
        /// <summary>The sprite; on a placeholder object a blank placeholder sprite.</summary>
        public Sprite sprite
        {
            get
            {
                if (_sprite == null && _gameObject != null && _gameObject._placeholder) _sprite = (Sprite)Placeholders.Asset(typeof(Sprite), name);
                return _sprite;
            }
            set => _sprite = value;
        }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public SpriteTileMode tileMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public float adaptiveModeThreshold { get; set; } = 0.5f;
        /// <summary>Size used when drawMode is Sliced or Tiled (defaults to the sprite's size).</summary>
        public Vector2 size
        {
            get => _size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero);
            set => _size = value;
        }
        internal override Bounds? LocalShapeBounds()
        {
            if (sprite == null) return null;
            var b = sprite.bounds;
            if (drawMode != SpriteDrawMode.Simple) b.size = new Vector3(size.x, size.y, 0f);
            return b;
        }
    }

    public enum LineAlignment { View = 0, Local = 1, TransformZ = 1 }
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        internal LineRenderer() { }

        public int positionCount
        {
            get => _positions.Length;
            set
            {
                var p = new Vector3[Math.Max(0, value)];
                Array.Copy(_positions, p, Math.Min(p.Length, _positions.Length));
                _positions = p;
            }
        }
        [Obsolete] public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length) { Debug.LogError($"LineRenderer.SetPosition index out of bounds! ({index} of {_positions.Length})"); return; }
            _positions[index] = position;
        }
        public Vector3 GetPosition(int index) => index >= 0 && index < _positions.Length ? _positions[index] : Vector3.zero;
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }
        public int GetPositions(Vector3[] positions)
        {
            if (positions == null) return 0;
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        /// <summary>
        /// Does nothing here, while Unity removes points that lie within the tolerance.
        /// </summary>
        public void Simplify(float tolerance) { }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        public bool generateLightingData { get; set; }
        public float shadowBias { get; set; }

        internal override Bounds? LocalShapeBounds()
        {
            if (_positions.Length == 0) return null;
            var w2l = transform.worldToLocalMatrix;
            var pts = useWorldSpace ? _positions.Select(p => w2l.MultiplyPoint3x4(p)).ToArray() : _positions;
            // The box covers only the points, with no line width added, so it is smaller than
            // Unity's bounds for a wide line.
            var b = new Bounds(pts[0], Vector3.zero);
            foreach (var p in pts) b.Encapsulate(p);
            return b;
        }
    }

}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
