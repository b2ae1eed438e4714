// Stand-in for Unity's UnityEvent / UnityEvent<T0> (engine; not rebuilt here): runtime listeners
// (AddListener, not serialized) and persistent calls (target + method name + optional argument,
// serialized, so Instantiate points them at the clones as the editor's wiring would).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            [SerializeField] internal Object m_Target;
            [SerializeField] internal string m_MethodName;
            [SerializeField] internal string m_Argument;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>Host wiring, as the editor's inspector does it: calls target's method (any access)
        /// by name on Invoke. An argument (text, converted to the parameter type) is passed to a
        /// one-parameter method; without one the event's own argument or the parameter's default is.</summary>
        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
        }


        protected void AddCall(Delegate call) { m_Calls.Add(call); }
        protected void RemoveCall(Delegate call) { m_Calls.Remove(call); }

        // Persistent calls run first, then runtime listeners, each over a snapshot of the list.
        protected void InvokeAll(object[] args, Action<Delegate> runtime)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                InvokePersistent(call, args);
            }
            foreach (Delegate d in m_Calls.ToArray()) runtime(d);
        }

        static void InvokePersistent(PersistentCall call, object[] eventArgs)
        {
            for (Type t = call.m_Target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object[] args = m.Name == call.m_MethodName ? Arguments(m.GetParameters(), call.m_Argument, eventArgs) : null;
                    if (args == null) continue;
                    m.Invoke(m.IsStatic ? null : call.m_Target, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return;
                }
            }
            Debug.LogError("UnityEvent: no method " + call.m_MethodName + " on " + call.m_Target.name);
        }

        static object[] Arguments(ParameterInfo[] ps, string argument, object[] eventArgs)
        {
            if (ps.Length == 0 && !string.IsNullOrEmpty(argument)) return null;
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type type = ps[i].ParameterType;
                if (i == 0 && !string.IsNullOrEmpty(argument))
                {
                    try { args[0] = type.IsEnum ? Enum.Parse(type, argument, true) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture); }
                    catch (Exception) { return null; }
                }
                else if (i == 0 && eventArgs.Length == 1 && type.IsInstanceOfType(eventArgs[0])) args[0] = eventArgs[0];
                else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
                else if (i == 0 && type == typeof(string)) args[0] = "";
                else return null;
            }
            return args;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeAll(new object[0], d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0)); }
    }
}
