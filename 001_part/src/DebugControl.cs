/*
 * In-game debug panel built on NGUI. Each menu button is identified by its GameObject name, which
 * picks a server debug command and optional item parameters; DebugCoroutine then sends the request
 * and shows a one-button dialog with text_. The command fields (config_, itemNum_, cateGory_,
 * itemCount_, text_) are set by OnClick_DebugButton, read by CB_DEBUG_COMMAND during the request
 * and read by OkDialog afterwards. loadCoroutine acts as a busy flag: while it is non-null, all
 * three click handlers do nothing.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class DebugControl : AppBaseControl
{
	[SerializeField]
	HeaderControl header_Control = null;

	/// <summary>
	/// Non-null while a debug command coroutine is running; cleared by DebugCoroutine at its end
	/// and by OkDialog.
	/// </summary>
	private Coroutine loadCoroutine = null;

	//----------------------------------------------
	// 通信用
	//----------------------------------------------
	ConnectContainer	con = null;

	private string text_ = string.Empty;
	/// <summary>
	/// If any of these three is -1, no item parameters are posted and no user status update happens
	/// on finish.
	/// </summary>
	private int itemNum_ = -1;
	private int cateGory_ = -1;
	private int itemCount_ = -1;
	/// <summary>
	/// Max means no server request is made for the command.
	/// </summary>
	private ConnectConfig.ApiType config_ = ConnectConfig.ApiType.Max;

	[SerializeField]
	private GameObject objDebugcontrol;
	[SerializeField]
	private GameObject objDebugMenu;
	[SerializeField]
	private BoxCollider boxBg;
	[SerializeField]
	private UILabel lblUID = null;
	[SerializeField]
	private UILabel lblGamemode = null;

	public override void Awake()
	{
		Debug.Log("*** DebugControl.Awake()");
		base.Awake();
	}

	// Use this for initialization
	IEnumerator Start()
	{
		Debug.Log("*** DebugControl.Start()");
		init();
		// The background collider is set to twice the NGUI screen size in each axis.
		boxBg.size = new Vector3(NGUITools.screenSize.x * 2, NGUITools.screenSize.y * 2, 1);
		objDebugcontrol.SetActive(false);
		objDebugMenu.SetActive(false);
		// The game mode is reset to NORMAL on every Start, so the switch below always shows the
		// NORMAL label at this point.
		AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL;
		lblUID.text = "ID::" + UserConfig.GetMID().ToString();
		switch(AppConfig.debug_GameMode)
		{
		case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL:
			lblGamemode.text = "ゲームモード::NORMAL";
			break;
		case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG:
			lblGamemode.text = "ゲームモード::NORMAL_DEBUG";
			break;
		case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG_50000:
			lblGamemode.text = "ゲームモード::NORMAL_DEBUG_50000";
			break;
		case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_PETFECTAUTO:
			lblGamemode.text = "ゲームモード::GAMEMODE_PETFECTAUTO";
			break;
		case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_GOODAUTO:
			lblGamemode.text = "ゲームモード::GOOD_AUTO";
			break;
		}
		yield return null;
	}

	// Update is called once per frame
	void Update()
	{
	}

	void OnDestroy()
	{
		Debug.Log("*** DebugControl.OnDestroy()");
		destroy();
	}

	public void OnClick_DebugMenu()
	{
		if (loadCoroutine == null)
		{
			objDebugMenu.SetActive(true);
		}
	}

	public void OnClick_DebugButton()
	{
		if (loadCoroutine == null)
		{
			string name = UIButton.current.name;
			// All command fields are reset first, so a name without its own case sends nothing and
			// shows the default unimplemented message.
			config_ = ConnectConfig.ApiType.Max;
			itemNum_ = -1;
			cateGory_ = -1;
			itemCount_ = -1;
			text_ = "未実装";
			switch(name)
			{
			case "RhythmMode":
				// Cycles NORMAL, NORMAL_DEBUG, NORMAL_DEBUG_50000, MUSIC_CREATE, PETFECTAUTO,
				// GOODAUTO and back to NORMAL; clearing text_ afterwards suppresses the dialog.
				switch(AppConfig.debug_GameMode)
				{
				case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL:
					AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG;
					lblGamemode.text = "ゲームモード::NORMAL_DEBUG";
					break;
				case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG:
					AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG_50000;
					lblGamemode.text = "ゲームモード::GAMEMODE_NORMAL_DEBUG_50000";
					break;
				case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG_50000:
					AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_MUSIC_CREATE;
					lblGamemode.text = "ゲームモード::MUSIC_CREATE";
					break;
				case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_MUSIC_CREATE:
					AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_PETFECTAUTO;
					lblGamemode.text = "ゲームモード::PERFECT_AUTO";
					break;
				case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_PETFECTAUTO:
					AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_GOODAUTO;
					lblGamemode.text = "ゲームモード::GOOD_AUTO";
					break;
				case AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_GOODAUTO:
					AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL;
					lblGamemode.text = "ゲームモード::NORMAL";
					break;
				}
				text_ = string.Empty;
				break;
			case "DebugMode":
				AppConfig.debug_GameMode = AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL;
				text_ = "もう一度ONにしたい場合は一度アプリを落としてください";
				break;
			case "PieceUp":
				text_ = "ピースを100個増やしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				// Item commands post i, c and n; for example DiaUp_10 sends i=0, c=2, n=10, and
				// each Reset case sends the same i and c as its increase case with n=0.
				itemNum_ = 1;
				cateGory_ = 1;
				itemCount_ = 100;
				break;
			case "DiaUp_10":
				text_ = "ダイヤを10個増やしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 0;
				cateGory_ = 2;
				itemCount_ = 10;
				break;
			case "DiaUp":
				text_ = "ダイヤを100個増やしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 0;
				cateGory_ = 2;
				itemCount_ = 100;
				break;
			case "DiaUp_1000":
				text_ = "ダイヤを1000個増やしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 0;
				cateGory_ = 2;
				itemCount_ = 1000;
				break;
			case "StarUp":
				text_ = "★を100個増やしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 3;
				cateGory_ = 1;
				itemCount_ = 100;
				break;
			case "GPieceUp":
				text_ = "ゴールデンピースを10個増やしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 2;
				cateGory_ = 1;
				itemCount_ = 10;
				break;
			case "PieceReset":
				text_ = "ピースを0個にしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 1;
				cateGory_ = 1;
				itemCount_ = 0;
				break;
			case "DiaReset":
				text_ = "ダイヤを0個にしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 0;
				cateGory_ = 2;
				itemCount_ = 0;
				break;
			case "StarReset":
				text_ = "★を0個にしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 3;
				cateGory_ = 1;
				itemCount_ = 0;
				break;
			case "GPieceReset":
				text_ = "ゴールデンピースを0個にしました";
				config_ = ConnectConfig.ApiType.DEBUG_SET_ITEM;
				itemNum_ = 2;
				cateGory_ = 1;
				itemCount_ = 0;
				break;
			case "DiaBounus":
				text_ = "ダイアボーナスを発生させます\nダイアリーページにいる場合は一度遷移してください";
				config_ = ConnectConfig.ApiType.DEBUG_RESET_DIARY;
				break;
			case "LoginReset":
				text_ = "ログインボーナスを初期化します\nマイページにいる場合は一度遷移してください";
				config_ = ConnectConfig.ApiType.DEBUG_RESET_LOGIN;
				break;
			case "PresentUp":
				text_ = "プレゼントを付与します\nマイページにいる場合は一度遷移してください";
				config_ = ConnectConfig.ApiType.DEBUG_SET_PRESENTS;
				break;
			case "CardReset":
				text_ = "リセットしました";
				config_ = ConnectConfig.ApiType.DEBUG_RESET_CARD;
				break;
			// These four names set config_ to Max, so no request is sent and the dialog shows the
			// default text_.
			case "PiecePageReset":
				config_ = ConnectConfig.ApiType.Max;
				break;
			case "RhythmAllOpen":
				config_ = ConnectConfig.ApiType.Max;
				break;
			case "RhythmReset":
				config_ = ConnectConfig.ApiType.Max;
				break;
			case "DiaStampReset":
				config_ = ConnectConfig.ApiType.Max;
				break;
			}
			// Started for every name, recognised or not; the request itself is skipped inside the
			// coroutine when config_ is Max.
			loadCoroutine = StartCoroutine(DebugCoroutine(config_));
		}
	}

	public void OnClick_DebugBack()
	{
		if (loadCoroutine == null)
		{
			objDebugMenu.SetActive(false);
		}
	}

	private void OkDialog()
	{
		// Clears the busy flag, then hides the whole debug control only when the dialog showed the
		// DebugMode message, matched by exact string comparison.
		loadCoroutine = null;
		switch(config_)
		{
		case ConnectConfig.ApiType.DEBUG_RESET_LOGIN:
			break;
		case ConnectConfig.ApiType.DEBUG_RESET_CARD:
			break;
		}
		if (text_ == "もう一度ONにしたい場合は一度アプリを落としてください")
		{
			objDebugcontrol.SetActive(false);
		}
	}

	//--------------------------<< コルーチン >>------------------------------------
	//
	// @brief  通信テスト
	//
	//------------------------------------------------------------------------------
	IEnumerator DebugCoroutine(ConnectConfig.ApiType debug_config = ConnectConfig.ApiType.Max)
	{
		// With Max, no request is made and the coroutine goes straight to the dialog.
		if (debug_config != ConnectConfig.ApiType.Max)
		{
			con = GetConnect().Post(debug_config, Connect.ResultType.JSON, true, false, CB_DEBUG_COMMAND);
			//通信中はスピナー表示
			while (con.isActive)
				yield return null;
			//エラーがあったら抜ける
			if (con.errorType != Connect.ErrorTypeID.None) yield break;
		}

		// An empty text_, as set by the RhythmMode case, skips the dialog entirely.
		if (text_ != string.Empty){
			CommonDialog.self.OpenDialog(
				 AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON
				,"[000000]DEBUG[-]"
				,"[000000]" + text_ + "[-]"
			);
			CommonDialog.self.SetOkBtn(OkDialog);
		}
		// Wait one frame so the handle stored by the caller is set before it is cleared here.
		yield return null;
		loadCoroutine = null;

		//終了
		yield break;
	}

	//--------------------------<< 通信時のコールバック >>------------------------------------
	//
	// @brief  DEBUGコマンド
	//
	//------------------------------------------------------------------------------
	private void CB_DEBUG_COMMAND(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat) {
		case ConnectStatus.INIT:
		{
			// At INIT the item parameters are added to the POST body only when all three are set;
			// for example PieceUp adds i=1, c=1, n=100.
			if (itemNum_ != -1 && cateGory_ != -1 && itemCount_ != -1){
				container.post.Add("i", itemNum_.ToString());
				container.post.Add("c", cateGory_.ToString());
				container.post.Add("n", itemCount_.ToString());
			}
			break;
		}
		case ConnectStatus.VALIDATE:
		{
			break;
		}
		case ConnectStatus.FINISH:
		{
			string resText = container.www.text;
			JsonData resJson = JsonMapper.ToObject(resText);
			Debug.Log(resText);

			// ユーザ情報保存
			if (itemNum_ != -1 && cateGory_ != -1 && itemCount_ != -1){
				// The response JSON is handed to the PageBaseControl on the header's active page
				// so it can refresh the shown user status; only item commands do this.
				header_Control.GetActivePage().GetComponent<PageBaseControl>().UpdateUserStatus(resJson);
			}
			break;
		}
		case ConnectStatus.ERROR:
		{
			// Any request error loads the Error scene with a white fade.
			LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white,null,null);
			break;
		}
		}
	}
}
