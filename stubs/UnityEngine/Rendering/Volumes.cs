// Stand-in for the render pipeline's post-processing volumes (UnityEngine.Rendering Volume/VolumeProfile/parameters, URP ColorAdjustments and camera data): settings kept, nothing rendered.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Rendering
{
    public abstract class VolumeParameter
    {
        public bool overrideState { get; set; }
        public virtual void SetValue(VolumeParameter parameter) { }
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;
        public VolumeParameter() { }
        protected VolumeParameter(T value, bool overrideState) { m_Value = value; this.overrideState = overrideState; }
        public virtual T value { get => m_Value; set => m_Value = value; }
        /// <summary>Turns the override on and sets the value.</summary>
        public void Override(T x) { overrideState = true; value = x; }
        public override void SetValue(VolumeParameter parameter) { if (parameter is VolumeParameter<T> p) m_Value = p.m_Value; }
        public override string ToString() => $"{value} ({(overrideState ? "Override" : "Default")})";
        public static explicit operator T(VolumeParameter<T> prop) => prop.m_Value;
    }

    public class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState) { }
    }
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }
    public class ClampedFloatParameter : FloatParameter
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }
    public class ColorParameter : VolumeParameter<Color>
    {
        public bool hdr, showAlpha = true, showEyeDropper = true;
        public ColorParameter(Color value, bool overrideState = false) : base(value, overrideState) { }
        public ColorParameter(Color value, bool hdr, bool showAlpha, bool showEyeDropper, bool overrideState = false) : base(value, overrideState)
        { this.hdr = hdr; this.showAlpha = showAlpha; this.showEyeDropper = showEyeDropper; }
    }

    /// <summary>A set of overrides in a profile; its parameters are its public VolumeParameter fields.</summary>
    public class VolumeComponent : Object
    {
        public bool active = true;
        public string displayName { get; protected set; } = "";
        public ReadOnlyCollection<VolumeParameter> parameters =>
            GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Where(f => typeof(VolumeParameter).IsAssignableFrom(f.FieldType))
                .Select(f => (VolumeParameter)f.GetValue(this)).Where(p => p != null).ToList().AsReadOnly();
        public void SetAllOverridesTo(bool state) { foreach (var p in parameters) p.overrideState = state; }
        public virtual bool IsActive() => active;
    }

    /// <summary>The overrides of a volume. A placeholder profile (the scene's asset, not written) holds any requested override: TryGet creates it.</summary>
    public sealed class VolumeProfile : Object
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool isDirty { get; set; } = true;
        internal VolumeProfile() { }

        public T Add<T>(bool overrides = false) where T : VolumeComponent => (T)Add(typeof(T), overrides);
        public VolumeComponent Add(Type type, bool overrides = false)
        {
            if (Has(type)) throw new InvalidOperationException("Component already exists in the volume");
            var c = (VolumeComponent)Activator.CreateInstance(type, true);
            c.name = type.Name;
            c.SetAllOverridesTo(overrides);
            components.Add(c);
            isDirty = true;
            return c;
        }
        public void Remove<T>() where T : VolumeComponent => Remove(typeof(T));
        public void Remove(Type type) { components.RemoveAll(c => c != null && c.GetType() == type); isDirty = true; }
        public bool Has<T>() where T : VolumeComponent => Has(typeof(T));
        public bool Has(Type type) => components.Any(c => c != null && c.GetType() == type);
        public bool HasSubclassOf(Type type) => components.Any(c => c != null && type.IsInstanceOfType(c));

        public bool TryGet<T>(out T component) where T : VolumeComponent => TryGet(typeof(T), out component);
        public bool TryGet<T>(Type type, out T component) where T : VolumeComponent
        {
            var c = components.FirstOrDefault(x => x != null && x.GetType() == type);
            // On a placeholder profile, a missing component that is not abstract is added here and
            // returned, unlike Unity, where TryGet only searches and gives false.
            if (c == null && _placeholder && !type.IsAbstract) c = Add(type);
            component = c as T;
            return component != null;
        }
        public bool TryGetSubclassOf<T>(Type type, out T component) where T : VolumeComponent
        {
            component = components.FirstOrDefault(x => x != null && type.IsInstanceOfType(x)) as T;
            return component != null;
        }
        public void Reset() { foreach (var c in components) c.SetAllOverridesTo(false); }
    }

    public class Volume : MonoBehaviour
    {
        VolumeProfile _shared, _instance;
        public bool isGlobal = true;
        public float priority;
        public float blendDistance;
        public float weight = 1f;

        /// <summary>The profile asset. A volume given none stands for a scene volume whose profile is not written: a placeholder profile.</summary>
        public VolumeProfile sharedProfile
        {
            // Never null in this stub: with no profile set, a placeholder profile named after the
            // volume is made, unlike Unity, which gives null.
            get => _shared ??= (VolumeProfile)Placeholders.Asset(typeof(VolumeProfile), name + " Profile");
            set { _shared = value; _instance = null; }
        }
        /// <summary>The volume's own copy of the shared profile (made on first access, as in Unity); setting it replaces both.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (_instance != null) return _instance;
                var src = sharedProfile;
                _instance = Copy(src);
                return _instance;
            }
            set { _instance = value; _shared = value; }
        }
        public bool HasInstantiatedProfile() => _instance != null;

        static VolumeProfile Copy(VolumeProfile src)
        {
            var p = (VolumeProfile)Placeholders.Asset(typeof(VolumeProfile), src.name + " (Instance)");
            p._placeholder = src._placeholder;
            foreach (var c in src.components)
            {
                if (c == null) continue;
                var nc = p.Add(c.GetType());
                var from = c.parameters; var to = nc.parameters;
                for (int i = 0; i < from.Count && i < to.Count; i++) { to[i].SetValue(from[i]); to[i].overrideState = from[i].overrideState; }
                nc.active = c.active;
            }
            return p;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>URP colour grading overrides.</summary>
    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ColorParameter colorFilter = new ColorParameter(Color.white, true, false, true);
        public ClampedFloatParameter hueShift = new ClampedFloatParameter(0f, -180f, 180f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
        public ColorAdjustments() { displayName = "Color Adjustments"; }
        public override bool IsActive() => postExposure.value != 0f || contrast.value != 0f || colorFilter.value != Color.white || hueShift.value != 0f || saturation.value != 0f;
    }

    /// <summary>URP's per-camera settings component.</summary>
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderShadows { get; set; } = true;
        public bool renderPostProcessing { get; set; }
        public bool requiresDepthTexture { get; set; }
    }

    public static class CameraExtensions
    {
        /// <summary>The camera's URP data component, added if missing.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var d = camera.gameObject.GetComponent<UniversalAdditionalCameraData>();
            return d != null ? d : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}
