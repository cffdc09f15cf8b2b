/*
 * Drives the my-page screen. Start runs as a coroutine that posts the my-page data request, then
 * the quiz info request, then the login bonus request when the server reports a login, and waits
 * for each to finish before reading its reply. CB_MYPAGE_MANAGE parses every reply into the shared
 * jsonData field, so each read in Start sees only the newest response. After the requests it loads
 * the character texture and sets up the shaking present box. It then queues startup dialogs and
 * shows them one at a time, with each dialog's close handler pulling the next one.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class PnlMyPageControl : PageBaseControl
{
	//バッジ表示の最大値
	const int badgeMax = 9;

	//メンテモードで使用。メンテはデータがないからね。
	private JsonData jsonData;

	// キャラクター画像
	[SerializeField]	private UITexture texPicture;

	// プレゼントボックス
	[SerializeField]	private GameObject obj_PresentBox;
	[SerializeField]	private GameObject obj_PresentBadge;
	[SerializeField]	private UILabel lbl_PresentNum;
	[SerializeField]	private UILabel lbl_PresentItera;
	/// <summary>
	/// Realtime start of the current present box shake cycle; UpdataPresent and ActionPresentBox
	/// reset it.
	/// </summary>
	private float PresentBox_actionStartTime;

	[SerializeField]	private GameObject res_PresentObj;
	private GameObject obj_Present;

	//クイズイベントのオブジェクト
	[SerializeField]	private GameObject spr_QuizEvent;

	// MyPage起動時ダイヤログ開催キュー
	private List<MyPageDiaLogCallBack> dialogList_CB = new List<MyPageDiaLogCallBack>();

	public override void Awake()
	{
		Debug.Log ("*** PnlMyPageControl.Awake()");
		base.Awake();
	}

	IEnumerator Start()
	{
		Debug.Log ("*** PnlMyPageControl.Start()");

		init();
		ScreenTapEffectManager linEffect = GetScreenTapEffectManager();
		linEffect.SetScreenTapEffectParent(transform);
		ConnectContainer con = null;

		//ネットワーク接続を開始
		//データ取得
		con = GetConnect().Post(
				ConnectConfig.ApiType.MYPAGE_DATA,
				Connect.ResultType.JSON,
				true,
				false,
				CB_MYPAGE_MANAGE,
				null,
				10f
				);

		// Polls each frame until the request ends; on success the callback has filled jsonData by
		// then.
		while(con.isActive){
			yield return null;
		}
		// On error the callback has already started loading the Error scene, so the coroutine
		// stops here and EndLoad is never reached.
		if(con.errorType != Connect.ErrorTypeID.None){
			yield break;
		}

		int login_id	= int.Parse(jsonData["data"]["is_login"].ToString());
		int presentCnt	= int.Parse(jsonData["data"]["present_count"].ToString());
		int unreadCnt	= int.Parse(jsonData["data"]["unread_count"].ToString());
		string assetName = jsonData["data"]["asset_name"].ToString();
		int charID = int.Parse(jsonData["data"]["mypage_char_id"].ToString());
		// A missing achievement key becomes -1, so that side never counts as present.
		int achivement_length_ = (jsonData["data"]["achievement_list"] != null) ? jsonData["data"]["achievement_list"].Count : -1;
		int achivement_Count_ = (jsonData["data"]["achievement_count"] != null) ? int.Parse(jsonData["data"]["achievement_count"].ToString()) : -1;
		if(achivement_length_ > 0 || achivement_Count_ > 0)
		{
			// The list is used only when its length equals the reported count. A list of 2 with a
			// count of 3 registers nothing, while 3 and 3 registers all three non-empty IDs.
			if(achivement_length_ != achivement_Count_)
				achivement_length_ = 0;
			if(achivement_length_ > 0)
			{
				for(int i = 0 ; i < achivement_Count_ ; ++i)
				{
					string aid = (jsonData["data"]["achievement_list"][i] != null) ? jsonData["data"]["achievement_list"][i].ToString() : null;
					if(!string.IsNullOrEmpty(aid))
						SocialPlatform.AddAchievement(aid);
				}
			}
		}

		con = GetConnect().Post(
			ConnectConfig.ApiType.QUIZ_INFO,
			Connect.ResultType.JSON,
			true,
			false,
			CB_MYPAGE_MANAGE,
			null,
			10f
		);

		while(con.isActive){
			yield return null;
		}
		if(con.errorType != Connect.ErrorTypeID.None){
			yield break;
		}

		// show_flag comes from the quiz info reply, since jsonData now holds that response instead
		// of the my-page data.
		int show_flag = int.Parse(jsonData["data"]["show_flag"].ToString());

		if (show_flag == 1) {
			spr_QuizEvent.SetActive(true);
		} else {
			spr_QuizEvent.SetActive(false);
		}

		//ログインボーナス取得チェック
		//ログイン情報を受け取ったらサーバにログインボーナス取得データリクエスト
		if (login_id == 1) {
			// Only a login value of 1 triggers the bonus request, and its reply replaces jsonData
			// again.
			con = GetConnect().Post(
				ConnectConfig.ApiType.MYPAGE_LOGIN_BOUNUS,
				Connect.ResultType.JSON,
				true,
				false,
				CB_MYPAGE_MANAGE,
				null,
				10f
				);
		
			while(con.isActive){
				yield return null;
			}
			if(con.errorType != Connect.ErrorTypeID.None){
				yield break;
			}
			int itemCnt = int.Parse(jsonData["data"]["item_count"].ToString());
			for (int i = 0; i < itemCnt; ++i) {
				string item_name = jsonData ["data"] ["item_list"] [i] ["item_name"].ToString ();
				string item_asset_name = jsonData ["data"] ["item_list"] [i] ["item_asset_name"].ToString ();
				string item_desc = (jsonData ["data"] ["item_list"] [i] ["item_desc"] != null) ? jsonData ["data"] ["item_list"] [i] ["item_desc"].ToString () : null;
				string item_num = jsonData ["data"] ["item_list"] [i] ["item_num"].ToString ();
				// When an item has no name key the text stays empty and only the asset name
				// reaches CreateGetItem.
				string dialogText = string.Empty;
				if (jsonData["data"]["item_list"][i]["name"] != null) {
					dialogText = jsonData["data"]["item_list"][i]["name"].ToString () + "\n";
					dialogText = dialogText + item_name + "×" + item_num;
				}
				CommonDialog.self.CreateGetItem (dialogText, item_asset_name);
			}
		}

		// ホーム画面キャラ画像のアセットから画像を取得してtexPictureにセットする
		SoundConfig.SetCharID((AppConfig.CardCharID)charID, false);
		// Index 0 at full size is both requested here and fetched later, so the two calls must
		// agree on those arguments.
		DownLoadManager.self.SetResource(assetName,DownLoadManager.SIZE.MAX, 0);
		DownLoadManager.self.LoadStart();
		// Holds the coroutine until the download manager reports that loading has ended.
		while(DownLoadManager.self.GetLoadEnd() == false)
		{
			yield return null;
		}

		texPicture.mainTexture = DownLoadManager.self.GetTexture(assetName,DownLoadManager.SIZE.MAX, 0);

		//プレゼントボックス初期化
		InitPresentBox();
		//プレゼントボックス更新
		UpdataPresent(presentCnt);

		//ダイヤログ登録
		//チュートリアルダイヤログ選択
		if(AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.MYPAGE] != string.Empty){
			// Queue order sets display order: tutorial first, then login bonus, then information.
			SetMypageDialog_CB(new MyPageDiaLogCallBack(OpenTutorialMypage));
		}
		//ログインボーナスダイヤログ選択
		if(login_id == 1){
			SetMypageDialog_CB(new MyPageDiaLogCallBack(OpenLoginBounusDialog));
		}

		//information表示
		if(AppConfig.myPage_Info == AppConfig.MYPAGE_INFO_ACTIVE.ACTIVE){
			SetMypageDialog_CB(new MyPageDiaLogCallBack(OpenInfoMypage));
			// Cleared once queued, so the information dialog appears only on the visit that finds
			// the flag active.
			AppConfig.myPage_Info = AppConfig.MYPAGE_INFO_ACTIVE.NOACTIVE;
		}

		// Starts the chain with the first queued dialog; each opener passes GetMypageDialog_CB on
		// as its close handler to show the next.
		GetMypageDialog_CB ();

		//広告が表示されていたら、loadの終了を待つ
		if(GetAdMob().GetAdDisp()){
			// When an ad is shown, loading ends only after a fixed five-second wait.
			yield return new WaitForSeconds(5f);
			GetAdMob().SetAdDisp(false);
		}

		PnlLoading.self.EndLoad();
		yield return null;
	}

	void Update()
	{
		ActionPresentBox();
	}

	void OnDestroy()
	{
		Debug.Log ("*** PnlMyPageControl.OnDestroy()");

		destroy();
	}

	private void SetMypageDialog_CB(MyPageDiaLogCallBack myPage_CB){
			dialogList_CB.Add (myPage_CB);
	}

	private void GetMypageDialog_CB(){
		//ダイヤログがあれば開催する
		if (dialogList_CB.Count > 0) {
			// A null head entry is neither called nor removed, so it stays at the front.
			MyPageDiaLogCallBack myPage_CB = dialogList_CB[0];
			if (myPage_CB != null) {
				myPage_CB.Invoke ();
				// Removal happens after the call returns, so the opener runs while it is still
				// queued.
				dialogList_CB.RemoveAt (0);
			}
		}
	}

	/******************
	 * プレゼント箱
	 * ***************/
	// プレゼント箱初期化
	private void InitPresentBox()
	{
		//プレゼントボックスを閉じた状態にしておく
		obj_PresentBox.SetActive(false);

		// Replaces the inspector value with the prefab loaded from Resources.
		res_PresentObj = Resources.Load("Prefabs/SceneMenu/PresentBox/PnlPresentBox") as GameObject;
	}

	// 表示更新。（カウント数が0の場合は非表示、10以上の場合は9＋で数える　例：９）
	public void UpdataPresent(int presentCnt)
	{
		if(presentCnt > 0)
		{
			Vector3 changeNumPos = new Vector3(-1,1,0);
			// Example: 12 presents display 9, show the extra label and shift the number to x = -7.
			// With 5 presents, 5 is displayed at x = -1.
			int presentDisp = (presentCnt <= badgeMax) ? presentCnt : badgeMax;
			obj_PresentBox.SetActive(true);
			obj_PresentBadge.SetActive(true);
			lbl_PresentItera.gameObject.SetActive(false);
			if(presentCnt > badgeMax) {
				changeNumPos = new Vector3(-7,1,0);
				lbl_PresentItera.gameObject.SetActive(true);
			}
			
			lbl_PresentNum.text = presentDisp.ToString();
			lbl_PresentNum.transform.localPosition = changeNumPos;

			// ボックスを動かすためカウント
			PresentBox_actionStartTime = Time.realtimeSinceStartup;
		}
		else
		{
			obj_PresentBox.SetActive(false);
			obj_PresentBadge.SetActive(false);
			lbl_PresentItera.gameObject.SetActive(false);
			lbl_PresentNum.gameObject.SetActive(false);
		}
	}

	// ボックスを動かす処理
	private void ActionPresentBox()
	{
		if(obj_PresentBox.activeSelf)
		{
			float ACTION_CYCLE_TIME = 1.0f;		// 動作周期時間[sec]
			float WAIT_TIME = 0.5f;				// 振動が始まるまでの待ち時間。
			float VIB_TIME = ACTION_CYCLE_TIME - WAIT_TIME;		// 振動時間
			// Each one-second cycle holds still for 0.5 s, then swings through one full sine wave
			// of ±10 degrees in 0.5 s. At now = 0.625 the rate is 0.25 and the tilt is 10 degrees;
			// at now = 0.75 it is back to 0.
			float now     = Time.realtimeSinceStartup - PresentBox_actionStartTime;
			float now2    = Mathf.Max(now - WAIT_TIME, 0);
			// The rate is capped at 1 so the angle stays at 0 after the swing ends.
			float rate    = Mathf.Min(ACTION_CYCLE_TIME, now2 / VIB_TIME);
			float effectZ = Mathf.Sin(360 * rate * Mathf.Deg2Rad) * 10;
			Vector3 euler = new Vector3(0, 0, effectZ);	
			obj_PresentBox.transform.localRotation = Quaternion.Euler(euler);

			// まわりすぎないようにリセット
			if (ACTION_CYCLE_TIME < now) {
				// Once more than a second has passed, the cycle restarts.
				PresentBox_actionStartTime	= Time.realtimeSinceStartup;
			}
		}
	}

	// プレゼント箱押下時
	public void OnClick_PresentBox()
	{
		if(BtnManager.self.GetUsedBtn())	return;

		//ネットワーク接続由来で、多重押しされると、オブジェクトを複数生成することがあるので、ここでガード3/10追加
		if(obj_Present != null)		return;

		// obj_Present stays set while the panel exists, so another tap does nothing until it is
		// gone; the shared button flag is held only during creation.
		BtnManager.self.SetUsedBtn(true);

		// プレゼントボックスパネル表示
		obj_Present = NGUITools.AddChild(gameObject, res_PresentObj);
		obj_Present.transform.localPosition = Vector3.zero;
		obj_Present.GetComponent<PnlPresentBoxControl>().Init(GetComponent<PnlMyPageControl>());

		BtnManager.self.SetUsedBtn(false);
	}

	private void OpenLoginBounusDialog(){
		CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "ログインボーナス", "アイテムGET!");
		CommonDialog.self.InitItemGetDialog ();
		// The OK button advances the dialog chain to the next queued entry.
		CommonDialog.self.SetOkBtn (GetMypageDialog_CB);
	}
	// インフォメーションダイヤログを開くトラップ関数
	private void OpenInfoMypage() {
		m_PageBaseMenuControl.OpenInfoDialog(GetMypageDialog_CB);
	}
	// チュートリアルダイヤログを開くトラップ関数
	private void OpenTutorialMypage() {
		m_PageBaseMenuControl.OpenTutorial(AppConfig.TUTORIAL_ID.MYPAGE, GetMypageDialog_CB);
	}

	// Alaemのページを開く
	public void onClickAlarm()
	{
		//NewsBadgeの状態を変えたりしない
		gotoPage("Alarm");
	}

	// Shopのページを開く
	public void OnClickShop()
	{
		// Shop and quiz navigation are ignored while another button holds the shared used flag.
		if(BtnManager.self.GetUsedBtn())	return;
		gotoPage("Shop");
	}

	// クイズページを開く
	public void OnClick_QuizButton()
	{
		if(BtnManager.self.GetUsedBtn())	return;
		Debug.Log ("OnClick_QuizButton");
		gotoPage("Quiz");
	}

	/**
	 * コールバック
	 * 
	 */
	//メンテ画面はデータを省略しているみたい
	private void CB_MYPAGE_MANAGE(ConnectStatus stat, ref ConnectContainer container)
	{
		switch(stat)
		{
		case ConnectStatus.INIT:
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			// Every request in Start shares this callback. The raw response text replaces jsonData
			// and refreshes user status before Start resumes.
			string result =	container.www.text;
			jsonData = JsonMapper.ToObject(result);
			UpdateUserStatus(jsonData);	// サーバから受け取ったユーザ情報を画面の情報を更新する
			break;
		case ConnectStatus.ERROR:
			// Any request failure sends the app to the Error scene.
			LoadTransition.Load ("Error", LoadTransition.FADE_TIME, Color.white, null, null);
			break;
		}
	}
}
