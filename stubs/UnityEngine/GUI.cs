// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIStyleState, GUILayoutOption, TextAnchor):
// nothing is drawn here, so no button is ever clicked, scroll positions and selections stay as passed, and styles only keep their values.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight,
	}

	/// <summary>Text colour of one state of a style.</summary>
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	/// <summary>How GUI text is laid out and coloured.</summary>
	public class GUIStyle
	{
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	/// <summary>A fixed width or height for a GUILayout element.</summary>
	public sealed class GUILayoutOption
	{
		internal enum Kind { Width, Height }

		internal readonly Kind kind;
		internal readonly float value;

		internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
	}

	public class GUI
	{
		/// <summary>Drawing order of OnGUI scripts (lower is in front); kept only.</summary>
		public static int depth { get; set; }

		/// <summary>Nothing is drawn, so the button is never clicked.</summary>
		public static bool Button(Rect position, string text) { return false; }

		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }

		/// <summary>Nothing scrolls, so the position comes back unchanged.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView() { }

		public static void Label(string text, params GUILayoutOption[] options) { }

		/// <summary>Nothing is clicked, so the selection comes back unchanged.</summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
	}
}
