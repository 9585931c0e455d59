// Stand-in for the Unity engine (UnityEngine): Animator without an animation system. Parameters are kept; a state
// that is played reports itself current at once and finished from the next frame, so code that waits on it goes on. A table may give
// an Animator its first state (state=Name), the other states that the code plays (states=A|B|...), its transitions
// (transitions=Trigger>State|State>Next|...: a trigger moves to a state; a state moves on to the next one a frame
// after it is entered, as when its clip ends), the animation events its states raise on entry (events=State>Method|...,
// sent to the object's components) and the StateMachineBehaviours of its states (behaviours=State>Type|...). Not
// Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal string m_Layer;
        internal float m_Elapsed;
        /// <summary>A state played by a hash whose name the controller does not know is named "#hash".</summary>
        bool Unnamed { get { return m_Name != null && m_Name.StartsWith("#"); } }
        /// <summary>
        /// A state played by an unknown hash reports that hash as its full-path hash too, where
        /// Unity gives a layer-qualified hash.
        /// </summary>
        public int fullPathHash { get { return Unnamed ? shortNameHash : Animator.StringToHash((m_Layer ?? "Base Layer") + "." + m_Name); } }
        public int shortNameHash { get { return Unnamed ? int.Parse(m_Name.Substring(1)) : Animator.StringToHash(m_Name ?? ""); } }
        [Obsolete] public int nameHash { get { return fullPathHash; } }
        /// <summary>
        /// States carry no tags in this stub, so the tag hash is 0 and IsTag is always false.
        /// </summary>
        public int tagHash { get { return 0; } }
        /// <summary>A clip lasts a second and is finished from the frame after it is entered: 0 on that frame, then 1, and
        /// one more a second of play.</summary>
        public float normalizedTime { get { return 1f + m_Elapsed; } }
        /// <summary>
        /// Every clip lasts one second at speed 1 and never loops in this stub, whatever the
        /// state's clip is.
        /// </summary>
        public float length { get { return 1f; } }
        public float speed { get { return 1f; } }
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return false; } }
        public bool IsName(string name) { return m_Name != null && (Unnamed ? Animator.StringToHash(name) == shortNameHash : name == m_Name || name == (m_Layer ?? "Base Layer") + "." + m_Name || name.EndsWith("." + m_Name)); }
        public bool IsTag(string tag) { return false; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
    }

    public class AnimationClip : Motion
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 30f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent e) { events = events.Concat(new[] { e }).ToArray(); }
        /// <summary>
        /// Sampling does nothing in this stub, whereas Unity poses the object as the clip stands at
        /// that time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }
    public class Motion : Object { }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// A plain controller lists no clips in this stub.
        /// </summary>
        public virtual AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get { m_Clips.TryGetValue(name, out AnimationClip c); return c; } set { m_Clips[name] = value; } }
        public AnimationClip this[AnimationClip clip] { get { return this[clip.name]; } set { this[clip.name] = value; } }
        public override AnimationClip[] animationClips { get { return m_Clips.Values.Where(c => c != null).ToArray(); } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        static readonly uint[] s_Crc = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }).ToArray();

        /// <summary>The state the controller starts in.</summary>
        [SerializeField] internal string state = "";
        /// <summary>The controller's other states, that only the code plays (by name or hash).</summary>
        [SerializeField] internal string[] states = new string[0];
        /// <summary>Trigger>State pairs: a trigger that moves the controller to a state.</summary>
        [SerializeField] internal string[] transitions = new string[0];
        /// <summary>The controller's layer names by index (a state's full path is layer.state); "Base Layer" when not given.</summary>
        [SerializeField] internal string[] layers = new string[0];
        /// <summary>State>Type pairs: the StateMachineBehaviours on a state.</summary>
        [SerializeField] internal string[] behaviours = new string[0];
        /// <summary>State>Method pairs: the animation events a state raises.</summary>
        [SerializeField] internal string[] events = new string[0];

        static readonly List<Animator> s_Exiting = new List<Animator>();
        [NonSerialized] int m_EnteredFrame;
        [NonSerialized] bool m_Entered;

        /// <summary>The first time the animator becomes active it enters its first state.</summary>
        internal void Activated()
        {
            if (m_Entered) return;
            m_Entered = true;
            if (!string.IsNullOrEmpty(state) && !m_Layers.ContainsKey(0)) Enter(state, 0);
        }

        [NonSerialized] readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        [NonSerialized] readonly Dictionary<int, string> m_Layers = new Dictionary<int, string>();
        [NonSerialized] readonly Dictionary<int, float> m_LayerStart = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<string, StateMachineBehaviour> m_Behaviours = new Dictionary<string, StateMachineBehaviour>();
        [NonSerialized] RuntimeAnimatorController m_Controller;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        /// <summary>
        /// This stub always reports one layer and an initialised animator, whatever the controller
        /// holds.
        /// </summary>
        public bool isInitialized { get { return true; } }
        public bool hasTransformHierarchy { get { return true; } }
        public int layerCount { get { return 1; } }
        public bool hasBoundPlayables { get { return false; } }
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller ?? (m_Controller = new RuntimeAnimatorController()); } set { m_Controller = value; } }
        public AnimatorControllerParameter[] parameters
        {
            get { return m_Params.Select(p => new AnimatorControllerParameter { name = s_Names.TryGetValue(p.Key, out string n) ? n : p.Key.ToString(), type = p.Value is bool ? AnimatorControllerParameterType.Bool : p.Value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Float }).ToArray(); }
        }

        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) c = s_Crc[(c ^ b) & 0xFF] ^ (c >> 8);
            int h = (int)(c ^ 0xFFFFFFFFu);
            // Each hashed name is recorded in a shared table, so a later Play or SetTrigger by
            // hash can be mapped back to a name; Unity keeps no such table.
            lock (s_Names) s_Names[h] = name;
            return h;
        }

        [NonSerialized] bool m_NamesKnown;

        /// <summary>The names of the controller that the table gives (states, triggers, layers and full paths), so that
        /// hashes compiled into the game's code find them whatever was hashed before.</summary>
        string NameOf(int hash)
        {
            if (!m_NamesKnown)
            {
                m_NamesKnown = true;
                var names = new HashSet<string>(states) { state };
                foreach (string pair in transitions.Concat(events).Concat(behaviours))
                    foreach (string part in pair.Split('>')) names.Add(part);
                foreach (string layer in layers.DefaultIfEmpty("Base Layer"))
                {
                    StringToHash(layer);
                    foreach (string n in names.ToArray()) StringToHash(layer + "." + n);
                }
                foreach (string n in names) StringToHash(n);
            }
            lock (s_Names)
            {
                if (!s_Names.TryGetValue(hash, out string n)) return "#" + hash;
                int dot = n.LastIndexOf('.');
                return dot >= 0 ? n.Substring(dot + 1) : n;
            }
        }

        /// <summary>The name of the state a layer is in (for the host's display and the tests).</summary>
        public string CurrentStateName(int layer = 0) { return m_Layers.TryGetValue(layer, out string s) ? s : (layer == 0 ? state : ""); }

        void Enter(string stateName, int layer)
        {
            if (layer < 0) layer = 0;
            string old = CurrentStateName(layer);
            m_Entered = true;
            m_Layers[layer] = stateName;
            m_LayerStart[layer] = Time.time;
            if (layer != 0) return;
            if (old != stateName && Behaviour(old) is StateMachineBehaviour exit) Safe(() => exit.OnStateExit(this, Info(old), 0));
            if (Behaviour(stateName) is StateMachineBehaviour enter) Safe(() => enter.OnStateEnter(this, Info(stateName), 0));
            foreach (string e in events.Where(x => x.StartsWith(stateName + ">")))
                if (gameObject != null) gameObject.SendMessage(e.Substring(stateName.Length + 1), SendMessageOptions.DontRequireReceiver);
            m_EnteredFrame = EngineLoop.FrameCount;
            if (Next(stateName) != null && !s_Exiting.Contains(this)) s_Exiting.Add(this);
        }

        string Next(string key)
        {
            string entry = transitions.FirstOrDefault(x => x.StartsWith(key + ">"));
            return entry == null ? null : entry.Substring(key.Length + 1);
        }

        /// <summary>Moves animators on from states whose clip has ended (the frame after they were entered).</summary>
        internal static void Tick()
        {
            foreach (Animator a in s_Exiting.ToArray())
            {
                string next = a == null ? null : a.Next(a.CurrentStateName());
                if (next == null) { s_Exiting.Remove(a); continue; }
                if (a.m_EnteredFrame >= EngineLoop.FrameCount || !a.isActiveAndEnabled) continue;
                s_Exiting.Remove(a);
                a.Enter(next, 0);
            }
        }
        internal static void Reset() { s_Exiting.Clear(); lock (s_Names) s_Names.Clear(); }

        static void Safe(Action a) { try { a(); } catch (Exception e) { EngineLoop.LogException(e); } }
        static AnimatorStateInfo Info(string name) { return new AnimatorStateInfo { m_Name = name }; }

        StateMachineBehaviour Behaviour(string stateName)
        {
            if (string.IsNullOrEmpty(stateName)) return null;
            if (m_Behaviours.TryGetValue(stateName, out StateMachineBehaviour b)) return b;
            string entry = behaviours.FirstOrDefault(x => x.StartsWith(stateName + ">"));
            Type t = entry == null ? null : TypeResolver.Find(entry.Substring(stateName.Length + 1));
            b = t == null ? null : (StateMachineBehaviour)ScriptableObject.CreateInstance(t);
            m_Behaviours[stateName] = b;
            return b;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            string name = stateName.Contains(".") ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
            // Without a start time, the state that is already playing goes on.
            if (float.IsNegativeInfinity(normalizedTime) && CurrentStateName(layer < 0 ? 0 : layer) == name) return;
            Enter(name, layer);
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(NameOf(stateNameHash), layer, normalizedTime); }
        /// <summary>
        /// The fixed-time and cross-fade forms below all switch at once through Play, ignoring
        /// duration and start time, where Unity blends over the duration.
        /// </summary>
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) { Play(stateName, layer); }
        public void CrossFade(string stateName, float duration) { Play(stateName, -1); }
        public void CrossFade(string stateName, float duration, int layer) { Play(stateName, layer); }
        public void CrossFade(string stateName, float duration, int layer, float normalizedTime) { Play(stateName, layer); }
        public void CrossFade(int hash, float duration) { Play(hash, -1); }
        public void CrossFade(int hash, float duration, int layer) { Play(hash, layer); }
        public void CrossFade(int hash, float duration, int layer, float normalizedTime) { Play(hash, layer); }
        public void CrossFadeInFixedTime(string stateName, float duration, int layer = -1, float fixedTime = 0f) { Play(stateName, layer); }
        public void CrossFadeInFixedTime(int hash, float duration, int layer = -1, float fixedTime = 0f) { Play(hash, layer); }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            m_Params[id] = true;
            string next = Next(NameOf(id));
            if (next != null) { m_Params.Remove(id); Enter(next, 0); }
        }
        public void ResetTrigger(string name) { m_Params.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Params.Remove(id); }
        public void SetBool(string name, bool value) { m_Params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Params[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return m_Params.TryGetValue(id, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Params[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Params[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return m_Params.TryGetValue(id, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }
        /// <summary>
        /// Damping is ignored here: the value is set at once instead of easing toward it.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return m_Params.TryGetValue(id, out object v) && v is float f ? f : 0f; }
        public bool IsParameterControlledByCurve(string name) { return false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = Info(CurrentStateName(layerIndex));
            if (layerIndex >= 0 && layerIndex < layers.Length) info.m_Layer = layers[layerIndex];
            // On the frame it is entered a state has not played yet (as a clip's first frame), so a key press that
            // opens a dialog is not also taken by the opened dialog.
            if (m_LayerStart.TryGetValue(layerIndex, out float start)) info.m_Elapsed = Time.time == start ? -1f : (Time.time - start) * speed;
            return info;
        }
        /// <summary>
        /// No transition is ever under way in this stub, so the next state's info is empty.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
        public bool IsInTransition(int layerIndex) { return false; }
        /// <summary>
        /// Any state ID counts as present, where Unity checks the controller.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) { return true; }
        /// <summary>
        /// Layer weights are fixed at 1 here, and setting one does nothing.
        /// </summary>
        public float GetLayerWeight(int layerIndex) { return 1f; }
        public void SetLayerWeight(int layerIndex, float weight) { }
        /// <summary>
        /// Manual updates do nothing here; states move on only through Tick.
        /// </summary>
        public void Update(float deltaTime) { }
        /// <summary>
        /// Rebind here only forgets the current states, so layer 0 falls back to its first state
        /// without re-entering it.
        /// </summary>
        public void Rebind() { m_Layers.Clear(); m_LayerStart.Clear(); }
        public void StopPlayback() { }
        /// <summary>
        /// There are no bones in this stub, so every bone lookup gives null.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones bone) { return null; }
        public void SetLookAtPosition(Vector3 p) { }
        public void SetLookAtWeight(float w) { }
        public void SetLookAtWeight(float w, float body, float head = 1f, float eyes = 0f, float clamp = 0.5f) { }
    }

    public enum HumanBodyBones { Hips = 0, Spine = 7, Chest = 8, Neck = 9, Head = 10, LeftEye = 21, RightEye = 22 }
    public class Avatar : Object { }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        /// <summary>
        /// Legacy animation states report zero length in this stub.
        /// </summary>
        public float length { get { return 0f; } }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationClip clip { get; set; }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        public AnimationState this[string name] { get { if (!m_States.TryGetValue(name, out AnimationState s)) m_States[name] = s = new AnimationState { name = name }; return s; } }
        public AnimationClip clip { get; set; }
        /// <summary>
        /// Legacy Animation never plays in this stub: Play reports success and nothing runs.
        /// </summary>
        public bool isPlaying { get { return false; } }
        public bool Play() { return true; }
        public bool Play(string animation) { return true; }
        public void Stop() { }
    }
}
