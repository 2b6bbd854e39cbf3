// Stand-in for scene and prefab content: placeholder objects, assets and field filling (DESIGN.md, placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        static readonly Assembly Engine_ = typeof(Object).Assembly;

        /// <summary>A new scene object standing for scene content (Find creates missing children; GetComponent adds).</summary>
        public static GameObject Create(string name, Transform parent = null)
        {
            var go = new GameObject(name) { _placeholder = true };
            go._transform._isRect = true;
            if (parent != null) go._transform.SetParent(parent, false);
            return go;
        }
        /// <summary>A prefab-like placeholder asset: not in the scene until instantiated.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, true) { _placeholder = true };

        /// <summary>Prefab or scene content that the start writes out because the code asks its objects which components they hold
        /// (DESIGN.md, rule 5): the object and its children become plain objects (Find and GetComponent create nothing).</summary>
        public static GameObject Plain(GameObject go) { foreach (var g in go.Walk(true)) g._placeholder = false; return go; }

        /// <summary>Adds a component as the scene would hold it: its null engine-typed fields are filled with placeholders first.</summary>
        public static T AddComponent<T>(GameObject go) where T : Component => (T)Engine.AddComponent(go, typeof(T), true);
        public static Component AddComponent(GameObject go, Type type) => Engine.AddComponent(go, type, true);

        internal static Transform CreateChild(Transform parent, string name)
        {
            var pgo = parent.gameObject;
            var go = new GameObject(name, pgo._isAsset) { _placeholder = true, layer = pgo.layer };
            go._transform._isRect = parent._isRect;
            go._transform.SetParent(parent, false);
            return go._transform;
        }

        internal static Component AutoAdd(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
            return Engine.AddComponent(go, type, true);
        }

        /// <summary>A blank asset (Sprite, Material, Texture, AudioClip, Mesh …) standing for art that is not written.</summary>
        public static Object Asset(Type type, string name)
        {
            if (type == typeof(GameObject)) { var p = Prefab(name); return p; }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            o._placeholder = true;
            return o;
        }

        /// <summary>Fills the null serialized fields of UnityEngine types on a project component with placeholders named after the field.</summary>
        public static void FillFields(Component c)
        {
            var type = c.GetType();
            if (type.Assembly == Engine_) return;
            for (var t = type; t != null && t.Assembly != Engine_; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Instantiator.IsSerialized(f) || f.GetValue(c) != null) continue;
                    var value = PlaceholderFor(f.FieldType, f.Name, c.gameObject);
                    if (value != null) f.SetValue(c, value);
                }
        }

        static object PlaceholderFor(Type ft, string name, GameObject owner)
        {
            if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType())) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0])) return Activator.CreateInstance(ft);
            if (!typeof(Object).IsAssignableFrom(ft) || ft.Assembly != Engine_ || ft.IsAbstract && ft != typeof(Object)) return null;
            if (ft == typeof(GameObject)) return CreateChild(owner.transform, name).gameObject;
            if (ft == typeof(Transform) || ft == typeof(RectTransform)) return CreateChild(owner.transform, name);
            if (typeof(Component).IsAssignableFrom(ft)) return AutoAdd(CreateChild(owner.transform, name).gameObject, ft);
            if (ft == typeof(Object)) return null;
            return Asset(ft, name);
        }
    }
}
