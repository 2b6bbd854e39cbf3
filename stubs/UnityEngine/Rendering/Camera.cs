// Stand-in for Unity's UnityEngine.Camera: real perspective/orthographic projection and screen/viewport/world conversions (no rendering).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public enum GateFitMode { Vertical = 1, Horizontal = 2, Fill = 3, Overscan = 4, None = 0 }
        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }

        static readonly List<Camera> _all = new List<Camera>();
        static Camera()
        {
            Engine.ResetHooks += () => { lock (_all) _all.Clear(); };
        }
        internal Camera() { lock (_all) _all.Add(this); }

        float _fieldOfView = 60f;
        float? _aspect;
        Matrix4x4? _projection;
        Vector2 _sensorSize = new Vector2(36f, 24f);

        public float fieldOfView { get => _fieldOfView; set => _fieldOfView = Mathf.Clamp(value, 1e-5f, 179f); }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        RenderTexture _target, _placeholderTarget;
        bool _targetSet;
        /// <summary>The render target (null: the screen). A camera of scene/prefab content that is not written (a placeholder object)
        /// and is not the main camera stands for a preview camera: until the code sets one, its target is a placeholder RenderTexture.</summary>
        public RenderTexture targetTexture
        {
            get
            {
                if (_targetSet) return _target;
                if (_gameObject != null && _gameObject._placeholder && !_gameObject.CompareTag("MainCamera"))
                    return _placeholderTarget ??= (RenderTexture)Placeholders.Asset(typeof(RenderTexture), name + " Target");
                return null;
            }
            set { _target = value; _targetSet = true; }
        }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public bool forceIntoRenderTexture { get; set; }
        public int targetDisplay { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        // Physical camera: the focal length and the sensor's height set the vertical field of view (a new sensor keeps the focal length).
        public bool usePhysicalProperties { get; set; }
        /// <summary>
        /// The gate fit and the lens shift only hold values here. In Unity, with physical
        /// properties on, they change the projection matrix.
        /// </summary>
        public GateFitMode gateFit { get; set; } = GateFitMode.Horizontal;
        public Vector2 lensShift { get; set; }
        public Vector2 sensorSize { get => _sensorSize; set { float f = focalLength; _sensorSize = value; if (usePhysicalProperties) focalLength = f; } }
        public float focalLength
        {
            get => FieldOfViewToFocalLength(_fieldOfView, _sensorSize.y);
            set => fieldOfView = FocalLengthToFieldOfView(Math.Max(value, 1e-4f), _sensorSize.y);
        }
        public static float FocalLengthToFieldOfView(float focalLength, float sensorSize)
            => 2f * Mathf.Atan(sensorSize * 0.5f / focalLength) * Mathf.Rad2Deg;
        public static float FieldOfViewToFocalLength(float fieldOfView, float sensorSize)
            => sensorSize * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio)
            => 2f * Mathf.Atan(Mathf.Tan(verticalFieldOfView * 0.5f * Mathf.Deg2Rad) * aspectRatio) * Mathf.Rad2Deg;
        public static float HorizontalToVerticalFieldOfView(float horizontalFieldOfView, float aspectRatio)
            => 2f * Mathf.Atan(Mathf.Tan(horizontalFieldOfView * 0.5f * Mathf.Deg2Rad) / aspectRatio) * Mathf.Rad2Deg;

        // ---------- viewport and pixels ----------
        /// <summary>Normalized viewport rectangle on the screen (or target texture).</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect
        {
            get
            {
                float w = TargetWidth, h = TargetHeight;
                float x0 = Mathf.Clamp01(rect.xMin), y0 = Mathf.Clamp01(rect.yMin), x1 = Mathf.Clamp01(rect.xMax), y1 = Mathf.Clamp01(rect.yMax);
                return new Rect(x0 * w, y0 * h, Math.Max(0f, x1 - x0) * w, Math.Max(0f, y1 - y0) * h);
            }
            set
            {
                float w = TargetWidth, h = TargetHeight;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public int pixelWidth => Math.Max(1, (int)Math.Round(pixelRect.width));
        public int pixelHeight => Math.Max(1, (int)Math.Round(pixelRect.height));
        /// <summary>
        /// No dynamic resolution scaling is applied here, so these equal pixelWidth and
        /// pixelHeight. Unity's values take that scaling into account.
        /// </summary>
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;
        /// <summary>Width over height of the viewport, unless set explicitly (ResetAspect undoes that).</summary>
        public float aspect
        {
            get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => _aspect = value;
        }
        public void ResetAspect() => _aspect = null;

        // ---------- matrices (OpenGL convention: view space looks down -z) ----------
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => _projection = value;
        }
        public void ResetProjectionMatrix() => _projection = null;
        public Matrix4x4 nonJitteredProjectionMatrix { get => projectionMatrix; set => projectionMatrix = value; }

        Matrix4x4? _worldToCamera;
        /// <summary>World to view space: the camera's transform without scale, inverted, with z flipped.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (_worldToCamera.HasValue) return _worldToCamera.Value;
                var t = transform;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
            }
            set => _worldToCamera = value;
        }
        public void ResetWorldToCameraMatrix() => _worldToCamera = null;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        /// <summary>
        /// Always zero here, whereas Unity reports the camera's world-space speed.
        /// </summary>
        public Vector3 velocity => Vector3.zero;

        // ---------- conversions ----------
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / Math.Max(r.width, 1e-6f), (position.y - r.y) / Math.Max(r.height, 1e-6f), position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        /// <summary>World point to viewport (0..1 over the camera's rect); z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var view = worldToCameraMatrix.MultiplyPoint3x4(position);
            var clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = Math.Abs(clip.w) < 1e-12f ? 1e-12f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }
        /// <summary>
        /// The eye is ignored here, whereas in Unity it selects that eye's matrices when stereo
        /// rendering is active.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToViewportPoint(position);
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToScreenPoint(position);

        /// <summary>The view-space line through a viewport point: its points at the near and the far plane.</summary>
        void ViewLine(Vector2 viewport, out Vector3 near, out Vector3 far)
        {
            var inv = projectionMatrix.inverse;
            float nx = viewport.x * 2f - 1f, ny = viewport.y * 2f - 1f;
            near = Unproject(inv, new Vector4(nx, ny, -1f, 1f));
            far = Unproject(inv, new Vector4(nx, ny, 1f, 1f));
        }
        static Vector3 Unproject(Matrix4x4 inv, Vector4 ndc)
        {
            var v = inv * ndc;
            float w = Math.Abs(v.w) < 1e-12f ? 1e-12f : v.w;
            return new Vector3(v.x / w, v.y / w, v.z / w);
        }

        /// <summary>Viewport point (x, y in 0..1) to world; z is the distance in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            ViewLine(new Vector2(position.x, position.y), out var near, out var far);
            float dz = far.z - near.z;
            float t = Math.Abs(dz) < 1e-12f ? 0f : (-position.z - near.z) / dz;
            var view = near + (far - near) * t;
            return cameraToWorldMatrix.MultiplyPoint3x4(view);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye) => ViewportToWorldPoint(position);
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye) => ScreenToWorldPoint(position);

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            ViewLine(new Vector2(position.x, position.y), out var near, out var far);
            var c2w = cameraToWorldMatrix;
            var a = c2w.MultiplyPoint3x4(near);
            var b = c2w.MultiplyPoint3x4(far);
            return new Ray(a, b - a);
        }
        public Ray ViewportPointToRay(Vector3 position, MonoOrStereoscopicEye eye) => ViewportPointToRay(position);
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public Ray ScreenPointToRay(Vector3 position, MonoOrStereoscopicEye eye) => ScreenPointToRay(position);

        // ---------- rendering (the renderer is a stand-in) ----------
        /// <summary>Renders the camera: nothing is drawn here; the target keeps its pixels.</summary>
        public void Render() { }
        /// <summary>
        /// Only the settings below and the transform are copied. Unity's CopyFrom copies all of the
        /// camera's settings and also takes over the other camera's layer.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            _fieldOfView = other._fieldOfView; _aspect = other._aspect; _projection = other._projection; _sensorSize = other._sensorSize;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            depth = other.depth; cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture; rect = other.rect; usePhysicalProperties = other.usePhysicalProperties; gateFit = other.gateFit;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
        }

        // ---------- lookups ----------
        static IEnumerable<Camera> Live()
        {
            Camera[] all;
            lock (_all) { _all.RemoveAll(c => c._destroyed); all = _all.ToArray(); }
            return all.Where(c => c._gameObject != null && !c._gameObject._isAsset && c.isActiveAndEnabled);
        }
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => Live().FirstOrDefault(c => c._gameObject.CompareTag("MainCamera"));
        /// <summary>The camera being rendered: none outside rendering.</summary>
        public static Camera current => null;
        public static Camera[] allCameras => Live().ToArray();
        public static int allCamerasCount => Live().Count();
        public static int GetAllCameras(Camera[] cameras)
        {
            var live = Live().ToArray();
            int n = Math.Min(cameras.Length, live.Length);
            Array.Copy(live, cameras, n);
            return n;
        }
    }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
}
