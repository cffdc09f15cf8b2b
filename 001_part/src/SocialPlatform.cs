/*
 * Wraps Google Play Games through Unity's Social API. Auth activates the platform, authenticates
 * the local user and stores the outcome in UserConfig, which isCancel reads back. Achievements are
 * reported at full progress.
 */
using UnityEngine;


public class SocialPlatform : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static bool isCancel() {
		return (UserConfig.GetSocialPlatform() == SOCIAL_PLATFORM.CANCEL);
	}

	public static void Auth() {

		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;	
		GooglePlayGames.PlayGamesPlatform.Activate ();

		// The callback runs asynchronously; until it does, the stored social platform state keeps
		// its previous value.
		Social.localUser.Authenticate ((bool success) => {
			Debug.Log ("PlayGamesPlatform Authenticate : " + success);
			if (success) {
				UserConfig.SetSocialPlatform (SOCIAL_PLATFORM.LOGGEDIN);
			} else {
				UserConfig.SetSocialPlatform (SOCIAL_PLATFORM.CANCEL);
			}
			return;
		}
		);
	}

	public static void ShowAchievementsUI() {
		Debug.Log ("ShowAchievementsUI : " );
		Social.ShowAchievementsUI ();
	}

	public static void AddAchievement(string id) {

		Debug.Log ("AddAchievement : " + id );
	
		// 100.0 marks the achievement as complete; the success result is only logged.
		Social.ReportProgress (id, 100.0d, (bool success) => {
			Debug.Log ("AddAchievement : " + id + " " + success );
			return;
		}
		);
	}
}
