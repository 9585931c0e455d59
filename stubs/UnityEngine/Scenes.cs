// Stand-in for the Unity engine (UnityEngine.SceneManagement): loaded scenes, the build list and scene loading.
// A scene of the build is the plain object table scenes/<build index>_<name>.txt (see ObjectTable). Not Unity's
// code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal int m_Handle;
        internal string m_Name;
        internal int m_BuildIndex = -1;
        internal bool m_Loaded;
        internal readonly List<GameObject> m_Roots = new List<GameObject>();
    }

    /// <summary>The loaded scenes and every live object, in creation order.</summary>
    internal static class SceneRegistry
    {
        static readonly List<GameObject> s_All = new List<GameObject>();
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static SceneData s_DontDestroy;
        static SceneData s_Active;
        static int s_NextHandle = 1;
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        internal class PendingLoad { public int BuildIndex; public SceneManagement.LoadSceneMode Mode; public AsyncOperation Op; }

        internal static string Root { get { return GameFiles.Root; } }

        internal static void Reset()
        {
            s_All.Clear(); s_Scenes.Clear(); s_Pending.Clear();
            s_DontDestroy = null; s_Active = null;
        }

        internal static void Register(GameObject go) { s_All.Add(go); }
        internal static void Unregister(GameObject go) { s_All.Remove(go); }
        internal static IEnumerable<GameObject> AllLive() { return s_All.Where(g => !g.m_Destroyed).ToList(); }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            foreach (GameObject g in AllLive())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.StartsWith("/"))
            {
                string[] parts = name.Substring(1).Split(new[] { '/' }, 2);
                foreach (GameObject g in AllLive())
                {
                    if (g.m_Transform.m_Parent != null || g.name != parts[0]) continue;
                    Transform t = parts.Length > 1 ? g.m_Transform.Find(parts[1]) : g.m_Transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            if (name.Contains("/"))
            {
                string[] parts = name.Split(new[] { '/' }, 2);
                foreach (GameObject g in AllLive())
                {
                    if (g.name != parts[0]) continue;
                    Transform t = g.m_Transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllLive().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal static SceneData CreationScene()
        {
            if (s_Active == null || !s_Scenes.Contains(s_Active)) s_Active = s_Scenes.FirstOrDefault() ?? NewScene("Untitled", -1);
            return s_Active;
        }

        static SceneData NewScene(string name, int buildIndex)
        {
            var s = new SceneData { m_Handle = s_NextHandle++, m_Name = name, m_BuildIndex = buildIndex, m_Loaded = true };
            s_Scenes.Add(s);
            return s;
        }

        internal static void SetSceneRecursive(GameObject go, SceneData scene, bool isAsset)
        {
            foreach (GameObject g in go.SelfAndDescendants(true)) { g.m_Scene = scene; g.m_IsAsset = isAsset; }
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.m_IsAsset) return;
            if (s_DontDestroy == null) { s_DontDestroy = new SceneData { m_Handle = s_NextHandle++, m_Name = "DontDestroyOnLoad", m_Loaded = true }; }
            if (root.m_Scene == s_DontDestroy) return;
            root.m_Scene?.m_Roots.Remove(root);
            SetSceneRecursive(root, s_DontDestroy, false);
            s_DontDestroy.m_Roots.Add(root);
        }

        internal static SceneManagement.Scene SceneOf(GameObject go) { return new SceneManagement.Scene(go.m_Scene); }
        internal static SceneData Active { get { return CreationScene(); } set { s_Active = value; } }
        internal static List<SceneData> Loaded { get { return s_Scenes; } }

        // ---- build list ----
        internal static string[] BuildList()
        {
            string dir = Path.Combine(Root, "scenes");
            var list = new List<string>();
            if (!Directory.Exists(dir)) return list.ToArray();
            foreach (string f in Directory.GetFiles(dir, "*.txt"))
            {
                string n = Path.GetFileNameWithoutExtension(f);
                int us = n.IndexOf('_');
                if (us <= 0 || !int.TryParse(n.Substring(0, us), out int idx)) continue;
                while (list.Count <= idx) list.Add(null);
                list[idx] = n.Substring(us + 1);
            }
            return list.ToArray();
        }

        internal static int BuildIndexOf(string name)
        {
            string[] list = BuildList();
            for (int i = 0; i < list.Length; i++) if (list[i] == name) return i;
            return -1;
        }

        internal static AsyncOperation Request(int buildIndex, SceneManagement.LoadSceneMode mode)
        {
            string[] list = BuildList();
            if (buildIndex < 0 || buildIndex >= list.Length || list[buildIndex] == null)
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { BuildIndex = buildIndex, Mode = mode, Op = op });
            return op;
        }

        internal static void ProcessPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                PendingLoad p = s_Pending[0];
                if (!p.Op.allowSceneActivation) { p.Op.m_Progress = 0.9f; return; }
                s_Pending.RemoveAt(0);
                Load(p.BuildIndex, p.Mode);
                p.Op.m_Progress = 1f;
                p.Op.m_Done = true;
                p.Op.Complete();
            }
        }

        static void Load(int buildIndex, SceneManagement.LoadSceneMode mode)
        {
            string name = BuildList()[buildIndex];
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (SceneData s in s_Scenes.ToList()) Unload(s);
            }
            SceneData scene = NewScene(name, buildIndex);
            if (mode == SceneManagement.LoadSceneMode.Single || s_Active == null) s_Active = scene;
            string file = Path.Combine(Root, "scenes", buildIndex + "_" + name + ".txt");
            List<GameObject> roots = ObjectTable.Build(File.ReadAllLines(file), scene, false, file);
            foreach (GameObject r in roots) EngineLoop.ActivateTree(r);
            SceneManagement.SceneManager.RaiseLoaded(new SceneManagement.Scene(scene), mode);
        }

        internal static void Unload(SceneData s)
        {
            foreach (GameObject r in s.m_Roots.ToList()) EngineLoop.DestroyNow(r);
            s.m_Loaded = false;
            s_Scenes.Remove(s);
            if (s_Active == s) s_Active = s_Scenes.FirstOrDefault();
            SceneManagement.SceneManager.RaiseUnloaded(new SceneManagement.Scene(s));
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        /// <summary>
        /// Priority is stored but never read: pending loads run strictly in the order they were
        /// requested, whereas Unity uses priority to order asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { completed?.Invoke(this); }
        internal static AsyncOperation Done() { return new AsyncOperation { m_Done = true, m_Progress = 1f }; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public int handle { get { return m_Data?.m_Handle ?? 0; } }
        public string name { get { return m_Data?.m_Name; } }
        /// <summary>
        /// The path names this stub's text table file, scenes/&lt;build index&gt;_&lt;name&gt;.txt,
        /// not an asset path ending in .unity as in Unity.
        /// </summary>
        public string path { get { return m_Data == null ? null : "scenes/" + m_Data.m_BuildIndex + "_" + m_Data.m_Name + ".txt"; } }
        public int buildIndex { get { return m_Data?.m_BuildIndex ?? -1; } }
        public bool isLoaded { get { return m_Data != null && m_Data.m_Loaded; } }
        public int rootCount { get { return m_Data?.m_Roots.Count ?? 0; } }
        public bool IsValid() { return m_Data != null; }
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.m_Roots.Where(g => !g.m_Destroyed).ToArray(); }
        public bool Equals(Scene other) { return ReferenceEquals(m_Data, other.m_Data); }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.Equals(b); }
        public static bool operator !=(Scene a, Scene b) { return !a.Equals(b); }
        internal SceneData Data { get { return m_Data; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void RaiseLoaded(Scene s, LoadSceneMode m) { sceneLoaded?.Invoke(s, m); }
        internal static void RaiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }

        public static int sceneCount { get { return SceneRegistry.Loaded.Count; } }
        /// <summary>
        /// Counts every slot up to the highest build index found among the scenes/ files, so a
        /// missing index still counts, while Unity counts the scenes listed in the build settings.
        /// </summary>
        public static int sceneCountInBuildSettings { get { return SceneRegistry.BuildList().Length; } }
        public static Scene GetActiveScene() { return new Scene(SceneRegistry.Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            SceneRegistry.Active = scene.Data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(SceneRegistry.Loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(SceneRegistry.Loaded.FirstOrDefault(s => s.m_Name == name)); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(SceneRegistry.Loaded.FirstOrDefault(s => s.m_BuildIndex == index)); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { SceneRegistry.Request(sceneBuildIndex, mode); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { SceneRegistry.Request(SceneRegistry.BuildIndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return SceneRegistry.Request(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return SceneRegistry.Request(SceneRegistry.BuildIndexOf(sceneName), mode); }
        /// <summary>
        /// Unloads at once, destroying the roots before returning, and hands back an operation that
        /// is already done even when the scene is not valid; Unity unloads over later frames and
        /// returns null for a scene it cannot unload.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.Data != null) SceneRegistry.Unload(scene.Data);
            return AsyncOperation.Done();
        }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        /// <summary>
        /// Always returns true here, whether or not anything was unloaded, while Unity's obsolete
        /// UnloadScene returns false when the unload fails.
        /// </summary>
        [Obsolete] public static bool UnloadScene(Scene scene) { UnloadSceneAsync(scene); return true; }
        [Obsolete] public static bool UnloadScene(int sceneBuildIndex) { UnloadSceneAsync(sceneBuildIndex); return true; }
        [Obsolete] public static bool UnloadScene(string sceneName) { UnloadSceneAsync(sceneName); return true; }
    }
}
