// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent. Listeners added in code and the
// persistent calls a scene table binds (path:Component.Method(argument)) are invoked in order. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        /// <summary>
        /// The argument is kept as one string and converted to the chosen method's parameter type
        /// at call time, where Unity keeps a typed argument cache and a call mode.
        /// </summary>
        public string m_Argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        internal void AddPersistent(Object target, string method, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method, m_Argument = argument });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }
        public void RemoveAllListeners() { m_Listeners.Clear(); }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                int given = call.m_Argument != null ? 1 : args.Length;
                // The method is found by name and parameter count, fewest parameters first and a
                // string overload first for a non-numeric argument, where Unity binds the exact
                // signature saved with the call.
                MethodInfo m = call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == call.m_MethodName && x.GetParameters().Length >= given && x.GetParameters().Skip(given).All(p => p.IsOptional))
                    .OrderBy(x => x.GetParameters().Length)
                    .ThenBy(x => call.m_Argument != null && x.GetParameters()[0].ParameterType == typeof(string) && !float.TryParse(call.m_Argument, out float _) ? 0 : 1)
                    .FirstOrDefault();
                if (m == null) { Debug.LogError("UnityEvent: no method " + call.m_MethodName + " on " + call.m_Target.name); continue; }
                ParameterInfo[] ps = m.GetParameters();
                object[] callArgs = ps.Select((p, i) =>
                    i >= given ? p.DefaultValue
                    : call.m_Argument != null ? ObjectTable.Convert(call.m_Argument, p.ParameterType, null)
                    : args[i]).ToArray();
                try { m.Invoke(call.m_Target, callArgs); }
                catch (TargetInvocationException e) { EngineLoop.LogException(e); }
            }
            foreach (Delegate d in m_Listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { EngineLoop.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_Listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }
    }
}
