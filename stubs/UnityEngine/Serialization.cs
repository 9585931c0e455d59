// Stand-in for the Unity engine (UnityEngine): the serializer's rules (which fields are kept: public or
// [SerializeField], of a serializable type; null serializable classes are created) as Instantiate and JsonUtility
// use them, and Instantiate's deep copy of a GameObject tree. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializerRules
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static object CreateInstance(Type type)
        {
            object o;
            try { o = Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(type); }
            FillNulls(o, 0);
            return o;
        }

        static readonly HashSet<Type> s_Builtins = new HashSet<Type>
        {
            typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Vector2Int), typeof(Vector3Int), typeof(Quaternion), typeof(Color), typeof(Color32),
            typeof(Rect), typeof(Bounds), typeof(Matrix4x4), typeof(LayerMask), typeof(AnimationCurve), typeof(Gradient), typeof(RectOffset), typeof(GUIStyle),
        };

        internal static bool IsSerializableType(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (s_Builtins.Contains(t)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t == typeof(object)) return false;
            // Custom classes count only when they come from the same assembly as Object here, so
            // [Serializable] classes from the game's own code are not serialized, whereas Unity
            // serializes them.
            if (t.Assembly != typeof(Object).Assembly) return false;
            return t.IsSerializable && !t.IsArray;
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            // Fields with '<' in their name, as auto-property backing fields have, are skipped
            // even when marked [field: SerializeField], which Unity serializes.
            if (f.Name.Contains("<")) return false;
            return IsSerializableType(f.FieldType);
        }

        /// <summary>The serialized fields of a type, base classes first.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] found)) return found;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                FieldInfo[] fields = chain.SelectMany(t => t.GetFields(Flags)).Where(IsSerializedField).ToArray();
                s_Fields[type] = fields;
                return fields;
            }
        }

        /// <summary>Creates the instances the serializer would: null serializable classes, lists, arrays and strings.</summary>
        internal static void FillNulls(object o, int depth)
        {
            // Nested classes deeper than seven levels are left null here, while Unity's
            // serialization depth limit is ten levels.
            if (o == null || depth > 7) return;
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (typeof(Object).IsAssignableFrom(t)) continue;
                    else if (t.IsClass)
                    {
                        try { v = Activator.CreateInstance(t, true); } catch (Exception) { v = RuntimeHelpers.GetUninitializedObject(t); }
                    }
                    else continue;
                    f.SetValue(o, v);
                }
                if (v != null && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !(v is IList) && !t.IsValueType)
                    FillNulls(v, depth + 1);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth + 1));
        }

        internal static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 10) return v;
            if (v is Object uo) return map != null && map.TryGetValue(uo, out Object m) ? m : uo;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Array arr)
            {
                Type et = t.GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(CopyValue(e, et, map, depth + 1));
                return copy;
            }
            if (v is AnimationCurve curve) return new AnimationCurve(curve.keys);
            if (s_Builtins.Contains(t)) return v;
            if (!t.IsSerializable) return v;
            object dst = t.IsValueType ? v : CreateBlank(t);
            CopyFields(v, dst, map, depth);
            return dst;
        }

        static object CreateBlank(Type t)
        {
            try { return Activator.CreateInstance(t, true); } catch (Exception) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    /// <summary>Object.Instantiate: copies a GameObject with its children and components and their serialized fields.
    /// References inside the copied tree point at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)SerializerRules.CreateInstance(original.GetType());
                SerializerRules.CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc) SerializerRules.CopyFields(sc, pair.Value, map);
            clone.name = srcGo.name + "(Clone)";
            if (parent != null) clone.m_Transform.SetParent(parent, worldPositionStays && !position.HasValue);
            else
            {
                SceneData scene = SceneRegistry.CreationScene();
                SceneRegistry.SetSceneRecursive(clone, scene, false);
                scene.m_Roots.Add(clone);
            }
            if (position.HasValue) clone.m_Transform.position = position.Value;
            if (rotation.HasValue) clone.m_Transform.rotation = rotation.Value;
            EngineLoop.ActivateTree(clone);
            return original is GameObject ? clone : map[original];
        }

        /// <summary>Copies a tree without running any callback; the caller activates it.</summary>
        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, null, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)SerializerRules.CreateInstance(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }

    /// <summary>Where the game's files are: the folder holding scenes/ and Resources/ (GAME_ROOT, else found upwards
    /// from the working folder or the program's folder).</summary>
    public static class GameFiles
    {
        static string s_Root;
        public static string Root
        {
            get
            {
                if (s_Root != null) return s_Root;
                string env = Environment.GetEnvironmentVariable("GAME_ROOT");
                if (!string.IsNullOrEmpty(env)) return s_Root = Path.GetFullPath(env);
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (string d = start; d != null; d = Path.GetDirectoryName(d))
                        if (Directory.Exists(Path.Combine(d, "scenes")) && Directory.Exists(Path.Combine(d, "Resources"))) return s_Root = d;
                return s_Root = Directory.GetCurrentDirectory();
            }
            set { s_Root = value; }
        }
    }
}
