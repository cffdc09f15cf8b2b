/*
 * Runs the title and login screen. Each frame, Update advances a timed ACTION state machine whose
 * stages fade in the logos, pan the background, reveal the title and buttons, and finally start
 * the login coroutine. On the first frame LoadTitle runs as a coroutine. It posts the login
 * request, marks the player as new when the server reports no data or no session values, resets
 * tutorial entries from PlayerPrefs, downloads sound clips into seDic_ and registers some of them
 * with the sound manager. The state machine waits in LOAD until loadCorountine_ is cleared, so the
 * stages that play those clips start only after the download. Pressing start moves to GAMESTART,
 * whose animation launches UESR_LOGIN to create a user if needed and open the menu scene.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LoginControl : AppBaseControl {
	#region 定数
	private const string RESPONSE_CODE_LOGINS_USER_CREATE_ERROR = "2";
	private const string RESPONSE_CODE_LOGINS_USER_NONAME_ERROR = "3";
	private const string RESPONSE_CODE_LOGINS_USER_UID_ERROR = "4";
	/// <summary>
	/// When login returns a non-ok status with this code, LoadTitle treats the player as new
	/// instead of loading the Error scene.
	/// </summary>
	private const string RESPONSE_CODE_LOGINS_NODATA_ERROR = "5";
	#endregion

	#region ユーザーデータ
	/// <summary>
	/// Top-level fields of a login or create response, filled by
	/// JsonMapper.ToObject&lt;UserData&gt;. LoadTitle and UESR_LOGIN branch on status and
	/// response_code.
	/// </summary>
	public class UserData {
		public string status;
		public string response_code;
		public string asset_version;
	}
	#endregion
	#region レスポンスデータ
	/// <summary>
	/// Contents of a response's "data" object, built by getUserData. uuid, sid and mid must all be
	/// present for a session to be set up, and OnClickMailer puts mid and info_code into the mail
	/// body.
	/// </summary>
	public class ResData {
		public string uuid;
		public string mid;
		public string sid;
		public string info_code;
		public string user_code;
	}

	#endregion

	#region クラス外変数
	PlayerData playerData = new PlayerData();

	AssetBundleControl assetBundleControl;
	private ScreenTapEffectManager screenTapEffectManager;
	#endregion

	#region クラス内変数
	/// <summary>
	/// SetAction(GAMESTART) sets this to true, so OnClickStartButton ignores repeat presses.
	/// UESR_LOGIN reuses it to decide whether to load the menu, and resets it to false at its end.
	/// </summary>
	private bool clickButton = false;
	/// <summary>
	/// Clips keyed by the resource names in seList_, filled once LoadTitle's download finishes. The
	/// animation stages and SetAction(GAMESTART) index into it, so they may only run after that
	/// point.
	/// </summary>
	private Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Last response parsed by a connect callback's FINISH branch. LoadTransfer reads response_code
	/// and status from it.
	/// </summary>
	private JsonData jsonData;
	private ConnectContainer con;
	/// <summary>
	/// Set by getUserData whenever the response has a non-empty data object. OnClickMailer reads
	/// mid and info_code from it.
	/// </summary>
	ResData data_ = null;
	#endregion

	#region メンバ変数
	[SerializeField]
	private GameObject m_ObjStartButton;
	[SerializeField]
	private UICamera m_UICamera;
	[SerializeField]
	private GameObject m_CompanyLogoObj;
	[SerializeField]
	private GameObject m_MenuDialogObj;
    [SerializeField]
	private GameObject m_QADialogObj;
    [SerializeField]
	private GameObject m_TransferDialogObj;
    [SerializeField]
	private UILabel Lbltransfer;

	/// <summary>
	/// True when login found no existing user. It makes Ui_In show the transfer button instead of
	/// the menu button, and makes UESR_LOGIN call the create API.
	/// </summary>
	bool m_NewUser = false;
	#endregion

	#region public静的変数
	/// <summary>
	/// SE再生リスト
	/// </summary>
	private string[] seList_ = null;
	#endregion
	#region public変数
	GameObject loadObj;
	SoundManager soundManager;
	#endregion
	#region サーバー接続
	/// <summary>
	/// ユーザー管理
	/// </summary>
	/// <param name="stat">Stat.</param>
	/// <param name="container">Container.</param>
	void CB_USER_MANAGE (ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat) {
		case ConnectStatus.INIT:
			// Login and create requests identify the device by its UDID.
			container.post.Add ("udid", UserConfig.GetUDID ());
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			string json = container.www.text;
			jsonData = JsonMapper.ToObject (json);
			break;
		case ConnectStatus.ERROR:
			LoadTransition.Load("Error",LoadTransition.FADE_TIME,Color.white,null,null);
			break;
		}
	}

    /// <summary>
    /// Callback for the transfer API. It sends the code typed into Lbltransfer together with this
    /// device's UDID, and on finish stores the parsed reply in jsonData for LoadTransfer.
    /// </summary>
    void CB_TRANSFER_MANAGE (ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat) {
        case ConnectStatus.INIT:
                string s = Lbltransfer.text;
                string udid = UserConfig.GetUDID ();
			    container.post.Add ("code", s);
			    container.post.Add ("udid", udid);
			break;
        case ConnectStatus.VALIDATE:
			break;
        case ConnectStatus.FINISH:
                string json = container.www.text;
                jsonData = JsonMapper.ToObject (json);
			break;
        case ConnectStatus.ERROR:
                LoadTransition.Load("Error",LoadTransition.FADE_TIME,Color.white,null,null);
			break;
		}
	}
	#endregion

	#region 虹作状況ログ用
	#region  アクション状態管理
	#endregion
	//--------------------------
	#region 動いてるもの
	[SerializeField]private UIPanel pnl;
	[SerializeField]private GameObject obj_Logo;
	[SerializeField]private UIWidget wgt_Logo;
	[SerializeField]private UIWidget wgt_Logo_Base;
	[SerializeField]private UISprite spr_Bg;
	private Vector3 vec3_StartBg;
	[SerializeField]private UISprite spr_Sky;
	[SerializeField]private UISprite spr_Sky_Rainbow;
	[SerializeField]private UISprite spr_Char;
	private float sprChar_Alpha;

	[SerializeField]private UISprite spr_TitleLogo;
	private Vector3 vec3_EndTitleLogo;
	[SerializeField]private UISprite spr_ProjectLogo;
	[SerializeField]private UISprite spr_LogoRainbow;
	[SerializeField]private UISprite spr_SubTitleLogo;
	[SerializeField]private ParticleSystem particle_SubTitle;
	private Vector3 vec3_EndSubTitleLogo;

	[SerializeField]private UIWidget wgt_UI;
	[SerializeField]private UISprite spr_StartButton;
	[SerializeField]private UISprite spr_TansferBtn;
	private Vector3 vec3_EndTansferBtn;
	[SerializeField]private UISprite spr_MenuBtn;
	private Vector3 vec3_EndMenuBtn;
	[SerializeField]private UISprite spr_GameStartBg;

	[SerializeField]private DebugServerSwitcher debug_;
	[SerializeField]private GameObject debugButton;
	#endregion
	//--------------------------
	#region 動かす呼出
	Coroutine loadCorountine_;
	#endregion
	#endregion
	public enum ACTION {
		NONE=0,	//何もしてない時間
		LOAD,	//ロード
		LOGO_IN,	//ロゴイン
		CAMERA_DOWN,	//カメラダウン
		TITLE_IN,	//タイトルイン
		UI_IN,	//ボタンのUIイン
		UI_WAIT,	//ボタンを押して開始するまで
		GAMESTART,	//ゲームスタート！
		MAX,
	}
	ACTION action;
	float actionStartTime;

	/// <summary>
	/// Hides the debug button until LoadTitle finishes in a debug build and shows the company logo.
	/// After the base setup it runs Init, which lays out the sprites and sets ACTION.NONE so that
	/// the first Update starts loading.
	/// </summary>
	public override void Awake ()
	{
		Debug.Log("*** LoginControl.Awake()");

		debugButton.SetActive(false);
		
		m_CompanyLogoObj.SetActive(true);
		
		base.Awake ();
		Init();
	}
	
	/// <summary>
	/// Fetches the shared managers that LoadTitle, the button handlers and the animation stages
	/// use. Start runs before the first Update, which starts LoadTitle, so soundManager is set
	/// before that coroutine reaches its sound code. Any BGM still playing is faded out over one
	/// second.
	/// </summary>
	private void Start()
	{
		Debug.Log ("*** AppBaseControl.Start()");
		init ();
		soundManager = GetSoundManager ();
		screenTapEffectManager = GetScreenTapEffectManager ();
		screenTapEffectManager.SetScreenTapEffectParent (transform);
		CommonDialog.self.SetSoundManager (soundManager);
        if (soundManager.isPlayBgm)
        {
            soundManager.BgmStop(1.0f);
        }
	}
	/// <summary>
	/// Loads the title.
	/// </summary>
	/// <returns>The title.</returns>
	IEnumerator LoadTitle()
	{
		// Shows a long loading panel under this object, ended later by PnlLoading.self.EndLoad
		// near the end of this coroutine.
		loadObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Common/PnlLoading_Long"))as GameObject;
		loadObj.transform.parent = transform;
		loadObj.transform.localPosition = Vector3.zero;
		loadObj.transform.localScale = Vector3.one;
		loadObj.GetComponent<PnlLoading>().StartLoad();
		Debug.Log("PlayGamesPlatform Activate : " + UserConfig.GetSocialPlatform());
		// Social sign-in is attempted unless SocialPlatform reports it as cancelled.
		if(SocialPlatform.isCancel() == false)
		{
			SocialPlatform.Auth();
		}
		yield return new WaitForSeconds(0.5f);
		Debug.Log ("User Check ....");
		var obj = GameObject.Find("Singleton");
		DeviceToken dt = obj.GetComponentInChildren<DeviceToken>();
		StartCoroutine(dt.GetDeviceToken());
		assetBundleControl = obj.GetComponentInChildren<AssetBundleControl>();
		// Login POST. CB_USER_MANAGE adds the UDID, and the loop below polls con.isActive every
		// frame until the request ends.
		con = GetConnect ().Post (ConnectConfig.ApiType.UESR_LOGIN, Connect.ResultType.JSON, true, false, CB_USER_MANAGE,null,10.0f);
		while (con.isActive) {
			yield return null;
		}
		// Stopping here leaves loadCorountine_ set, so GetLoadEnd stays false and the state
		// machine does not leave LOAD.
		if (con.errorType != Connect.ErrorTypeID.None) {
			yield break;
		}
		UserData response = JsonMapper.ToObject<UserData>(con.responseString);
		// There are three outcomes. A non-ok status with any other code goes to Error. A non-ok
		// status with code 5 means this device has no account, so the player is new. An ok status
		// needs getUserData to find uuid, sid and mid; if any is missing, the player is also
		// treated as new.
		if (response.status != "ok" && response.response_code != RESPONSE_CODE_LOGINS_NODATA_ERROR) {
			LoadTransition.Load("Error",LoadTransition.FADE_TIME,Color.white,null,null);
			yield break;
		}
		else if (response.status != "ok" && response.response_code == RESPONSE_CODE_LOGINS_NODATA_ERROR) {
			m_NewUser = true;
		}
		else {

			//ユーザーデータを取得
			bool isCheck = getUserData(con.www.text);
			if (!isCheck)
			{
				Debug.Log("Don't Get Sid");
				m_NewUser = true;
			}
		}

		// チュートリアルの保存されたデータを読み込む
		List<AppConfig.TUTORIAL_ID> list_tutorial = new List<AppConfig.TUTORIAL_ID>(AppConfig.tutorialDic.Keys);
		int list_Count_ = 0;
		// Keys are taken in the dictionary's enumeration order and paired by position with these
		// seven names, so the names must follow that order and the dictionary must not hold more
		// than seven keys.
		string[] tutorial_Key_ = {"MyPage","MusicList","Roulette","Quiz","PIece","Diary","Alarm"};
		foreach(AppConfig.TUTORIAL_ID key in list_tutorial)
		{
			int read_ = 0;
			string read_Key_ = tutorial_Key_[list_Count_] + "_TUTORIAL";
			// A returning player never sees the MyPage tutorial: its entry is emptied whatever the
			// saved flag says.
			if (!m_NewUser && key == AppConfig.TUTORIAL_ID.MYPAGE)
			{
				AppConfig.tutorialDic[key] = string.Empty;
			}
			// Saved flags are strings under "<name>_TUTORIAL" and default to "0". For example,
			// MusicList_TUTORIAL = "1" empties the second key's entry. A non-numeric saved value
			// makes int.Parse throw.
			read_ = int.Parse(PlayerPrefs.GetString(read_Key_, read_.ToString()));
			if (read_ == 1)
			{
				AppConfig.tutorialDic[key] = string.Empty;
			}
			list_Count_++;
		}

		SoundConfig.SetCharID (AppConfig.CardCharID.MAX, true);
        // Nine resource names: three SEs, the title-call voice and five BGMs. All are downloaded
        // together and then looked up by name in seDic_.
        this.seList_ = new string[9] {
			SoundConfig.SE_ID[SoundConfig.SE_Type.OK],
			SoundConfig.SE_ID[SoundConfig.SE_Type.CANCEL],
            SoundConfig.SE_ID[SoundConfig.SE_Type.ROGIN],
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.TITLE_CALL),
            SoundConfig.BGM_ID[SoundConfig.BGM_Type.LOGIN],
            SoundConfig.BGM_ID[SoundConfig.BGM_Type.QUIZ],
            SoundConfig.BGM_ID[SoundConfig.BGM_Type.COMMON],
            SoundConfig.BGM_ID[SoundConfig.BGM_Type.REZULT],
            SoundConfig.BGM_ID[SoundConfig.BGM_Type.ALBUM]
		};

        DownLoadManager.self.SetResource (this.seList_);
		DownLoadManager.self.LoadStart ();
		// Waits one frame at a time until the download manager reports that loading has ended.
		while (!DownLoadManager.self.GetLoadEnd()) {
			yield return null;
		}

		// Each downloaded clip is stored under its resource name. The LOGIN BGM, the title voice
		// and the ROGIN SE are later played from this dictionary.
		for (int i = 0 ; i < this.seList_.Length ; i++)
		{
			AudioClip audio_ = DownLoadManager.self.GetAudioClip(seList_ [i]);
			this.seDic_.Add (this.seList_ [i], audio_);
		}
		// Instantiated copies of six clips are registered only while the sound manager's SE list
		// is still empty.
		if (soundManager.GetSoundSeList ().Count == 0) {
			AudioClip[] btnSound = new AudioClip[6];
			btnSound[0] = GameObject.Instantiate(this.seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.OK]])as AudioClip;
			soundManager.AddSoundList(SoundConfig.SE_Type.OK.ToString(), SoundManager.SE.BTN_OK, btnSound[0]);
			btnSound[1] = GameObject.Instantiate(this.seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.CANCEL]])as AudioClip;
			soundManager.AddSoundList(SoundConfig.SE_Type.CANCEL.ToString(), SoundManager.SE.BTN_CANCEL, btnSound[1]);
            btnSound[2] = GameObject.Instantiate(this.seDic_[SoundConfig.BGM_ID[SoundConfig.BGM_Type.COMMON]]) as AudioClip;
			soundManager.AddSoundList(SoundConfig.BGM_Type.COMMON.ToString(), SoundManager.SE.BGM_COMMON, btnSound[2]);
            btnSound[3] = GameObject.Instantiate(this.seDic_[SoundConfig.BGM_ID[SoundConfig.BGM_Type.QUIZ]]) as AudioClip;
			soundManager.AddSoundList(SoundConfig.BGM_Type.QUIZ.ToString(), SoundManager.SE.BGM_QUIZ, btnSound[3]);
            btnSound[4] = GameObject.Instantiate(this.seDic_[SoundConfig.BGM_ID[SoundConfig.BGM_Type.REZULT]]) as AudioClip;
			soundManager.AddSoundList(SoundConfig.BGM_Type.REZULT.ToString(), SoundManager.SE.BGM_REZULT, btnSound[4]);
            btnSound[5] = GameObject.Instantiate(this.seDic_[SoundConfig.BGM_ID[SoundConfig.BGM_Type.ALBUM]]) as AudioClip;
            soundManager.AddSoundList(SoundConfig.BGM_Type.ALBUM.ToString(), SoundManager.SE.BGM_ALBUM, btnSound[5]);
		}

		Debug.Log ("User Check End");
		PnlLoading.self.EndLoad ();

		// The debug button appears only in development builds, and only after loading has
		// finished.
		if (Debug.isDebugBuild)
		{
			debugButton.SetActive(true);
		}

		// GetLoadEnd checks this handle, so clearing it lets the next Update move from LOAD to
		// LOGO_IN.
		loadCorountine_ = null;
		yield return null;
	}

	/// <summary>
	/// Releases the manager references, resets the download manager's dictionary when the manager
	/// still exists, then calls destroy().
	/// </summary>
	private void OnDestroy()
	{
		Debug.Log ("*** AppBaseControl.OnDestroy()");
		screenTapEffectManager = null;
		soundManager = null;
		assetBundleControl = null;

		if (DownLoadManager.self != null) {
			DownLoadManager.self.ResetDic();
		}
		destroy();
	}

    // ゲームスタートのボタン押下
	public void OnClickStartButton()
	{
        // Start is ignored in any of these cases: another button is marked in use
        // (SetAction(GAMESTART) sets this mark), the debug server switcher is visible, a tracked
        // coroutine is running, the state is not UI_WAIT, or start was already pressed.
        if (BtnManager.self.GetUsedBtn()) {
            return;
        }
		if (debug_.GetVisible())
			return;
		if (GetLoadEnd() && GetClickOK() && !clickButton)
		{
			SetAction(LoginControl.ACTION.GAMESTART);
		}
	}
	
    // 引き継ぎコードのボタン押下
	public void OnClickTransferButton()
	{
		// Dialog buttons do nothing once the start sequence has begun. ACTION values are ordered,
		// and GAMESTART and MAX sort last.
		if (action >= LoginControl.ACTION.GAMESTART)
		{
			return ;
		}
        this.soundManager.PlaySE (SoundManager.SE.BTN_OK, 1.0f, false);
        // The dialog opens from zero scale and tweens to full size over 0.2 s.
        this.m_TransferDialogObj.SetActive (true);
        this.m_TransferDialogObj.transform.localScale = Vector3.zero;
        TweenScale.Begin (this.m_TransferDialogObj, 0.2f, Vector3.one);
    }
    
    // 引き継ぎコードのOKボタン押下
    public void OnClickTransferDialogOkButton()
    {
		if (action >= LoginControl.ACTION.GAMESTART)
		{
			return ;
		}
        this.soundManager.PlaySE (SoundManager.SE.BTN_OK, 1.0f, false);
        // An empty label, or one still showing the input prompt, gets the failure dialog instead
        // of a request.
        if (this.Lbltransfer.text.Length <= 0 || this.Lbltransfer.text == "コードを入力してください。") {
            CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "引き継ぎ", "送信に失敗しました。");
			return;
		} else {
			// Storing the handle makes GetLoadEnd false while the transfer runs, so the start and
			// mail buttons are ignored.
			loadCorountine_ = StartCoroutine ("LoadTransfer");
		}
    }
    
    #region 引き継ぎコードの取得送信APIリクエスト処理

	/// <summary>
	/// 引き継ぎのロード処理
	/// </summary>
	IEnumerator LoadTransfer()
	{
        // CB_TRANSFER_MANAGE supplies the code and UDID and leaves the parsed reply in jsonData.
        con = GetConnect ().Post (ConnectConfig.ApiType.USER_TRANSFER, Connect.ResultType.JSON, true, false, CB_TRANSFER_MANAGE,null,10.0f);
        while (con.isActive) {
            yield return null;
        }
        if (con.errorType != Connect.ErrorTypeID.None) {
            yield break;
        }
        yield return null;
        // Success needs both response_code 1 and status "ok". Its OK button calls SuccessTransfer.
        int response_code = int.Parse (jsonData ["response_code"].ToString ());
        string status = jsonData ["status"].ToString ();
        if (response_code == 1 && status == "ok") {
            CommonDialog.self.SetOkBtn (SuccessTransfer);
            CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "引き継ぎ", "送信に成功しました。");
        } else {
            CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "引き継ぎ", "送信に失敗しました。");
        }
        // The transfer dialog closes whatever the outcome, and clearing loadCorountine_ makes
        // GetLoadEnd true again.
        this.m_TransferDialogObj.SetActive (false);
		loadCorountine_ = null;
        yield break;
	}
    #endregion

    public void SuccessTransfer()
    {
		// Reloading the Login scene restarts the whole title sequence, including LoadTitle's login
		// request.
		LoadTransition.Load("Login",LoadTransition.FADE_TIME,Color.white,null,null);
    }

    // 引き継ぎコードのキャンセルボタン押下
    public void OnClickTransferDialogCancelButton()
    {
        this.soundManager.PlaySE (SoundManager.SE.BTN_CANCEL, 1.0f, false);
        this.m_TransferDialogObj.SetActive (false);
    }
	
    // メニューボタン押下
	public void OnClickMenuButton()
	{
		if (action >= LoginControl.ACTION.GAMESTART)
		{
			return ;
		}
		this.soundManager.PlaySE (SoundManager.SE.BTN_OK, 1.0f, false);
		this.m_MenuDialogObj.SetActive (true);
		this.m_MenuDialogObj.transform.localScale = Vector3.zero;
		TweenScale.Begin(this.m_MenuDialogObj, 0.2f, Vector3.one);
	}
	
    // メニューのキャンセルボタン押下
	public void OnClickMenuCancelButton()
	{
		this.soundManager.PlaySE (SoundManager.SE.BTN_CANCEL, 1.0f, false);
		this.m_MenuDialogObj.SetActive (false);
	}
	
    // よくあるご質問ボタン押下
	public void OnClickQAButton()
	{
		if (action >= LoginControl.ACTION.GAMESTART)
		{
			return ;
		}
		// The FAQ is reached from the menu dialog, so the menu closes before the FAQ opens.
		this.m_MenuDialogObj.SetActive (false);
		this.soundManager.PlaySE (SoundManager.SE.BTN_OK, 1.0f, false);
		this.m_QADialogObj.SetActive (true);
		this.m_QADialogObj.transform.localScale = Vector3.zero;
		TweenScale.Begin(this.m_QADialogObj, 0.2f, Vector3.one);
	}
	
    // よくあるご質問のキャンセルボタン押下
	public void OnClickQACancelButton()
	{
		this.soundManager.PlaySE (SoundManager.SE.BTN_CANCEL, 1.0f, false);
		this.m_QADialogObj.SetActive (false);
	}
	
    // キャッシュクリアボタン押下
	public void OnClickCacheClearButton()
	{
		if (action >= LoginControl.ACTION.GAMESTART)
		{
			return ;
		}
		this.soundManager.PlaySE(SoundManager.SE.BTN_OK, 1.0f, false);
		this.m_MenuDialogObj.SetActive(false);
		string title = "キャッシュクリア";
		string str = "リソースのキャッシュをクリアし、\n" + "最新のデータに更新することで、\n" + "動作が軽くなることがあります。\n" + "※ゲームデータは削除されません。\n\n";
		str += "キャッシュクリアしますか？";
		// The two-button dialog's OK runs StartCacheClear.
		CommonDialog.self.SetOkBtn(this.StartCacheClear);
		CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON, title, str);
	}

    // キャッシュクリア開始
    public void StartCacheClear()
    {
        // Clears the asset bundles and Unity's cache, then reloads Login so that LoadTitle runs
        // again and fetches its resources.
        assetBundleControl.ClearAssetBundles (true);
		Caching.CleanCache();

		LoadTransition.Load("Login",LoadTransition.FADE_TIME,Color.white,null,null);
    }
	
    // メーラーのお問い合わせボタン押下
	public void OnClickMailer()
	{
		// Only runs once no tracked coroutine is active. The body relies on data_ set by
		// getUserData for mid and info_code.
		if (!GetLoadEnd())
		{
			return ;
		}
		var to_ = "support@game-support.example";
		// 件名
		var title_ = "虹色☆コレクションお問い合わせ";
		// 本文
		string tmp_string_ = "お客様のユーザーID：" + data_.mid.ToString() + "\nご利用の機種：\n\tご利用のOSバージョン：\nお問い合わせ内容：\n";
		string infocode_string = "□□□□□□□□□□\nサポートに必要なコードです。\n変更しないでください。\n" +  data_.info_code.ToString() + "\n\t" + "□□□□□□□□□□\n";
		// Subject and body are percent-encoded with EscapeDataString so that line breaks and
		// non-ASCII text fit inside the mailto URI.
		string body_ = System.Uri.EscapeDataString (tmp_string_ + infocode_string);
		// 件名も本文もここでURLエンコードしてください。
		title_ = System.Uri.EscapeDataString (title_);
		Application.OpenURL ("mailto:" + to_ + "?subject=" + title_ + "&body=" + body_);
	}
	
    // ロゴのtweenが終わったら
    public void OnFinishedTweenLogo()
    {
    }
	#region コルーチン
	/// <summary>
	/// ログインの準備
	/// </summary>
	/// <returns>The login.</returns>
	IEnumerator UESR_LOGIN() 
    {
		// Fades out the BGM over 0.5 s and waits one second before any request.
		if (soundManager.isPlayBgm) {
			soundManager.BgmStop (0.5f);
		}
		yield return new WaitForSeconds (1.0f);
        // create
		if (m_NewUser) {
			// New players get an account through the create API. A non-ok status goes to Error;
			// otherwise getUserData stores the session, and its result decides whether to
			// continue.
			con = GetConnect ().Post (ConnectConfig.ApiType.UESR_CREATE, Connect.ResultType.JSON, true, false, CB_USER_MANAGE, null, 10.0f);
			while (con.isActive) {
				yield return null;
			}
			UserData response = JsonMapper.ToObject<UserData>(con.responseString);
			if (response.status != "ok") {
				LoadTransition.Load ("Error", LoadTransition.FADE_TIME, Color.white, null, null); 
				yield break;
			}
			bool isCheck = getUserData (con.www.text);
			clickButton = isCheck;
			if (isCheck) {
				Debug.Log ("----- OK -----");
			}
		} 
		// login
		else {
			// Existing players already got their session in LoadTitle, so they go straight on.
			clickButton = true;
		}

		// When creating a player yields no user data, clickButton is false and no scene change
		// happens. It is reset below either way.
		if (clickButton) {
			AppConfig.gotoPageName = "MyPage";
			// The menu scene opens on MyPage. When the transition reports INIT, the device token
			// is posted from the Singleton object.
			LoadTransition.Load ("Menu", LoadTransition.FADE_TIME, Color.white, (LoadingCallbackStatus stat, ref object obj, float fade)=>
			{
				switch (stat)
				{
				case LoadingCallbackStatus.INIT:
					var obj_ = GameObject.Find ("Singleton");
					DeviceToken dt = obj_.GetComponentInChildren<DeviceToken> ();
					StartCoroutine (dt.PostDeviceToken ());					
					break;
				}		
			},	null);
		}
		// Clearing loadCorountine_ makes GetLoadEnd true again. The state is already MAX, so
		// NowAction does nothing more.
		clickButton = false;
		loadCorountine_ = null;
		yield break;
	}

	/// <summary>
	/// ユーザーデータ取得
	/// </summary>
	/// <param name="res">Res.</param>
	public bool getUserData (string res)
	{
		// Parses the raw response and maps its "data" object to ResData by re-serializing it. The
		// result is kept in data_ even when fields are missing. Only when uuid, sid and mid are
		// all present are they saved to UserConfig and the session check started; mid must be an
		// integer string or int.Parse throws. For example, data without sid returns false.
		ResData responce_data = null;
		string uuid_ = null;
		string sid_ = null;
		string mid_ = null;
		JsonData jsonData = JsonMapper.ToObject (res);
		// A missing, null or empty data object leaves all three values null, so the method returns
		// false.
		if (jsonData.ContainsKey ("data") && jsonData ["data"] != null && jsonData ["data"].Count != 0) {
			string str = JsonMapper.ToJson (jsonData ["data"]);
			responce_data = JsonMapper.ToObject<ResData> (str);
			data_ = responce_data;
			if (responce_data != null) {
				uuid_ = responce_data.uuid;
				sid_ = responce_data.sid;
				mid_ = responce_data.mid;
			}
		}
		if (uuid_ != null && sid_ != null && mid_ != null) {
			UserConfig.SetUUID (uuid_);
			UserConfig.SetSID (sid_);
			GameObject.Find ("Singleton").GetComponentInChildren<SessionCheck> ().StartSessionCheck ();
			UserConfig.SetMID (int.Parse (mid_));
			Debug.Log ("Get Sid < UDID=" + UserConfig.GetUDID () + " >");
			return true;
		}
		else {
			Debug.Log ("Don't Get Sid");
			return false;
		}
	}
	#endregion
	#region 虹作用追加記述
	#region DL管理用
	/// <summary>
	/// ダウンロードが正常終了したか確認
	/// </summary>
	public bool GetDownload()
	{
		// Reports success unconditionally; nothing here tracks a download result.
		return true;
	}
	#endregion
	#region アクション実行用
	/// <summary>
	/// 初期化処理用
	/// </summary>
	private void Init()
	{
		// 136 is the bar height used to offset the sky and background. Both sprites are at least
		// 1136 tall, or the window height when that is larger.
		float topBottomBarHeight = 136f;
		Vector2 winSize = pnl.GetWindowSize();

		//--------------
		#region 会社ロゴ
		obj_Logo.SetActive(true);

		wgt_Logo.gameObject.SetActive(true);
		wgt_Logo.alpha = 0f;
		
		wgt_Logo_Base.gameObject.SetActive(true);
		wgt_Logo_Base.alpha = 1f;
		#endregion
		//--------------
		#region 虹のBG関係
		spr_Bg.gameObject.SetActive(true);
		// The rainbow background starts below the view. For example, a 1136-high window gives y =
		// -1136 + 136 = -1000. Camera_Move lerps it from this saved position to zero.
		spr_Bg.transform.localPosition = new Vector3(0f, winSize.y*-1f + topBottomBarHeight, 0f);
		spr_Bg.height = Mathf.Max(1136, (int)winSize.y);
		vec3_StartBg = spr_Bg.transform.localPosition;

		spr_Sky.gameObject.SetActive(true);
		spr_Sky.height = Mathf.Max(1136, (int)winSize.y);
		spr_Sky.transform.localPosition = new Vector3(0f, winSize.y - topBottomBarHeight, 0f);

		spr_Sky_Rainbow.gameObject.SetActive(true);
		spr_Sky_Rainbow.transform.localPosition = new Vector3(0f,spr_Sky.width/2f - spr_Sky_Rainbow.height/2f,0f);

		spr_Char.gameObject.SetActive(true);
		// The character starts as 20% grey and is brightened to white in Camera_Move.
		sprChar_Alpha = 0.2f;
		spr_Char.color = new Color(sprChar_Alpha,sprChar_Alpha,sprChar_Alpha,1f);
		#endregion
		//--------------
		#region ロゴ画像文字
		spr_TitleLogo.gameObject.SetActive(false);
		spr_TitleLogo.alpha = 0f;
		// Positions set in the scene are saved as end points. Title_In starts the title and
		// subtitle offset from them and lerps them back.
		vec3_EndTitleLogo = spr_TitleLogo.transform.localPosition;
		
		spr_ProjectLogo.gameObject.SetActive(false);
		spr_ProjectLogo.alpha = 0f;
		
		spr_LogoRainbow.gameObject.SetActive(false);
		spr_LogoRainbow.fillAmount = 0f;
		
		spr_SubTitleLogo.gameObject.SetActive(false);
		spr_SubTitleLogo.alpha = 0f;
		vec3_EndSubTitleLogo = spr_SubTitleLogo.transform.localPosition;
		
		particle_SubTitle.gameObject.SetActive(false);
		#endregion
		//--------------
		#region UI画像関係
		wgt_UI.gameObject.SetActive(false);
		wgt_UI.alpha = 0f;

		spr_StartButton.gameObject.SetActive(false);
		spr_StartButton.alpha = 1f;
		
		float uiDistSide = 170f;
		float uiDistBottom = 418f;
		spr_TansferBtn.gameObject.SetActive(false);
		spr_TansferBtn.alpha = 1f;
		// End points for the transfer and menu buttons, 170 units to either side and 418 below the
		// centre. Ui_In slides each button in from 20 units further out.
		vec3_EndTansferBtn = new Vector3(uiDistSide,-uiDistBottom, 0f);;
		
		spr_MenuBtn.gameObject.SetActive(false);
		spr_MenuBtn.alpha = 1f;
		vec3_EndMenuBtn = new Vector3(-uiDistSide,-uiDistBottom, 0f);

		spr_GameStartBg.gameObject.SetActive(false);
		spr_GameStartBg.alpha = 0f;
		#endregion
		//--------------
		SetAction(LoginControl.ACTION.NONE);
	}
	
	/// <summary>
	/// 毎フレーム行う処理用、独自Update
	/// </summary>
	private void Update()
	{
		NowAction();
	}
	
	/// <summary>
	/// 今のActionと時間を確認して状態変更
	/// </summary>
	private void NowAction()
	{
		// NONE lasts one frame: it switches to LOAD and starts LoadTitle. LOAD waits for
		// loadCorountine_ to clear. Each later stage advances itself through SetAction when its
		// time is up, until GAMESTART reaches MAX, where nothing happens.
		switch (action) {
		case ACTION.NONE:
			SetAction(LoginControl.ACTION.LOAD);
			loadCorountine_ = StartCoroutine (LoadTitle ());
			break;
		case ACTION.LOAD:
			if (GetLoadEnd())
			{
				SetAction(LoginControl.ACTION.LOGO_IN);
			}
			break;
		case ACTION.LOGO_IN:
			Logo_In();
			break;
		case ACTION.CAMERA_DOWN:
			Camera_Move();
			break;
		case ACTION.TITLE_IN:
			Title_In();
			break;
		case ACTION.UI_IN:
			Ui_In();
			break;
		case ACTION.UI_WAIT:
			Ui_Wait();
			break;
		case ACTION.GAMESTART:
			GameStart();
			break;
		case ACTION.MAX:
			break;
		}
	}
	//--------------------------
	#region アニメーション
	/// <summary>
	/// ロゴのアニメーション
	/// </summary>
	private void Logo_In()
	{
		// Timing uses real time since SetAction, so Time.timeScale does not affect it. The logo
		// fades in over the first second (Lerp clamps values above 1). The base fades out between
		// 1.5 s and 2 s; at 1.75 s its alpha is 0.5. After 2 s the login BGM starts and the camera
		// stage begins.
		float totalTime = 2f;
		float nowTime = Time.realtimeSinceStartup - actionStartTime;
		float fadeOutTime = 1.0f;
		float logoAlpha = nowTime / fadeOutTime;

		wgt_Logo.gameObject.SetActive(true);
		wgt_Logo.alpha = Mathf.Lerp(0f, 1f, logoAlpha);

		float fadeInTime = 0.5f;
		float logoBaseAlpha = Mathf.Max(((nowTime - 1.5f) / fadeInTime),0f);

		wgt_Logo_Base.gameObject.SetActive(true);
		wgt_Logo_Base.alpha = Mathf.Lerp(1f,0f,logoBaseAlpha);

		if (nowTime > totalTime){
			SetAction(LoginControl.ACTION.CAMERA_DOWN);
			soundManager.PlayBGM( seDic_[ SoundConfig.BGM_ID[ SoundConfig.BGM_Type.LOGIN ] ], -1f, 1.0f, 2.5f );
		}
	}

	/// <summary>
	/// カメラのアニメーション
	/// </summary>
	private void Camera_Move()
	{
		// The background rises to the origin over 1 s while the character brightens from 0.2 grey
		// to white during the second half. For example, at 0.75 s charTime is 0.5 and the grey
		// level is 0.6. At the end the title voice plays.
		float totalTime = 1f;
		float nowTime = Time.realtimeSinceStartup - actionStartTime;

		float fadeTime = nowTime / totalTime;
		spr_Bg.gameObject.SetActive(true);
		spr_Bg.transform.localPosition = Vector3.Lerp(vec3_StartBg, Vector3.zero, fadeTime);

		float flowTime = 0.5f;
		float charTime = Mathf.Max(0f, (nowTime - flowTime) / flowTime);
		Color endColor = new Color(1f,1f,1f,1f);
		Color startColor = new Color(sprChar_Alpha,sprChar_Alpha,sprChar_Alpha,1f);
		spr_Char.gameObject.SetActive(true);
		spr_Char.color = Color.Lerp(startColor, endColor, charTime);
		
		if (nowTime > totalTime){
			soundManager.PlayVoice( seDic_[SoundConfig.GetVoice(SoundConfig.VOICE_Type.TITLE_CALL)], -1f, 1.0f, 2.5f );
			SetAction(LoginControl.ACTION.TITLE_IN);
		}
	}

	/// <summary>
	/// タイトルのアニメーション
	/// </summary>
	private void Title_In()
	{
		// The title and project logos fade in over 0.3 s while the title rises 20 units into
		// place. Over the last 0.5 s of the 1 s stage the rainbow fills, and over the last 0.2 s
		// the subtitle fades and slides in.
		float totalTime = 1f;
		float nowTime = Time.realtimeSinceStartup - actionStartTime;

		float titleTime = 0.3f;
		float titleAlpha = (nowTime / titleTime);
		spr_TitleLogo.gameObject.SetActive(true);
		spr_TitleLogo.alpha = Mathf.Lerp(0f, 1f, titleAlpha);
		spr_TitleLogo.transform.localPosition = Vector3.Lerp(vec3_EndTitleLogo + Vector3.down*20f, vec3_EndTitleLogo, titleAlpha);

		spr_ProjectLogo.gameObject.SetActive(true);
		spr_ProjectLogo.alpha = Mathf.Lerp(0f, 1f, titleAlpha);

		float rainbowTime = 0.5f;
		// Max over a one-element array just returns that value; the negative progress before the
		// window starts is clamped to 0 by Lerp.
		float rainbowAlpha = Mathf.Max(new float[]{(nowTime - (totalTime - rainbowTime))/rainbowTime});
		spr_LogoRainbow.gameObject.SetActive(true);
		spr_LogoRainbow.fillAmount = Mathf.Lerp(0f,1f,rainbowAlpha);

		float subTime = 0.2f;
		float subTitleAlpha = Mathf.Max(new float[]{(nowTime - (totalTime - subTime))/subTime});
		spr_SubTitleLogo.gameObject.SetActive(true);
		spr_SubTitleLogo.alpha = Mathf.Lerp(0f, 1f, subTitleAlpha);
		spr_SubTitleLogo.transform.localPosition = Vector3.Lerp(vec3_EndSubTitleLogo + new Vector3(20f,20f,0f), vec3_EndSubTitleLogo, subTitleAlpha);

		
		if (nowTime > totalTime){
			particle_SubTitle.gameObject.SetActive(true);
			SetAction(LoginControl.ACTION.UI_IN);
		}
	}
	
	/// <summary>
	/// UIボタン郡のアニメーション
	/// </summary>
	private void Ui_In()
	{
		// Over 0.3 s the UI fades in and only one side button slides in: the transfer button for
		// new players, the menu button otherwise.
		float totalTime = 0.3f;
		float nowTime = Time.realtimeSinceStartup - actionStartTime;

		float uiAlpha = nowTime / totalTime;
		wgt_UI.gameObject.SetActive(true);
		wgt_UI.alpha = Mathf.Lerp(0f, 1f, uiAlpha);

		spr_StartButton.gameObject.SetActive(true);
		if(m_NewUser){
			spr_TansferBtn.gameObject.SetActive(true);
			spr_TansferBtn.transform.localPosition = Vector3.Lerp(vec3_EndTansferBtn + new Vector3(20f,0f,0f), vec3_EndTansferBtn, uiAlpha);
		}else{
			spr_MenuBtn.gameObject.SetActive(true);
			spr_MenuBtn.transform.localPosition = Vector3.Lerp(vec3_EndMenuBtn + new Vector3(-20f,0f,0f), vec3_EndMenuBtn, uiAlpha);
		}

		if (nowTime > totalTime){
			SetAction(LoginControl.ACTION.UI_WAIT);
		}
	}
	
	/// <summary>
	/// ボタンを押してゲーム開始までのアニメーション
	/// </summary>
	private void Ui_Wait()
	{
		// The start button pulses: the angle ping-pongs between 0 and 75 degrees, taking 1 s each
		// way, and its cosine gives an alpha between 1 and about 0.26.
		float totalTime = 2f;
		float nowTime = Time.realtimeSinceStartup - actionStartTime;

		float angle = Mathf.PingPong(150f*(nowTime/totalTime), 75f);
		float btnAlpha = Mathf.Cos(angle * Mathf.Deg2Rad);
		spr_StartButton.alpha = btnAlpha;
	}

	/// <summary>
	/// ゲーム開始までのアニメーション
	/// </summary>
	private void GameStart()
	{
		// A faster blink: the angle ping-pongs between 0 and 90 degrees every 0.1 s, so alpha
		// swings between 1 and 0. The overlay fades in between 1.0 s and 1.2 s.
		float totalTime = 1.2f;
		float nowTime = Time.realtimeSinceStartup - actionStartTime;

		float angle = Mathf.PingPong(180f*(nowTime/0.2f), 90f);
		float btnAlpha = Mathf.Cos(angle * Mathf.Deg2Rad);
		spr_StartButton.alpha = btnAlpha;
		
		float fadeInTime = 0.2f;
		float bgAlpha = Mathf.Max(0f,(nowTime - (totalTime - fadeInTime)) / fadeInTime);
		spr_GameStartBg.gameObject.SetActive(true);
		spr_GameStartBg.alpha = Mathf.Lerp(0f,1f,bgAlpha);
		
		if (nowTime > totalTime){
			// UESR_LOGIN starts only when no other tracked coroutine is running; otherwise this
			// check repeats every frame. Moving to MAX keeps it from starting twice.
			if (loadCorountine_ == null) {
				loadCorountine_ = StartCoroutine ("UESR_LOGIN");
				SetAction(LoginControl.ACTION.MAX);
			}
		}
	}

	#endregion
	//--------------------------
	#region 必要常態確認・切り替え用
	/// <summary>
	/// アクションを指定する
	/// </summary>
	/// <param name="aciton_">Aciton_.</param>
	public void SetAction(LoginControl.ACTION aciton_)
	{
		// Each change restarts the stage clock. Entering GAMESTART marks the shared button manager
		// as used, plays the login SE from seDic_, and sets clickButton to block repeat starts.
		action = aciton_;
		actionStartTime = Time.realtimeSinceStartup;
		switch (action) {
		case LoginControl.ACTION.GAMESTART:
			BtnManager.self.SetUsedBtn(true);
			soundManager.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.ROGIN]], 1f, false);
			clickButton = true;
			break;
		}
	}
	/// <summary>
	/// ロードが終了したかを返す
	/// </summary>
	/// <returns><c>true</c> if this instance is load end; otherwise, <c>false</c>.</returns>
	public bool GetLoadEnd()
	{
		// True when no tracked coroutine is running, that is, none of LoadTitle, LoadTransfer or
		// UESR_LOGIN.
		return (loadCorountine_ == null);
	}
	/// <summary>
	/// スタート押せるかどうかを返す
	/// </summary>
	public bool GetClickOK()
	{
		// Start is accepted only during the pulsing wait stage.
		return action == LoginControl.ACTION.UI_WAIT;
	}
	#endregion
	#region マルチプラットフォーム用
	#region android
	#endregion
	#endregion
	#region iOS

	#endregion
	#endregion
	#endregion

	/// <summary>
	/// デバッグボタン
	/// </summary>
	public void OnClick_Debug()
	{
		// The debug button simply opens the Error scene.
		LoadTransition.Load("Error",LoadTransition.FADE_TIME,Color.white,null,null);
	}
}
