// Stand-in for UnityEngine.Application and Debug (the Unity engine is not available here): scene loading through
// EngineHost, data folders under EngineHost.RootPath, URLs opened are recorded, the log goes to standard output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>URLs the app asked the phone to open, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static string loadedLevelName { get; internal set; } = "Start";
		public static int loadedLevel { get { return EngineHost.BuildScenes.IndexOf(loadedLevelName); } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0.0";

		/// <summary>The device's network state; reachable by local area network until the host or a test says otherwise.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("data"); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }

		static string Folder(string name)
		{
			string path = Path.Combine(EngineHost.RootPath, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }

		public static void LoadLevel(int index) { EngineHost.RequestLevel(EngineHost.BuildScenes[index]); }

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Debug.Log("[Application] OpenURL " + url);
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
		public static void Break() { }
	}
}
