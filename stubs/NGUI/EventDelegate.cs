// Stand-in for NGUI's EventDelegate (not in the repo): a callback kept in a List<EventDelegate> (onFinished,
// onChange, onSubmit...) with Add/Set/Remove/Execute over such lists.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    /// The parameterless callback that NGUI's lists hold.
    public delegate void Callback();

    private Callback m_callback;
    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    /// When true, the delegate removes itself from its list after it has run once.
    public bool oneShot;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    /// The script whose method is called (the callback's target when it is a script).
    public MonoBehaviour target { get { return mTarget; } set { mTarget = value; m_callback = null; } }
    /// The name of the method called on target.
    public string methodName { get { return mMethodName; } set { mMethodName = value; m_callback = null; } }
    /// True when there is something to call.
    public bool isValid { get { return m_callback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }
    /// True when there is something to call and its script (if any) is active.
    public bool isEnabled { get { return isValid && (mTarget == null || m_callback != null || mTarget.isActiveAndEnabled); } }

    public void Set(Callback call)
    {
        m_callback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }
    public void Set(MonoBehaviour target, string methodName)
    {
        m_callback = null;
        mTarget = target;
        mMethodName = methodName;
    }
    public void Clear() { m_callback = null; mTarget = null; mMethodName = null; }

    /// Calls the callback (or the named method on target); false when there was nothing to call.
    public bool Execute()
    {
        if (m_callback != null)
        {
            if (m_callback.Target is UnityEngine.Object o && o == null) return false;
            m_callback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        System.Reflection.MethodInfo m = mTarget.GetType().GetMethod(mMethodName,
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (m == null) { Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()"); return false; }
        m.Invoke(mTarget, null);
        return true;
    }

    private bool Matches(Callback call)
    {
        if (m_callback != null) return m_callback == call;
        return call != null && (object)mTarget == call.Target && mMethodName == call.Method.Name;
    }
    public override bool Equals(object obj)
    {
        if (obj is Callback call) return Matches(call);
        if (obj is EventDelegate d) return d.m_callback != null ? Matches(d.m_callback) : ((object)mTarget == d.mTarget && mMethodName == d.mMethodName);
        return obj == null && !isValid;
    }
    public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }
    public override string ToString() { return mTarget != null ? mTarget.GetType().Name + "/" + mMethodName : (mMethodName ?? "[delegate]"); }

    /// Runs every delegate of the list in order; one-shot delegates are taken out after they ran.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate d = list[i];
            if (d == null) { ++i; continue; }
            try { d.Execute(); }
            catch (Exception e) { Debug.LogException(e); }
            if (i >= list.Count || list[i] != d) continue;
            if (d.oneShot) list.RemoveAt(i); else ++i;
        }
    }
    /// True when some delegate of the list has something to call.
    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
        return false;
    }
    /// Replaces the list's contents with the one callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        var d = new EventDelegate(callback);
        list.Clear();
        list.Add(d);
        return d;
    }
    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }
    /// Adds the callback unless the list already holds it; returns the delegate in the list.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) { Debug.LogWarning("Attempting to add a callback to a list that's null"); return null; }
        foreach (EventDelegate d in list)
            if (d != null && d.Matches(callback)) return d;
        var added = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(added);
        return added;
    }
    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }
    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
        ev.oneShot = oneShot;
        list.Add(ev);
    }
    /// Takes the callback out of the list; false when it was not there.
    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Matches(callback)) { list.RemoveAt(i); return true; }
        return false;
    }
    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
        return false;
    }
}
