// Stand-in for UnityEngine.Resources and TextAsset (the Unity engine is not available here): files under the
// Resources folder beside the program; objects the host puts at a path; a blank placeholder for any other path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Host = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		/// <summary>The folder read by Load; by default "Resources" beside the program.</summary>
		public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Puts an object (such as a prefab made with <see cref="CreatePrefab"/>) at a Resources path.</summary>
		public static void SetAsset(string path, Object asset) { s_Host[path] = asset; }

		/// <summary>An empty GameObject that belongs to no scene, to be filled and put at a path as a prefab.</summary>
		public static GameObject CreatePrefab(string name) { return GameObject.CreateAsset(name); }

		internal static void ClearHostAssets()
		{
			s_Host.Clear();
			s_Loaded.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_Host.TryGetValue(path, out Object host)) return systemTypeInstance.IsInstanceOfType(host) ? host : null;
			string key = path + "|" + systemTypeInstance.Name;
			if (s_Loaded.TryGetValue(key, out Object cached) && cached) return cached;
			Object made = Make(path, systemTypeInstance);
			if (made != null) s_Loaded[key] = made;
			return made;
		}

		static Object Make(string path, Type type)
		{
			string name = Path.GetFileName(path);
			string file = FindFile(path);
			if (type == typeof(TextAsset) || (type == typeof(Object) && file != null && !file.EndsWith(".png")))
				return file != null ? new TextAsset(name, File.ReadAllBytes(file)) : null;
			if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				Texture2D tex = Texture2D.Blank(name);
				if (file != null && file.EndsWith(".png")) tex.LoadImage(File.ReadAllBytes(file));
				return tex;
			}
			if (type == typeof(AudioClip)) return AudioClip.Create(name, 1f);
			if (type == typeof(Object) && file != null) return Make(path, typeof(Texture2D));
			if (type == typeof(Object) || type == typeof(GameObject)) return GameObject.CreateAsset(name);
			return null;
		}

		static string FindFile(string path)
		{
			string basePath = Path.Combine(Folder, path);
			foreach (string ext in new[] { ".txt", ".json", ".csv", ".bytes", ".png" })
				if (File.Exists(basePath + ext)) return basePath + ext;
			return null;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static void UnloadUnusedAssets() { }
	}
}
