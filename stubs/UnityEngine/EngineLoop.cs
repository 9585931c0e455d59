// Stand-in for the Unity engine (UnityEngine): the player loop. Awake/OnEnable when a component becomes active,
// Start before its first Update, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, then the
// objects destroyed this frame. Time advances a fixed 1/30 s a frame. Not Unity's code; the host program
// (player/) and the tests drive it through EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 30f;

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        class InvokeEntry { public MonoBehaviour Target; public string Method; public float Time; public float Repeat; }

        /// <summary>Exceptions thrown by the game's callbacks; logged and kept going past, as the engine does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Clears every object, scene and timer, then loads the given build scene.</summary>
        public static void Boot(int sceneBuildIndex)
        {
            Reset();
            SceneManagement.SceneManager.LoadScene(sceneBuildIndex);
        }

        public static void Reset()
        {
            foreach (GameObject g in SceneRegistry.AllLive().ToList())
                foreach (GameObject d in g.SelfAndDescendants(true)) { d.m_Destroyed = true; foreach (Component c in d.m_Components) c.m_Destroyed = true; }
            SceneRegistry.Reset();
            s_Behaviours.Clear(); s_PendingStart.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear();
            CoroutineRunner.Reset();
            Exceptions.Clear();
            FrameCount = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            // Random gets the same fixed seed on every reset, so runs repeat; Unity seeds it
            // differently on each run.
            Random.InitState(12345);
            AudioSource.Reset();
            Animator.Reset();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void RunSeconds(float seconds) { RunFrames(Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 0.001f))); }

        /// <summary>
        /// No FixedUpdate, physics step or OnGUI runs in this loop, unlike Unity, which calls them
        /// each frame as its timing requires.
        /// </summary>
        public static void Frame()
        {
            SceneRegistry.ProcessPendingLoads();
            RunPendingStarts();
            // Update and LateUpdate go in the order behaviours first woke, not sorted by
            // DefaultExecutionOrder as Start is; Unity applies script execution order to these
            // messages as well.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Callbacks.Call(mb, "Update");
            RunInvokes();
            CoroutineRunner.Step(false);
            AudioSource.Tick();
            Animator.Tick();
            RunPendingStarts();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Callbacks.Call(mb, "LateUpdate");
            CoroutineRunner.Step(true);
            RunDestroyQueue();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Input.EndFrame();
            FrameCount++;
            Time.Advance();
        }

        static int ExecutionOrder(MonoBehaviour mb)
        {
            var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(mb.GetType(), typeof(DefaultExecutionOrder));
            return attribute == null ? 0 : attribute.order;
        }

        static void RunPendingStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                // Start runs in script execution order (DefaultExecutionOrder), then in the order the components came.
                MonoBehaviour[] batch = s_PendingStart.OrderBy(ExecutionOrder).ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Callbacks.Call(mb, "Start");
                }
            }
        }

        public static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
            foreach (string line in (e.StackTrace ?? "").Split('\n').Take(8)) Console.WriteLine("  " + line.Trim());
        }

        // ---- activation ----
        static IEnumerable<GameObject> ActiveSubtree(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.m_Transform.m_Children.ToArray())
                if (c.m_GameObject.m_ActiveSelf)
                    foreach (GameObject g in ActiveSubtree(c.m_GameObject)) yield return g;
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            foreach (GameObject g in ActiveSubtree(go).ToList())
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (active && c is Animator anim && !anim.m_Destroyed) anim.Activated();
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    if (active) { if (!g.activeInHierarchy) break; Activate(mb); }
                    else Deactivate(mb);
                }
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                s_Behaviours.Add(mb);
                Callbacks.Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                Callbacks.Call(mb, "OnEnable");
                QueueStart(mb);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Callbacks.Call(mb, "OnDisable");
            }
            CoroutineRunner.StopAll(mb);
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_Started || mb.m_StartQueued) return;
            mb.m_StartQueued = true;
            s_PendingStart.Add(mb);
        }

        internal static void ComponentAdded(Behaviour b)
        {
            if (b is MonoBehaviour mb && b.gameObject.activeInHierarchy) Activate(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.gameObject == null || mb.gameObject.m_IsAsset) return;
            if (!mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Activate(mb);
            else if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Callbacks.Call(mb, "OnDisable"); }
        }

        /// <summary>Activates a freshly built or cloned tree: Awake and OnEnable for its active components.</summary>
        internal static void ActivateTree(GameObject root)
        {
            if (root.activeInHierarchy) HierarchyActiveChanged(root, true);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (s_DestroyQueue.Any(p => ReferenceEquals(p.Key, obj))) return;
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroyQueue()
        {
            var due = s_DestroyQueue.Where(p => p.Value <= Time.time + 0.0001f).ToList();
            foreach (var p in due) { s_DestroyQueue.Remove(p); DestroyNow(p.Key); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
                var all = go.SelfAndDescendants(true).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Callbacks.Call(mb, "OnDestroy");
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                else go.m_Scene?.m_Roots.Remove(go);
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour m) Forget(m); }
                    SceneRegistry.Unregister(g);
                }
            }
            else if (obj is Transform)
            {
                DestroyNow(((Transform)obj).gameObject);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Callbacks.Call(mb, "OnDisable"); }
                    if (mb.m_Awoken) Callbacks.Call(mb, "OnDestroy");
                    Forget(mb);
                }
                comp.m_Destroyed = true;
                comp.gameObject?.m_Components.Remove(comp);
            }
            else obj.m_Destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            CoroutineRunner.StopAll(mb);
            s_Invokes.RemoveAll(i => i.Target == (object)mb);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = Time.time + time, Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Target, mb) && (method == null || i.Method == method));
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return s_Invokes.Any(i => ReferenceEquals(i.Target, mb) && (method == null || i.Method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.Time > Time.time + 0.0001f) continue;
                if (e.Repeat > 0f) e.Time += e.Repeat; else s_Invokes.Remove(e);
                if (!e.Target.m_Destroyed) Callbacks.InvokeByName(e.Target, e.Method, null);
            }
        }
    }

    /// <summary>Finds and calls the message methods (Awake, Update, ...) of a behaviour by name.</summary>
    internal static class Callbacks
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out MethodInfo found)) return found;
                MethodInfo m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                {
                    MethodInfo[] all = t.GetMethods(Flags).Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1).ToArray();
                    m = all.FirstOrDefault(x => x.GetParameters().Length == 0) ?? all.FirstOrDefault();
                }
                s_Cache[(type, name)] = m;
                return m;
            }
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception ex) { EngineLoop.LogException(ex); }
        }

        internal static bool InvokeByName(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception ex) { EngineLoop.LogException(ex); }
            return true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_End;
        public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_End - 0.0001f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal IEnumerator m_Root;
        internal string m_Name;
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal int m_LastFrame = -1;
    }

    /// <summary>Runs coroutines: to the first yield at once, then each frame as their yield instruction allows.</summary>
    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Reset() { s_Running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name = null)
        {
            if (routine == null) return null;
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_Name = name };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, object key)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && (ReferenceEquals(c, key) || ReferenceEquals(c.m_Root, key) || (key is string s && c.m_Name == s)))
                    Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray()) if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }

        static void Finish(Coroutine c) { c.m_Done = true; s_Running.Remove(c); }

        internal static void Step(bool endOfFrame)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_LastFrame == EngineLoop.FrameCount) continue;
                if (c.m_Owner == null) { Finish(c); continue; }
                if ((c.m_Wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!Ready(c)) continue;
                Advance(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= c.m_WaitUntil - 0.0001f;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                // WaitForFixedUpdate and any other yielded object not listed resume on the next
                // frame, like yield null, whereas Unity resumes WaitForFixedUpdate after the
                // physics step.
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            c.m_LastFrame = EngineLoop.FrameCount;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineLoop.LogException(e); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = cur;
                if (cur is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
