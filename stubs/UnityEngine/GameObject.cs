// Stand-in for UnityEngine.GameObject (the Unity engine is not available here): components, activation with
// Awake/OnEnable/OnDisable, Find by name or path, SendMessage, and cloning for Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_KeepOnLoad;
		internal bool m_IsAsset;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset) EngineHost.Register(this);
		}

		/// <summary>A GameObject that belongs to no scene (a prefab or a bundle's asset).</summary>
		internal static GameObject CreateAsset(string name) { return new GameObject(name, true); }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || m_IsAsset) return false;
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) EngineHost.OnActiveChanged(this, after);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in m_Transform.SelfAndDescendants().ToList()) t.gameObject.SetActive(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (activeInHierarchy) EngineHost.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type && !c.m_Destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			foreach (Transform t in m_Transform.SelfAndDescendants())
				if (includeInactive || t.gameObject.activeInHierarchy || t.gameObject.m_IsAsset)
					list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>
		/// Parents are searched whether active or not in this stub, unlike Unity, whose
		/// GetComponentInParent by default returns components only from active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && !o)) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		/// <summary>
		/// A message that no behaviour on this object can receive is dropped silently in this stub,
		/// unlike Unity, which by default logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in m_Components.ToList())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) EngineHost.Call(mb, methodName, value, value != null);
		}

		/// <summary>Finds an active object by name, or by a path such as "Singleton/SoundManager".</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}

		/// <summary>Copies a hierarchy as Instantiate does, references inside it pointed at the copies, then wakes it.</summary>
		internal static GameObject CloneTree(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyObject(original, map);
			root.name = original.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Value is Component c && !(c is Transform)) EngineHost.CopyFields((Component)pair.Key, c, map);
			if (parent != null) root.transform.SetParent(parent, false);
			root.transform.localPosition = original.transform.localPosition;
			root.transform.localRotation = original.transform.localRotation;
			root.transform.localScale = original.transform.localScale;
			if (root.activeInHierarchy) EngineHost.OnActiveChanged(root, true);
			return root;
		}

		static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, false);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.CopyLocal(src.transform);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = dst;
				dst.m_Components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.m_Children.ToList())
			{
				if (child.gameObject.m_Destroyed) continue;
				GameObject cc = CopyObject(child.gameObject, map);
				cc.transform.SetParent(dst.transform, false);
				cc.transform.CopyLocal(child);
			}
			return dst;
		}
	}
}
