// Stand-in for the Google Play Games plug-in's PlayGamesPlatform (no Play services here): Activate only records that it was called; sign-in then goes through the engine stand-in's Social, which refuses it.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }

		internal static bool Activated { get; private set; }

		public static void Activate()
		{
			Activated = true;
			if (DebugLogEnabled) {
				Debug.Log("PlayGamesPlatform: activated (stand-in, sign-in is refused)");
			}
		}
	}
}
