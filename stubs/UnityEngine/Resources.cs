// Stand-in for the Unity engine (UnityEngine): Resources reads the files under Resources/ (the path as the code
// names it, plus .txt, .csv, .bytes or .prefab); a prefab is an object table (see ObjectTable). Art that the code
// asks for (Sprite, Texture2D, AudioClip, Material, AnimationClip, Font, ...) is a blank placeholder when no file
// exists. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".csv", ".bytes", ".byte", ".json", ".xml" };

        internal static void Reset() { s_Cache.Clear(); }

        static string Dir { get { return Path.Combine(GameFiles.Root, "Resources"); } }

        static string FindFile(string path, string[] extensions)
        {
            foreach (string ext in extensions)
            {
                string f = Path.Combine(Dir, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static bool IsArt(Type t)
        {
            return typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || t == typeof(AudioClip) || t == typeof(Material)
                || t == typeof(AnimationClip) || t == typeof(Font) || typeof(RuntimeAnimatorController).IsAssignableFrom(t) || t == typeof(Mesh) || t == typeof(Shader)
                || t == typeof(Audio.AudioMixer) || t == typeof(Audio.AudioMixerGroup);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').TrimStart('/');
            string key = systemTypeInstance.Name + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object result = null;
            bool wantsPrefab = systemTypeInstance.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(systemTypeInstance);
            string prefab = wantsPrefab ? FindFile(path, new[] { ".prefab" }) : null;
            if (prefab != null)
            {
                GameObject root = LoadPrefab(prefab, path);
                result = typeof(Component).IsAssignableFrom(systemTypeInstance) ? (Object)root?.GetComponent(systemTypeInstance) : root;
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && FindFile(path, s_TextExtensions) is string text)
            {
                result = new TextAsset(File.ReadAllBytes(text)) { name = Path.GetFileName(path) };
            }
            else if (systemTypeInstance == typeof(Audio.AudioMixerGroup) && path.Contains("/"))
            {
                // A mixer's group: the mixer's path, then the group's name.
                result = Load<Audio.AudioMixer>(path.Substring(0, path.LastIndexOf('/'))).Group(Path.GetFileName(path));
            }
            else if (IsArt(systemTypeInstance))
            {
                // Where no file exists, any art type gives a new blank object named after the last
                // part of the path, unlike Unity, whose Resources.Load gives null for a missing
                // asset.
                result = Placeholder(systemTypeInstance, Path.GetFileName(path));
            }
            if (result != null) s_Cache[key] = result;
            return result;
        }

        internal static Object Placeholder(Type t, string name)
        {
            Object o;
            if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            else if (t == typeof(Texture) || t == typeof(Texture2D)) o = new Texture2D(4, 4);
            else o = (Object)SerializerRules.CreateInstance(t);
            o.name = name;
            return o;
        }

        static GameObject LoadPrefab(string file, string path)
        {
            List<GameObject> roots = ObjectTable.Build(File.ReadAllLines(file), null, true, file);
            return roots.FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Dir, path ?? "");
            var list = new List<Object>();
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(Dir, f).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    Object o = Load(rel, systemTypeInstance);
                    if (o != null) list.Add(o);
                }
            }
            else if (Load(path, systemTypeInstance) is Object single) list.Add(single);
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The asset is loaded at once, and the request comes back already done with progress 1,
        /// unlike Unity, which loads over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_Asset = Load(path, type), m_Done = true, m_Progress = 1f }; }

        /// <summary>
        /// Does nothing here, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return SceneRegistry.FindLive(type, true).ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// Pixels are not kept: GetPixel always gives clear, GetPixels gives an all-default array,
        /// SetPixel and SetPixels are ignored, EncodeToPNG gives an empty array, and LoadImage
        /// returns true without changing the texture, unlike Unity, which stores, encodes and
        /// decodes real pixel data.
        /// </summary>
        public Color GetPixel(int x, int y) { return Color.clear; }
        public Color[] GetPixels() { return new Color[width * height]; }
        public void SetPixel(int x, int y, Color c) { }
        public void SetPixels(Color[] colors) { }
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public bool LoadImage(byte[] data) { return true; }
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "white" }; } }
        public static Texture2D blackTexture { get { return new Texture2D(4, 4) { name = "black" }; } }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0f)); } }
        /// <summary>
        /// Fixed at 100, and the Create overload below drops its pixelsPerUnit argument, unlike
        /// Unity, which keeps the value passed to Sprite.Create.
        /// </summary>
        public float pixelsPerUnit { get { return 100f; } }
        public Vector4 border { get { return Vector4.zero; } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, unlike Unity, which gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
    }

    /// <summary>A material keeps the values set on it; nothing is drawn.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value; name = source.name; }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        public void SetFloat(string n, float v) { m_Values[n] = v; }
        /// <summary>
        /// A value set by property ID is stored under a separate "#" key, so the getters that take
        /// a name don't see it, unlike Unity, where an ID and its name refer to the same property.
        /// </summary>
        public void SetFloat(int id, float v) { m_Values["#" + id] = v; }
        public float GetFloat(string n) { return m_Values.TryGetValue(n, out object v) && v is float f ? f : 0f; }
        public void SetInt(string n, int v) { m_Values[n] = (float)v; }
        public int GetInt(string n) { return (int)GetFloat(n); }
        public void SetColor(string n, Color v) { m_Values[n] = v; }
        public void SetColor(int id, Color v) { m_Values["#" + id] = v; }
        public Color GetColor(string n) { return m_Values.TryGetValue(n, out object v) && v is Color c ? c : Color.white; }
        public void SetVector(string n, Vector4 v) { m_Values[n] = v; }
        public Vector4 GetVector(string n) { return m_Values.TryGetValue(n, out object v) && v is Vector4 c ? c : Vector4.zero; }
        public void SetTexture(string n, Texture v) { m_Values[n] = v; }
        public void SetTexture(int id, Texture v) { m_Values["#" + id] = v; }
        public Texture GetTexture(string n) { return m_Values.TryGetValue(n, out object v) ? v as Texture : null; }
        /// <summary>
        /// Always true, unlike Unity, which checks the material's shader for the property.
        /// </summary>
        public bool HasProperty(string n) { return true; }
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public class Font : Object { public int fontSize { get { return 14; } } }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int blendShapeCount { get { return 0; } }
        public int GetBlendShapeIndex(string name) { return -1; }
        public string GetBlendShapeName(int index) { return ""; }
    }
}
