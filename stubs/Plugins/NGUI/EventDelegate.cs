// Stand-in for NGUI's EventDelegate (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCachedCallback;

	public bool oneShot = false;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		Set(call);
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		Set(target, methodName);
	}

	public bool isValid
	{
		get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	public void Set(Callback call)
	{
		if (call == null)
		{
			Clear();
			return;
		}
		mCachedCallback = call;
		mTarget = call.Target as MonoBehaviour;
		mMethodName = call.Method.Name;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCachedCallback = null;
	}

	public void Clear()
	{
		mTarget = null;
		mMethodName = null;
		mCachedCallback = null;
	}

	public bool Execute()
	{
		if (mCachedCallback != null)
		{
			object owner = mCachedCallback.Target;
			if (owner is Object && !(Object)owner)
			{
				return false;
			}
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return false;
		}
		MethodInfo method = null;
		for (System.Type t = mTarget.GetType(); t != null && method == null; t = t.BaseType)
		{
			// Only parameterless methods are found in this stub. NGUI's EventDelegate can also
			// call methods that take parameters.
			method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		}
		if (method == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		method.Invoke(mTarget, null);
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return !isValid;
		}
		Callback call = obj as Callback;
		if (call != null)
		{
			return call.Equals(mCachedCallback) || (mTarget == call.Target as MonoBehaviour && mMethodName == call.Method.Name);
		}
		EventDelegate del = obj as EventDelegate;
		if (del != null)
		{
			return mTarget == del.mTarget && mMethodName == del.mMethodName && Equals(mCachedCallback, del.mCachedCallback);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return mMethodName != null ? mMethodName.GetHashCode() : 0;
	}

	public override string ToString()
	{
		if (mTarget != null)
		{
			return mTarget.GetType().Name + "/" + mMethodName;
		}
		return mMethodName ?? "[delegate]";
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				++i;
				continue;
			}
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
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null)
		{
			foreach (EventDelegate del in list)
			{
				if (del != null && del.isValid)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Equals(callback))
			{
				return existing;
			}
		}
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		Add(list, ev, ev != null && ev.oneShot);
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null)
		{
			return;
		}
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Equals(ev))
			{
				return;
			}
		}
		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.oneShot = oneShot;
		list.Add(copy);
	}
}
