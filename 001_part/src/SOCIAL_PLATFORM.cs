/// <summary>
/// ソーシャルプラットフォーム（実績）へのログイン状態.
/// PlayerPrefs "soci" に int で保存される.
/// </summary>
public enum SOCIAL_PLATFORM {
	INIT,		// 未設定
	CANCEL,		// ログインを断った
	LOGGEDIN,	// ログイン済み
}
