// Stand-in for UnityEngine's Social API and UnityEngine.SocialPlatforms.ILocalUser (no game service here):
// sign-in is refused (each request is counted), the achievements screen shows nothing, and reported progress is kept in a list and refused (not signed in).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser s_LocalUser = new LocalUser();
		static readonly List<KeyValuePair<string, double>> s_Reported = new List<KeyValuePair<string, double>>();

		public static ILocalUser localUser { get { return s_LocalUser; } }

		/// <summary>No screen here; does nothing.</summary>
		public static void ShowAchievementsUI() { }

		/// <summary>Keeps (id, progress) and answers failure: no one is signed in.</summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			s_Reported.Add(new KeyValuePair<string, double>(achievementID, progress));
			if (callback != null) callback(false);
		}

		/// <summary>How many times sign-in has been asked for so far (host and tests).</summary>
		public static int authenticateRequests { get; private set; }

		/// <summary>Every ReportProgress call so far, oldest first (host and tests).</summary>
		public static IReadOnlyList<KeyValuePair<string, double>> reportedProgress { get { return s_Reported; } }

		sealed class LocalUser : ILocalUser
		{
			/// <summary>Sign-in is refused: the callback gets false at once.</summary>
			public void Authenticate(Action<bool> callback)
			{
				authenticateRequests++;
				if (callback != null) callback(false);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>The signed-in player of the game service.</summary>
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}
