// Stand-in for UnityEngine's device side (Screen, Input, SystemInfo, the old Profiler) and the empty UI,
// SceneManagement and Profiling namespaces; no phone here, so the host sets screen size and mouse state.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>Screen size in pixels; 640x1136 until the host calls SetResolution.</summary>
	public static class Screen
	{
		static int s_Width = 640;
		static int s_Height = 1136;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }

		/// <summary>Sets the screen size (host and tests).</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
		}
	}

	/// <summary>
	/// Mouse (single touch) state set by the host with SetMouse. GetMouseButtonDown/Up are true for the one frame
	/// after the press or release: NextFrame runs at the start of every frame (EngineHost.FrameBegin).
	/// </summary>
	public static class Input
	{
		static Input() { EngineHost.FrameBegin += NextFrame; }

		static bool s_Pressed;
		static Vector3 s_Position;
		// Changes since the last frame started, and the ones the current frame reports.
		static bool s_PendingDown, s_PendingUp;
		static bool s_Down, s_Up;

		public static Vector3 mousePosition { get { return s_Position; } }

		/// <summary>Button 0 is the touch; other buttons are never pressed.</summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_Pressed; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }

		/// <summary>
		/// Presses or releases the touch at pos (pixels, origin bottom-left), for the host and tests. A press and a
		/// release before the same frame both show in that frame.
		/// </summary>
		public static void SetMouse(bool down, Vector3 pos)
		{
			s_Position = pos;
			if (down == s_Pressed) return;
			s_Pressed = down;
			if (down) s_PendingDown = true; else s_PendingUp = true;
		}

		/// <summary>Starts a frame: the changes made since the last frame become this frame's Down/Up.</summary>
		internal static void NextFrame()
		{
			s_Down = s_PendingDown;
			s_Up = s_PendingUp;
			s_PendingDown = s_PendingUp = false;
		}
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop,
	}

	/// <summary>The device as the app sees it: an Android phone.</summary>
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }

		/// <summary>Digits-only version token, as UserConfig parses it.</summary>
		public static string operatingSystem { get { return "Android OS 8.1.0 / API-27"; } }

		/// <summary>Megabytes.</summary>
		public static int systemMemorySize { get { return 2048; } }

		/// <summary>Stable for one data root: a hash of EngineHost.RootPath, 32 hex digits like a device id.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string root = EngineHost.RootPath ?? string.Empty;
				byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(root));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	/// <summary>The old UnityEngine.Profiler: heap size from the .NET collector.</summary>
	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}
}

namespace UnityEngine.UI
{
	// The app imports this namespace and uses nothing from it.
	internal static class NamespacePlaceholder { }
}

namespace UnityEngine.SceneManagement
{
	// The app imports this namespace and uses nothing from it.
	internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Profiling
{
	// The app imports this namespace and uses nothing from it.
	internal static class NamespacePlaceholder { }
}
