// Stand-in for NGUI's EventDelegate: a callback (or a target and a method name) kept in the lists that widgets raise.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public partial class EventDelegate
{
    public delegate void Callback();

    /// <summary>A value the delegate's method is called with, as the inspector sets it.</summary>
    public class Parameter
    {
        public object value;

        public Parameter() { }

        public Parameter(object value)
        {
            this.value = value;
        }
    }

    public Parameter[] parameters;

    private object mTarget;
    private string mMethodName;
    private Callback mCallback;
    public bool oneShot;

    public EventDelegate() { }

    public EventDelegate(Callback call)
    {
        mCallback = call;
        if (call != null)
        {
            mTarget = call.Target;
            mMethodName = call.Method.Name;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        mCallback = null;
    }

    public void Clear()
    {
        mTarget = null;
        mMethodName = null;
        mCallback = null;
    }

    public bool Execute()
    {
        if (parameters != null && parameters.Length > 0 && mTarget != null)
        {
            return ExecuteWithParameters();
        }
        if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
        {
            for (Type t = mTarget.GetType(); t != null && mCallback == null; t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null)
                {
                    mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mi);
                }
            }
        }
        if (mCallback == null)
        {
            return false;
        }
        mCallback();
        return true;
    }

    private bool ExecuteWithParameters()
    {
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (mi.Name == mMethodName && mi.GetParameters().Length == parameters.Length)
                {
                    mi.Invoke(mTarget, Array.ConvertAll(parameters, p => p.value));
                    return true;
                }
            }
        }
        return false;
    }

    public override bool Equals(object obj)
    {
        EventDelegate other = obj as EventDelegate;
        if (other == null)
        {
            Callback call = obj as Callback;
            return call != null && Equals(new EventDelegate(call));
        }
        if (mCallback != null && other.mCallback != null && mCallback.Equals(other.mCallback))
        {
            return true;
        }
        return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName && mMethodName != null;
    }

    public override int GetHashCode()
    {
        return mMethodName == null ? 0 : mMethodName.GetHashCode();
    }

    // Runs every delegate of the list in order; handlers may add or remove entries while it runs.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                // A handler that throws stops the whole list here, so later delegates never run
                // and a throwing oneShot entry stays in the list. NGUI instead catches the
                // exception, logs it as an error and goes on with the next delegate.
                del.Execute();
                if (i >= list.Count)
                {
                    break;
                }
                if (list[i] != del)
                {
                    continue;
                }
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            i++;
        }
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        list.Clear();
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        return Add(list, del, oneShot);
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev)
    {
        return Add(list, ev, ev != null && ev.oneShot);
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null)
        {
            return null;
        }
        int index = list.IndexOf(ev);
        if (index >= 0)
        {
            return list[index];
        }
        ev.oneShot = oneShot;
        list.Add(ev);
        return ev;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        return list != null && list.Remove(new EventDelegate(callback));
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        return list != null && list.Remove(ev);
    }
}
