// Stand-in for NGUI's EventDelegate: a method on a target (or a callback) that a control runs
// when its event happens; the scene wires these.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>The object passed, or, with a field name, that field's value on the object.</summary>
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        public Parameter() { }

        public object value
        {
            get { return string.IsNullOrEmpty(this.field) ? obj : obj.GetType().GetField(this.field).GetValue(obj); }
        }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    [NonSerialized] Callback mCachedCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    /// <summary>One per parameter of the target's method, as the inspector shows them.</summary>
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo m = Method();
                mParameters = new Parameter[m == null ? 0 : m.GetParameters().Length];
                for (int i = 0; i < mParameters.Length; i++) mParameters[i] = new Parameter();
            }
            return mParameters;
        }
    }

    void Set(Callback call)
    {
        mCachedCallback = call;
        if (call != null && call.Target is MonoBehaviour mb)
        {
            mTarget = mb;
            mMethodName = call.Method.Name;
        }
    }

    MethodInfo Method()
    {
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == mMethodName) return m;
        return null;
    }

    public bool Execute()
    {
        if (mCachedCallback != null)
        {
            mCachedCallback();
            return true;
        }
        MethodInfo m = Method();
        if (m == null) return false;
        object[] args = new object[m.GetParameters().Length];
        for (int i = 0; i < args.Length && i < parameters.Length; i++) args[i] = parameters[i].value;
        try { m.Invoke(mTarget, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
            if (del != null) del.Execute();
    }

    /// <summary>
    /// A null list throws here, where NGUI logs a warning and returns null; a null entry in the
    /// list also throws here, where NGUI skips it.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate del in list)
            if (del.mCachedCallback == callback || del.mTarget != null && callback.Target == (object)del.mTarget && del.mMethodName == callback.Method.Name)
                return del;
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }
}
