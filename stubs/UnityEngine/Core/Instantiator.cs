// Stand-in for Unity's Instantiate: deep copy of an object, its children and its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Instantiator
    {
        static readonly Assembly Engine_ = typeof(Object).Assembly;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }
        static bool IsSerializableType(Type t)
        {
            // Decimal counts as serializable here, and so does a List whose element is itself a
            // List or an array. Unity's serializer stores neither, so such fields are copied into
            // the clone here but not carried over in Unity.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == Engine_ && t.IsValueType) return true;
            // Any type marked [Serializable], such as Dictionary<,>, passes here and is then
            // deep-copied by CopyValue. Unity does not serialize dictionaries, so it does not
            // carry such a field's contents into the clone.
            return t.IsSerializable && !t.IsGenericTypeDefinition && !t.IsInterface && !t.IsAbstract;
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go, parent, worldSpace, position, rotation);
            if (original is Component c)
            {
                var clone = CloneGameObject(c.gameObject, parent, worldSpace, position, rotation);
                int index = c.gameObject._components.IndexOf(c);
                return clone._components[index];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(), true);
            copy.name = original.name + "(Clone)";
            copy._placeholder = original._placeholder;
            return copy;
        }

        static GameObject CloneGameObject(GameObject original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CopyStructure(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component oc && !(oc is Transform))
                    CopyFields(oc, pair.Value, oc.GetType(), map, oc.GetType().Assembly == Engine_);
            var t = clone._transform;
            t.localPosition = original._transform.localPosition;
            t.localRotation = original._transform.localRotation;
            t.localScale = original._transform.localScale;
            // The worldSpace argument is ignored: the clone always joins the parent with the
            // original's local position, rotation and scale kept. Unity's Instantiate with
            // instantiateInWorldSpace true keeps the original's world placement instead.
            if (parent != null) t.SetParent(parent, false);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (clone.activeInHierarchy) Engine.OnActiveChanged(clone, true);
            return clone;
        }

        static GameObject CopyStructure(GameObject o, Dictionary<Object, Object> map)
        {
            var c = new GameObject(o.name, true) { _placeholder = o._placeholder, _activeSelf = o._activeSelf, layer = o.layer, tag = o.tag, isStatic = o.isStatic };
            map[o] = c;
            map[o._transform] = c._transform;
            var ot = o._transform; var ct = c._transform;
            ct._isRect = ot._isRect;
            ct.localPosition = ot.localPosition; ct.localRotation = ot.localRotation; ct.localScale = ot.localScale;
            if (ot is RectTransform orr && ct is RectTransform crr)
            {
                crr.anchorMin = orr.anchorMin; crr.anchorMax = orr.anchorMax; crr.pivot = orr.pivot; crr.sizeDelta = orr.sizeDelta;
            }
            foreach (var comp in o._components)
            {
                if (comp is Transform || comp._destroyed) continue;
                var nc = Engine.Create(comp.GetType());
                nc._gameObject = c;
                if (comp is Behaviour ob) ((Behaviour)nc)._enabled = ob._enabled;
                c._components.Add(nc);
                map[comp] = nc;
            }
            foreach (var child in ot._children)
            {
                var cc = CopyStructure(child.gameObject, map);
                cc._transform._parent = ct;
                Engine.RemoveRoot(cc); // a child, not a root of the scene
                ct._children.Add(cc._transform);
            }
            Engine.MarkSceneObject(c);
            Engine.AddRoot(c);
            Engine.RemoveRoot(c);
            c._sceneHandle = 0;
            Engine.AddRoot(c);
            return c;
        }

        /// <summary>Copies fields (all of them for engine types, the serialized ones for project types), remapping references inside the clone.</summary>
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, bool allFields)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (!(allFields && t.Assembly == Engine_) && !IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase e: return e.CloneWithoutRuntimeListeners();
                case Delegate _: return null;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 8) return v;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsValueType && t.Assembly == Engine_) return v;
            if (t.IsSerializable && !t.IsValueType)
            {
                var copy = RuntimeHelpers.GetUninitializedObject(t);
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(All))
                        if (!f.IsStatic && !f.IsLiteral) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}
