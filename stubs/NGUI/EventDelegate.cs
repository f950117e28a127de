// Stand-in for NGUI's EventDelegate: a call to a method, by name and without arguments, on a MonoBehaviour
// (NGUI's inspector-set callbacks, e.g. a tween's onFinished).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	// As NGUI: adds the delegate to the list unless the same one is there already.
	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Contains(ev)) list.Add(ev);
	}

	// Calls the method (any visibility, no arguments) on the target. Like NGUI, nothing is called when the
	// target is gone; a missing method is logged as a warning. Returns whether it was called.
	public bool Execute()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;

		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(mMethodName, flags, null, Type.EmptyTypes, null);
			if (method == null) continue;
			try
			{
				method.Invoke(mTarget, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
		Debug.LogWarning("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
		return false;
	}

	// Same target and method: the same delegate (NGUI does not add a delegate twice when it re-adds them).
	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	public override int GetHashCode()
	{
		return mMethodName == null ? 0 : mMethodName.GetHashCode();
	}
}
