// Stand-in for Unity 4's Object.Instantiate: deep copy of a GameObject hierarchy with its components and their field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return CloneGameObject(g);
            if (original is Component c)
            {
                GameObject copy = CloneGameObject(c._go);
                return copy._components[c._go._components.IndexOf(c)];
            }
            Object o = original.ShallowCopy();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneGameObject(GameObject src)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            bool wasTemplate = Host.BuildingTemplate;
            Host.BuildingTemplate = false;
            GameObject root;
            try { root = Build(src, null, map, pairs); }
            finally { Host.BuildingTemplate = wasTemplate; }
            root.name = src.name + "(Clone)";
            // Unity keeps the original's world placement, without a parent.
            root._transform.localPosition = src._transform.position;
            root._transform.localRotation = src._transform.rotation;
            root._transform.localScale = src._transform.lossyScale;

            Func<Object, Object> remap = o => (object)o != null && map.TryGetValue(o, out Object m) ? m : o;
            foreach (var p in pairs)
            {
                if (p.from is Transform) continue;
                p.to.CopyFrom(p.from, remap);
            }
            foreach (var p in pairs) if (p.to is MonoBehaviour b) Host.RegisterBehaviour(b);
            Host.WakeHierarchy(root);
            return root;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst._activeSelf = src._activeSelf;
            map[src] = dst;
            map[src._transform] = dst._transform;
            dst._transform.CopyFrom(src._transform, null);
            dst._transform.SetParentRaw(parent);
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in src._transform._children.ToArray())
                if (!child._destroyed) Build(child.gameObject, dst._transform, map, pairs);
            return dst;
        }

        /// Copies a script's fields the way Unity's serialisation would keep them: values, strings, enums, structs,
        /// object references (remapped into the copy), arrays and lists of those, and [Serializable] project classes.
        /// Fields of other types (Hashtable, delegates...) keep the values the new instance's constructor gave them.
        internal static void CopyScriptFields(Component src, Component dst, Func<Object, Object> remap)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                CopyFields(t, src, dst, remap, 0);
        }

        static void CopyFields(Type t, object src, object dst, Func<Object, Object> remap, int depth)
        {
            // Private fields are copied too, with no check for SerializeField, unlike Unity, whose
            // Instantiate keeps a private field's value only when the field is marked
            // [SerializeField] and otherwise leaves the value the constructor gave.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (TryClone(f.GetValue(src), f.FieldType, remap, depth, out object v)) f.SetValue(dst, v);
            }
        }

        static bool Copyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return UserSerializable(t);
        }

        static bool UserSerializable(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
                && (t.Namespace == null || !t.Namespace.StartsWith("System")) && t.Assembly != typeof(object).Assembly;
        }

        static bool TryClone(object v, Type declared, Func<Object, Object> remap, int depth, out object result)
        {
            result = null;
            if (!Copyable(declared) || depth > 8) return false;
            if (v == null) return true;
            Type t = v.GetType();
            if (t.IsValueType || v is string) { result = v; return true; }
            if (v is Object o) { result = remap(o); return true; }
            if (v is Array arr)
            {
                Type et = declared.GetElementType() ?? t.GetElementType();
                Array a = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    if (!TryClone(arr.GetValue(i), et, remap, depth + 1, out object e)) return false;
                    a.SetValue(e, i);
                }
                result = a; return true;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    if (!TryClone(item, et, remap, depth + 1, out object e)) return false;
                    l.Add(e);
                }
                result = l; return true;
            }
            if (UserSerializable(t))
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) { try { n = ctor.Invoke(null); } catch { } }
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType) CopyFields(b, v, n, remap, depth + 1);
                result = n; return true;
            }
            return false;
        }
    }
}
