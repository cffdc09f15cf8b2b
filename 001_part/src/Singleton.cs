/*
 * Builds the long-lived root object at startup. It loads localization and sets the language, then
 * collects platform components from its children and initializes them. It also sets the
 * quit-dialog texts and starts notification checks. The order matters: the CSV must be loaded
 * before Localization.Get reads dialog texts, and Platform.Init must run before
 * Platform.PlatformUtil is used.
 */
using UnityEngine;



/// <summary>
/// シーンをまたいで存在させておきたいオブジェクトをまとめる.
/// </summary>
public class Singleton : MonoBehaviour {


	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	public void Awake () 
	{
		// DontDestroyOnLoad on a component keeps its whole GameObject across scene loads,
		// including the children reparented below.
		DontDestroyOnLoad(this);

		TextAsset csv = Resources.Load("Localization/Localization", typeof(TextAsset)) as TextAsset;
		
		if (csv != null)
		{
			Localization.LoadCSV(csv, false);
		}
		
		//Langcodeを取得する
		Localization.language = UserConfig.GetLang();
		
		//PopDataのテキストにも変更を伝える
		TextData.SetTextLanguage(Localization.language);




		//プラットフォーム依存のインスタンスを取得する.
		PlatformUtilObject util			= this.GetComponentInChildren<PlatformUtilObject>();
		NetworkStatusObject networkstatus	= this.GetComponentInChildren<NetworkStatusObject>();
		NotificationManager notification	= this.GetComponentInChildren<NotificationManager>();
		SessionCheck sessioncheck			= this.GetComponentInChildren<SessionCheck>();
		LocalNotify localnotify =  this.GetComponentInChildren<LocalNotify>();

		// LocalNotify is initialized before Platform.Init runs.
		localnotify.Init ();

		//機能の初期化処理 
		Platform.Init(util, networkstatus);
				
		// Platform.Init assigns the util only while none is stored, so if Awake runs again these
		// texts go to the first util.
		Platform.PlatformUtil.quitDlgTitle	= Localization.Get("Dialog.QuitTitle");
		Platform.PlatformUtil.quitDlgMess	= Localization.Get("Dialog.QuitMess");
		Platform.PlatformUtil.quitDlgYes		= Localization.Get("Dialog.QuitYes");
		Platform.PlatformUtil.quitDlgNo		= Localization.Get("Dialog.Cancel");

		//通知チェックを開始する.
		notification.StartNotificationCheck();

		//シングルトンの階層構造を整える.
		util.transform.parent				= this.transform;
		networkstatus.transform.parent		= this.transform;
		notification.transform.parent		= this.transform;
		sessioncheck.transform.parent 		= this.transform;
		localnotify.transform.parent		= this.transform;
	}
}
