// Stand-in for the Unity player loop (the Unity engine is not available here). The start program and the tests
// drive it: one RunFrame call runs Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys and
// a pending scene load, and advances the clock by a fixed step, so runs are deterministic.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Seconds that one frame advances the clock.</summary>
		public const float FrameStep = 1f / 30f;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string s_PendingLevel;
		static string s_Root;

		/// <summary>Scene builders by scene name; a scene with none loads empty (scenes are Unity assets, not here).</summary>
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

		/// <summary>Scene names by build index.</summary>
		public static readonly List<string> BuildScenes = new List<string> { "Start", "Login", "Menu", "RhythmGame", "Error", "Maintenance" };

		/// <summary>Raised once a frame after Update, for stand-ins that move with the clock (audio, input).</summary>
		internal static event Action FrameTick;

		/// <summary>Raised at the start of each frame.</summary>
		internal static event Action FrameBegin;

		/// <summary>The folder that holds the app's data folders; set by the host before the app runs.</summary>
		public static string RootPath
		{
			get
			{
				if (s_Root == null) RootPath = Path.Combine(Path.GetTempPath(), "unity-standin");
				return s_Root;
			}
			set
			{
				s_Root = value;
				Directory.CreateDirectory(value);
				PlayerPrefs.Reload();
			}
		}

		/// <summary>Destroys every object, stops all work and resets the clock, for a fresh run.</summary>
		public static void Reset(string rootPath)
		{
			foreach (GameObject go in s_Objects.ToList()) DestroyNow(go, false);
			s_Objects.Clear();
			s_Destroys.Clear();
			s_PendingLevel = null;
			Resources.ClearHostAssets();
			Time.Reset();
			Caching.CleanCache();
			Application.loadedLevelName = BuildScenes[0];
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			RootPath = rootPath;
		}

		/// <summary>Runs one frame.</summary>
		public static void RunFrame()
		{
			Time.Advance(FrameStep);
			for (int i = 0; i < 20 && WWW.s_InFlight > 0; i++) System.Threading.Thread.Sleep(1);
			FrameBegin?.Invoke();
			var behaviours = LiveBehaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.m_Started || !mb.m_Awoken || !Live(mb)) continue;
				mb.m_Started = true;
				Call(mb, "Start", null, false);
			}
			foreach (MonoBehaviour mb in behaviours) if (mb.m_Started && Live(mb)) Call(mb, "Update", null, false);
			StepCoroutines(false);
			FrameTick?.Invoke();
			foreach (MonoBehaviour mb in LiveBehaviours()) if (mb.m_Started && Live(mb)) Call(mb, "LateUpdate", null, false);
			StepCoroutines(true);
			ProcessDestroys();
			if (s_PendingLevel != null) LoadPendingLevel();
		}

		/// <summary>Runs frames for the given seconds of the frame clock.</summary>
		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameStep);
			for (int i = 0; i < frames; i++) RunFrame();
		}

		/// <summary>Runs frames until the condition holds or the seconds run out; returns whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			int frames = (int)Math.Ceiling(maxSeconds / FrameStep);
			for (int i = 0; i < frames; i++)
			{
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}

		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (GameObject go in s_Objects.ToArray())
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb)) continue;
					foreach (Coroutine co in mb.m_Coroutines.ToArray())
					{
						if (mb.m_Destroyed || !go.activeInHierarchy) { co.Stop(); continue; }
						if (co.m_LastFrame == Time.frameCount && !endOfFrame) continue;
						if (co.Ready(endOfFrame)) co.Step();
					}
				}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var co = new Coroutine(owner, routine, name);
			owner.m_Coroutines.Add(co);
			co.Step();
			// As in Unity, a coroutine that ends before its first yield gives no handle (null).
			return co.m_Done ? null : co;
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static IEnumerable<GameObject> AllObjects() { return s_Objects.Where(o => !o.m_Destroyed).ToArray(); }

		/// <summary>Runs Awake (once) and OnEnable for a component of an active object.</summary>
		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake", null, false);
			}
			if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null, false);
		}

		internal static void OnActiveChanged(GameObject go, bool active)
		{
			foreach (Transform t in go.transform.SelfAndDescendants().ToList())
			{
				if (!t.gameObject.m_ActiveSelf) continue;
				foreach (Component c in t.gameObject.m_Components.ToList())
				{
					if (!(c is MonoBehaviour mb)) continue;
					if (active) Awaken(mb);
					else
					{
						foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Stop();
						if (mb.m_Awoken && mb.m_Enabled) Call(mb, "OnDisable", null, false);
					}
				}
			}
		}

		/// <summary>Finds a message method by name on the most derived class, private ones included.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount)
					?? (argCount == 0 ? null : t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0));
			if (found == null && argCount == 0)
				for (Type t = type; t != null && found == null; t = t.BaseType)
					found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1 && m.GetParameters()[0].IsOptional);
			s_Methods[key] = found;
			return found;
		}

		/// <summary>Calls a message method if the behaviour has one; an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour mb, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, withArg ? 1 : 0);
			if (m == null) return;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { withArg ? arg : Type.Missing };
			object result;
			try { result = m.Invoke(mb, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			if (result is IEnumerator routine && !mb.m_Destroyed) StartCoroutine(mb, routine, name);
		}

		internal static void QueueDestroy(Object obj, float at) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

		static void ProcessDestroys()
		{
			foreach (var pair in s_Destroys.ToArray())
			{
				if (pair.Value > Time.time + 1e-4f) continue;
				s_Destroys.Remove(pair);
				if (pair.Key) DestroyNow(pair.Key);
			}
		}

		internal static void DestroyNow(Object obj, bool messages = true)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
				{
					GameObject g = t.gameObject;
					bool active = g.activeInHierarchy;
					foreach (Component c in g.m_Components.ToList()) DestroyComponent(c, active, messages);
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
				go.transform.parent?.m_Children.Remove(go.transform);
			}
			else if (obj is Transform tr) DestroyNow(tr.gameObject, messages);
			else if (obj is Component comp)
			{
				DestroyComponent(comp, comp.gameObject.activeInHierarchy, messages);
				comp.gameObject.m_Components.Remove(comp);
			}
			else
			{
				obj.m_Destroyed = true;
				obj.OnDestroyInternal();
			}
		}

		static void DestroyComponent(Component c, bool active, bool messages)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Stop();
				if (messages && mb.m_Awoken)
				{
					if (active && mb.m_Enabled) Call(mb, "OnDisable", null, false);
					Call(mb, "OnDestroy", null, false);
				}
			}
			c.m_Destroyed = true;
			c.OnDestroyInternal();
		}

		internal static void RequestLevel(string name) { s_PendingLevel = name; }

		static void LoadPendingLevel()
		{
			string name = s_PendingLevel;
			s_PendingLevel = null;
			foreach (GameObject go in s_Objects.ToList())
				if (go.transform.parent == null && !go.m_KeepOnLoad && !go.m_Destroyed) DestroyNow(go);
			Application.loadedLevelName = name;
			Debug.Log("[EngineHost] scene \"" + name + "\" loaded");
			if (SceneBuilders.TryGetValue(name, out Action build)) build();
		}

		/// <summary>Copies what Instantiate copies from one component to its clone: the serialized fields (every field
		/// of a stand-in type), with references into the copied hierarchy pointed at the copies.</summary>
		internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			dst.m_Enabled = src.m_Enabled;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool standIn = t.Assembly == typeof(EngineHost).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!standIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (value is Array arr)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value != null && !(value is string) && !(value is Delegate) && value.GetType().IsClass && value.GetType().IsSerializable && !(value is IEnumerable))
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, f.IsNotSerialized ? null : Remap(f.GetValue(value), map));
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
