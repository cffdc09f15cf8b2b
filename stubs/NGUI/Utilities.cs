// Stand-in for NGUI's EventDelegate (handler lists of buttons, triggers, tweens and bars) and NGUITools (child
// creation, activity, parent search, screen size, UI sound volume); NGUI is not available here.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// One handler: either a callback, or a method of a component named as in a scene (target and method name, with
/// parameters filled from the parameters array). A handler whose component has been destroyed does not run.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>A value passed to a named method: the given value, else a field or property of obj, else obj.</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		[NonSerialized] object mValue;

		public Parameter() { }

		public object value
		{
			get
			{
				if (mValue != null) return mValue;
				if (obj == null || string.IsNullOrEmpty(this.field)) return obj;
				Type t = obj.GetType();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				FieldInfo f = t.GetField(this.field, flags);
				if (f != null) return f.GetValue(obj);
				PropertyInfo p = t.GetProperty(this.field, flags);
				return p != null ? p.GetValue(obj) : null;
			}
			set { mValue = value; }
		}
	}

	MonoBehaviour mTarget;
	string mMethodName;
	Parameter[] mParameters;
	// The callback and the method found are not part of what a scene keeps: a copy of the handler finds the method
	// again by target and name.
	[NonSerialized] Callback mCallback;
	[NonSerialized] MethodInfo mMethod;

	/// <summary>Removed from its list after it has run once.</summary>
	public bool oneShot;

	public EventDelegate() { }

	public EventDelegate(Callback call) { Set(call); }

	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	/// <summary>The named method's parameters, one per parameter of the method.</summary>
	public Parameter[] parameters
	{
		get
		{
			MethodInfo m = FindMethod();
			int n = m != null ? m.GetParameters().Length : 0;
			if (mParameters == null || mParameters.Length != n)
			{
				var ps = new Parameter[n];
				for (int i = 0; i < n; i++) ps[i] = mParameters != null && i < mParameters.Length ? mParameters[i] : new Parameter();
				mParameters = ps;
			}
			return mParameters;
		}
	}

	/// <summary>Whether there is something to run: a callback whose component still exists, or a live target.</summary>
	public bool isValid
	{
		get
		{
			if (mCallback != null) return !(mCallback.Target is UnityEngine.Object o) || o;
			return mTarget && !string.IsNullOrEmpty(mMethodName);
		}
	}

	public void Set(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
		mMethod = null;
		mParameters = null;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mCallback = null;
		mTarget = target;
		mMethodName = methodName;
		mMethod = null;
		mParameters = null;
	}

	MethodInfo FindMethod()
	{
		if (mMethod != null || mCallback != null || !mTarget || string.IsNullOrEmpty(mMethodName)) return mMethod;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(flags))
				if (m.Name == mMethodName) { mMethod = m; break; }
		if (mMethod == null) Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName);
		return mMethod;
	}

	/// <summary>Runs the handler; false when there was nothing to run.</summary>
	public bool Execute()
	{
		if (!isValid) return false;
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		MethodInfo m = FindMethod();
		if (m == null) return false;
		ParameterInfo[] pis = m.GetParameters();
		object[] args = null;
		if (pis.Length > 0)
		{
			Parameter[] ps = parameters;
			args = new object[pis.Length];
			for (int i = 0; i < pis.Length; i++)
			{
				object v = ps[i].value;
				Type want = pis[i].ParameterType;
				if (v is GameObject go && typeof(Component).IsAssignableFrom(want)) v = go.GetComponent(want);
				else if (v is Component c && want == typeof(GameObject)) v = c.gameObject;
				if (v == null && want.IsValueType) v = Activator.CreateInstance(want);
				args[i] = v;
			}
		}
		try { m.Invoke(mTarget, args); }
		catch (TargetInvocationException e) when (e.InnerException != null)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	public override string ToString()
	{
		return mTarget ? mTarget.GetType().Name + "." + mMethodName : (mCallback != null ? mMethodName : "[delegate]");
	}

	/// <summary>Makes the list hold only the callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	/// <summary>
	/// Runs every handler in the list in order. A handler may change the list while it runs (Set, Clear, Add); the
	/// run then goes on with what the list holds after it.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count;)
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				++i;
				continue;
			}
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot)
			{
				list.RemoveAt(i);
				continue;
			}
			++i;
		}
	}
}

/// <summary>Helpers used across the UI.</summary>
public static class NGUITools
{
	static float s_SoundVolume = 1f;

	/// <summary>The volume of UI sounds, 0 to 1.</summary>
	public static float soundVolume
	{
		get { return s_SoundVolume; }
		set { s_SoundVolume = Math.Clamp(value, 0f, 1f); }
	}

	/// <summary>The screen size in pixels.</summary>
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	/// <summary>
	/// Instantiates the prefab as a child of parent, at the parent's origin with no rotation and unit scale, on the
	/// parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = parent != null
			? (GameObject)UnityEngine.Object.Instantiate(prefab, parent.transform)
			: (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Whether the object exists and is active in the hierarchy.</summary>
	public static bool GetActive(GameObject go)
	{
		return go && go.activeInHierarchy;
	}

	/// <summary>The component on the object or the nearest parent that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}
