/*
 * Runs a page with two roulettes, index 0 ("single", diamond cost in lblUseDiaNum_Normal) and
 * index 1 ("continuity", cost in lblUseDiaNum_Ten), each drawn by its own WgtRoulleteControl.
 * Start builds the timers and tween targets, downloads the sound clips, then loads the panel data
 * from the server. A spin flows from a start-button handler (diamond check, fades, tweens) to
 * OnFinishedFade, which posts the execute request and starts the wheel with the returned ids. Then
 * resultRolette plays effects and opens the item dialog, whose OK button drops the curtain, and
 * NextRoulette fetches fresh data, makes the spun roulette special for a time limit and clears
 * both spinning flags. All three requests write the shared jsonData through their callbacks, and
 * Update ends special mode once a timer stops while neither wheel spins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/*===========================================================================*/
/* ルーレット制御 */
public class PnlRouletteControl : PageBaseControl
{
	const float MAXROLLSPEED = 9.9f;
	const float ACCELERATION_ROLL_SPEED = 6.0f;
	const float DECELERATION_ROLL_SPEED = 2.4f; //減速スピード
	const float DEFAULT_ROLL_SPEED = 6.0f;
	public static PnlRouletteControl self;

	[SerializeField] GameObject[] wgtRouletteControl = new GameObject[2];
	[SerializeField] UILabel lblUseDiaNum_Normal;
	[SerializeField] UILabel[] lblNextItemID = new UILabel[2];
	[SerializeField] UILabel[] lblSellTime = new UILabel[2];
	[SerializeField] UIWidget[] wgtSpecialTime = new UIWidget[2];
    [SerializeField] GameObject[] wgtStartbtn = new GameObject[2];
	[SerializeField] GameObject wgtEventInfo_Normal;
	[SerializeField] UILabel lblEventName_Normal;
	[SerializeField] UILabel lblEventTime_Normal;
	bool tweenBtn_Normal = false;

    [SerializeField] UILabel lblUseDiaNum_Ten;
	bool tweenBtn_Ten = false;

	[SerializeField] GameObject centerCharacterObj;
	[SerializeField] GameObject fadeEffectObj;
	[SerializeField] GameObject finishEffectObj;
	[SerializeField] GameObject flashEffectObj;
	/// <summary>
	/// Counts finished flash tweens in OnFinishedScreenFlashEffect; the flash object is switched
	/// off at the second one.
	/// </summary>
	int tweenFinishCnt = 0;

	[SerializeField] UITexture texCloud;
	/// <summary>
	/// Horizontal UV offset of the cloud texture, kept in the range 0 to 1 by Update.
	/// </summary>
	float cloudOfssetX = 0;

	GameObject PlayRouletteObj_Outside;
	GameObject PlayRouletteObj_Inside;
	GameObject[] timeleftCounterObj = new GameObject[2];

	//頂点の位置
	Vector3[] wgtStartBtnFromPos = new Vector3[2];
	Vector3[] wgtStartBtnToPos = new Vector3[2];
	Vector3[] wgtSpecialTimefromPos = new Vector3[2];
	Vector3[] wgtSpecialTimeToPos = new Vector3[2];

	[SerializeField] GameObject gridCenterGo;
	[SerializeField] UIScrollBar scrollbar;

	/// <summary>
	/// Last parsed server response, replaced by whichever of the three callbacks reaches FINISH;
	/// each coroutine reads it right after its own request stops being active.
	/// </summary>
	JsonData jsonData;
	JsonData user_jsonData;
	/// <summary>
	/// Diamond cost per roulette, filled from use.item_num in LoadPanelData; the start handlers
	/// open the purchase dialog when the player has fewer diamonds than this.
	/// </summary>
	int[] useDiaNum = new int[2];
	
	/// <summary>
	/// Set per roulette in ChangeRoulette after a spin and cleared in FeverRolette when special
	/// time ends; it picks the special result sound.
	/// </summary>
	bool[] feverModeFlg = new bool[2];
	/// <summary>
	/// Roulette ids from data[n].id; CB_ROULETTE_PLAY sends post_text[post_id] as the "id" field.
	/// </summary>
	string[] post_text = new string[2];
	int post_id;
	float[] intervalSE = new float[2];
	
	int RouletteCnt;
	SoundManager soundManager;
	string[] seList_;
	Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>();

	public override void Awake()
	{
		base.Awake();
		lblSellTime[0].gameObject.SetActive(false);
		lblSellTime[1].gameObject.SetActive(false);
	}

	IEnumerator Start()
	{
		init();
		self = this;

		//スクリーンタップエフェクトを表示
		ScreenTapEffectManager tapManager = GetScreenTapEffectManager();
		tapManager.SetScreenTapEffectParent(transform);

		// Each grid cell is one window wide, so the two roulettes lie one screen apart.
		gridCenterGo.GetComponent<UIGrid>().cellWidth = GetComponent<UIPanel>().GetWindowSize().x;

		wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().Init(0);
		wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().Init(1);

		for (int i = 0; i < 2; ++i) {
			// Two timer objects are created, one per roulette, and FeverRolette polls them every
			// frame.
			timeleftCounterObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Common/TimeLeftCounter"));
			timeleftCounterObj[i].transform.localPosition = Vector3.zero;
			timeleftCounterObj[i].transform.localScale = Vector3.one;
		}

		for (int i = 0; i < 2; ++i) {
			//親を自分自身に設定
			timeleftCounterObj[i].transform.parent = gameObject.transform;

			// From and to positions start equal; only the offsets below differ, so each tween
			// moves along one axis.
			wgtSpecialTimefromPos[i] = wgtSpecialTime[i].transform.localPosition;
			wgtSpecialTimeToPos[i] = wgtSpecialTime[i].transform.localPosition;

			wgtStartBtnFromPos[i] = wgtStartbtn[i].transform.localPosition;
			wgtStartBtnToPos[i] = wgtStartbtn[i].transform.localPosition;
			// The start button's hidden position is 500 units below where it rests in the scene.
			wgtStartBtnToPos[i].y -= 500;
		}

		// The special-time label of roulette 0 slides out 200 units to the left and that of
		// roulette 1 slides out 200 units to the right.
		wgtSpecialTimeToPos[0].x -= 200;
		wgtSpecialTimeToPos[1].x += 200;
		
		soundManager = GetSoundManager();
		SoundConfig.SetCharID(AppConfig.CardCharID.MAX, false);

		// These ids are both the download list and the keys of seDic_; PlaySE and PlayVoice can
		// only play types that appear here.
		seList_ = new string[] {
			SoundConfig.SE_ID[SoundConfig.SE_Type.ROULETTE_ROLL],
			SoundConfig.SE_ID[SoundConfig.SE_Type.ROULETTE_STOP],
			SoundConfig.SE_ID[SoundConfig.SE_Type.ROULETTE_RESULT],
			SoundConfig.SE_ID[SoundConfig.SE_Type.TEN_ROULETTE_RESULT],
			SoundConfig.SE_ID[SoundConfig.SE_Type.SPECIAL_ROULETTE_RESULT],
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.ROULETTE_MOVE, -1),
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.ROULETTE_NORMAL_START, -1),
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.ROULETTE_NORMAL_RESULT, -1),
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.ROULETTE_SPECIAL_START, -1),
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.ROULETTE_SPECIAL_RESULT, -1)
		};

		//音声のダウンロード
		DownLoadManager.self.SetResource(seList_, DownLoadManager.SIZE.MAX, null);
		// Loading is started and then polled once per frame, so nothing below runs until every
		// clip has finished.
		DownLoadManager.self.LoadStart();
		DownLoadManager.self.Debug_Dic();
		while (!DownLoadManager.self.GetLoadEnd())
			yield return null;

		for (int i = 0; i < seList_.Length; ++i) {
			AudioClip audio_ = DownLoadManager.self.GetAudioClip(seList_[i], DownLoadManager.SIZE.MAX);
			// Dictionary.Add throws on a repeated key, so each id in seList_ must be distinct.
			seDic_.Add(seList_[i], audio_);
		}
		
		// Panel data is loaded only after seDic_ is filled, because the id 0 path of LoadPanelData
		// plays a voice through it.
		ResetRoulette(0);
		yield return null;
	}
	void OnDestroy()
	{
		// Clears the static instance so other code holding PnlRouletteControl.self no longer
		// reaches a destroyed page.
		self = null;
		destroy();
	}

	/*-----------------------------------------------------------------------*/
	/* Updateメソッド */
	void Update()
	{
		SelectRolette();
		FeverRolette();

		//雲のテクスチャ移動
		if (1.0f <= cloudOfssetX) cloudOfssetX = 0;
		texCloud.uvRect = new Rect(cloudOfssetX, 0, 1.0f, 1.0f);
		cloudOfssetX += 0.001f;
	}

	/*-----------------------------------------------------------------------*/
	/* ルーレット切り替え */
	void SelectRolette ()
	{
	}

	/// <summary>
	/// Runs every frame for both roulettes: while a timer counts it refreshes the time label, and
	/// after it stops it winds down that roulette's special mode.
	/// </summary>
	void FeverRolette()
	{
		for (int i = 0; i < 2; ++i) {

			if (timeleftCounterObj[i] != null) {
				//カウント中ならば
				if (timeleftCounterObj[i].GetComponent<TimeLeftCounter>().GetCountFlg() == true) {
					// Minute and second are joined with a colon exactly as returned; no padding is
					// added here.
					lblSellTime[i].text = (timeleftCounterObj[i].GetComponent<TimeLeftCounter>().GetMinute() + ":" + timeleftCounterObj[i].GetComponent<TimeLeftCounter>().GetSecond());
				} else {	//カウント終了ならば
					// Special mode is only wound down while neither roulette spins, so an expiring
					// timer never changes a wheel mid-spin.
					if (wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == false && wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == false) {
						//スペシャルフラグONならば
						if (wgtRouletteControl[i].GetComponent<WgtRoulleteControl>().GetSpecialMode() == true) {
							//スペシャルモードは終了する
							wgtRouletteControl[i].GetComponent<WgtRoulleteControl>().SetSpecialMode(false);
							// Clearing the flag here makes the next result use the plain result
							// sound again.
							feverModeFlg[i] = false;
							//カートンが落ちて無ければ落とす
							if (PnlCurtainManager.self.GetPlayCurtain() == false) PnlCurtainManager.self.StartCurtainEffect(1);
						}

						//制限時間表示とスペシャルルーレット時間表示を非表示にする
						wgtSpecialTime[i].gameObject.SetActive(false);
						// This runs every frame while the timer is stopped and both wheels are
						// idle, so both widgets stay hidden until new special data shows them
						// again.
						lblSellTime[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/*-----------------------------------------------------------------------*/
	/* 結果表示 */
	public void resultRolette() { StartCoroutine("OpenItemGetDialog"); }
	IEnumerator OpenItemGetDialog()
	{

		// The character slides to x = 200 when roulette 0 spun and to x = -200 when roulette 1
		// spun, moving it to the side away from its off-screen exit.
		if ( wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true) {
			TweenPosition.Begin(centerCharacterObj, 0.2f, new Vector3(200, centerCharacterObj.transform.localPosition.y, centerCharacterObj.transform.localPosition.z));
		}

		if ( wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true) {
			TweenPosition.Begin(centerCharacterObj, 0.2f, new Vector3(-200, centerCharacterObj.transform.localPosition.y, centerCharacterObj.transform.localPosition.z));
		}

		//キャラクター移動が終わってからエフェクトを再生する
		yield return new WaitForSeconds(1.0f);

		// The result sound depends on feverModeFlg, which ChangeRoulette sets after a spin and the end of
		// special time clears.
		if ( wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true) {
			if ( feverModeFlg[0] == false )
				soundManager.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.ROULETTE_RESULT]], 1.0f, false);
			else
				soundManager.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.SPECIAL_ROULETTE_RESULT]], 1.0f, false);
		}

		if ( wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true) {
			// Roulette 1 uses TEN_ROULETTE_RESULT for its non-special result, while roulette 0
			// uses ROULETTE_RESULT; in special mode both use SPECIAL_ROULETTE_RESULT.
			if ( feverModeFlg[1] == false )
				soundManager.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.TEN_ROULETTE_RESULT]], 1.0f, false);
			else
				soundManager.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.SPECIAL_ROULETTE_RESULT]], 1.0f, false);
		}

		// The particle effect and the alternate character sprite last for the 3-second wait, after
		// which both are restored.
		finishEffectObj.gameObject.SetActive(true);
		finishEffectObj.GetComponent<ParticleSystem>().Play();
		centerCharacterObj.GetComponent<UISprite>().spriteName = "chara_n_03";

		//エフェクトの再生に合わせて、結果音声を再生する
		yield return new WaitForSeconds(3.0f);

		if ( wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true ) {
			// The voice follows the roulette index, not feverModeFlg: roulette 0 gets
			// NORMAL_RESULT and roulette 1 gets SPECIAL_RESULT.
			PlayVoice(SoundConfig.VOICE_Type.ROULETTE_NORMAL_RESULT);
		}
		if ( wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true ) {
			PlayVoice(SoundConfig.VOICE_Type.ROULETTE_SPECIAL_RESULT);
		}
		
		finishEffectObj.gameObject.SetActive(false);
		centerCharacterObj.GetComponent<UISprite>().spriteName = "chara_n_01";

		string dialogTitle = "ルーレット結果";
		string dialogText = "アイテムGET!";
		// The dialog opens only after the effects, and InitItemGetDialog runs after OpenDialog,
		// using the items LoadPlayData queued with CreateGetItem.
		CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, dialogTitle, dialogText);

		CommonDialog.self.InitItemGetDialog();
		yield return null;
	}

	/// <summary>
	/// Registered as the dialog's OK handler by both start handlers, so closing the result dialog
	/// starts curtain effect 0.
	/// </summary>
	public void DialogItemGetOkBtn()
	{
		//切替判定
		PnlCurtainManager.self.StartCurtainEffect(0);
	}

	/*-----------------------------------------------------------------------*/
	/* 無料ルーレット実行 */
	public void OnClick_Normal_RouletteStart()
	{
		// Blocks a second press while another button action or a curtain effect is running; the
		// lock is taken before the diamond check.
		if (BtnManager.self.GetUsedBtn() == false && PnlCurtainManager.self.GetPlayCurtain() == false) {
			GetSoundManager().PlaySE (SoundManager.SE.BTN_OK, 1.0f, false);
			BtnManager.self.SetUsedBtn (true);

			//ダイヤが足りなければ購入ダイアログ
			if (GetPlayerData().diaNum < useDiaNum[0]) {
				// When diamonds are short the lock is released at once, so the player can press
				// again after buying.
				DiaPurchaseDialog.self.OpenDiaPurchaseDialog();
				BtnManager.self.SetUsedBtn (false);
			} else {
				// This flag is set first because OnFinishedFade, OpenItemGetDialog and
				// ChangeRoulette all choose their roulette by reading it.
				wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().SetPlayRoulette(true);
				//スペシャルモードなら、スペシャルモードの文字を徐々に画面外へ
				if (wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().GetSpecialMode() == true) {
					// Tweens start from the label's current position and full alpha, so a repeated
					// press still moves it out smoothly.
					wgtSpecialTime[0].GetComponent<TweenPosition>().from = wgtSpecialTime[0].transform.localPosition;
					TweenPosition.Begin(wgtSpecialTime[0].gameObject, 0.5f, wgtSpecialTimeToPos[0]);
					wgtSpecialTime[0].GetComponent<TweenAlpha>().from = 1.0f;
					TweenAlpha.Begin(wgtSpecialTime[0].gameObject, 0.5f, 0f);
				}

				//スクリーンタップ無効
				PnlScreenCover.self.SetScreenCoverActive(true);
				//メニュー縮小
				MenuControl.self.TweenScreenOut();
				//暗転
				fadeEffectObj.GetComponent<TweenAlpha>().from = 0;
				// The page darkens to half alpha over 0.4 seconds; OnFinishedFade continues the
				// spin once this fade is done.
				TweenAlpha.Begin(fadeEffectObj, 0.4f, 0.5f);
				//回すボタンを画面外
				wgtStartbtn[0].GetComponent<TweenPosition>().from = wgtStartBtnFromPos[0];
				// The button tween always starts from the stored resting position, which
				// ChangeRoulette restores after the spin.
				TweenPosition.Begin(wgtStartbtn[0], 0.2f, wgtStartBtnToPos[0]);
				//キャラクター移動
				TweenPosition.Begin(centerCharacterObj, 0.2f, new Vector3(GetComponent<UIPanel>().GetWindowSize().x, centerCharacterObj.transform.localPosition.y, centerCharacterObj.transform.localPosition.z));

				// Selects post_text[0] as the id CB_ROULETTE_PLAY will send.
				post_id = 0;

				CommonDialog.self.SetOkBtn(DialogItemGetOkBtn);

			}
		}
	}
	
	/*-----------------------------------------------------------------------*/
	/* 有料ルーレット実行 */
	public void OnClick_Ten_RouletteStart()
	{
		if (BtnManager.self.GetUsedBtn() == false && PnlCurtainManager.self.GetPlayCurtain() == false) {
			GetSoundManager().PlaySE (SoundManager.SE.BTN_OK, 1.0f, false);
			BtnManager.self.SetUsedBtn (true);

			// Same flow as the normal start, but for roulette 1, with the character moving left
			// instead of right.
			if (GetPlayerData().diaNum < useDiaNum[1]) {
				DiaPurchaseDialog.self.OpenDiaPurchaseDialog();
				BtnManager.self.SetUsedBtn (false);
			} else {
				//スクリーンタップ無効化
				PnlScreenCover.self.SetScreenCoverActive(true);

				wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().SetPlayRoulette(true);

				//スペシャルモードなら、スペシャルモードの文字を徐々に画面外へ
				if (wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().GetSpecialMode() == true) {
					wgtSpecialTime[1].GetComponent<TweenPosition>().from = wgtSpecialTime[1].transform.localPosition;
					TweenPosition.Begin(wgtSpecialTime[1].gameObject, 0.5f, wgtSpecialTimeToPos[1]);
					wgtSpecialTime[1].GetComponent<TweenAlpha>().from = 1.0f;
					TweenAlpha.Begin(wgtSpecialTime[1].gameObject, 0.5f, 0f);
				}

				//メニュー縮小
				MenuControl.self.TweenScreenOut();
				//暗転
				fadeEffectObj.GetComponent<TweenAlpha>().from = 0;
				TweenAlpha.Begin(fadeEffectObj, 0.4f, 0.5f);
				//回すボタンを画面外
				wgtStartbtn[1].GetComponent<TweenPosition>().from = wgtStartBtnFromPos[1];
				TweenPosition.Begin(wgtStartbtn[1], 0.2f, wgtStartBtnToPos[1]);
				//キャラクター移動
				TweenPosition.Begin(centerCharacterObj, 0.2f, new Vector3(-GetComponent<UIPanel>().GetWindowSize().x, centerCharacterObj.transform.localPosition.y, centerCharacterObj.transform.localPosition.z));

				// Selects post_text[1] for the execute request.
				post_id = 1;

				CommonDialog.self.SetOkBtn(DialogItemGetOkBtn);


			}
		}
	}

	/*-----------------------------------------------------------------------*/
	/* 
	 * ルーレットの黒画面がFINISHedするのを監視 
	 * 黒画面がFINISHedしたら、ポストする
	*/

	public void OnFinishedFade()
	{
		// The request type follows whichever roulette the start handler flagged; the string only
		// selects the branch in LoadPlayData.
		if (wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true) {
			StartCoroutine(LoadPlayData("single"));
		}

		if (wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true) {
			StartCoroutine(LoadPlayData("continuity"));
		}
	}

	/*-----------------------------------------------------------------------*/
	/* 
	 * ルーレットを次のデータに切り替える
	 * ポスト「ルーレットを実行」の後にコールする
	*/

	public void NextRoulette()
	{
		// Started by name, so the coroutine can also be stopped by the same string.
		StartCoroutine("ChangeRoulette");
	}

	//切り替えを終了させる
	public void OnFinishedScreenFlashEffect()
	{
		// Each call fades the flash to zero over 0.1 seconds; the second call resets the counter
		// and switches the flash object off.
		tweenFinishCnt++;
		TweenAlpha.Begin(flashEffectObj, 0.1f, 0f);
		//ルーレットと背景を表示し終わったら、更にフラッシュエフェクトをフェードアウトさせる
		if (tweenFinishCnt == 2) {
			tweenFinishCnt = 0;
			flashEffectObj.SetActive(false);
		}
	}

	/*-----------------------------------------------------------------------*/
	/* ページ読み込み時の画像、テキストの入れ込み */

	public void ResetRoulette(int id) { StartCoroutine(LoadPanelData(id)); }
	/// <summary>
	/// Fetches both roulettes' contents and fills them in; id 0 finishes the first page load and id
	/// 1 restores the page behind the curtain.
	/// </summary>
	IEnumerator LoadPanelData(int id)
	{
		string[] itemName = new string[8];
		string[] spriteName = new string[8];
		int[] itemCategory = new int[8];
		int[] itemNum = new int[8];
		int[] charId = new int[8];
		int[] heddenId = new int[8];

		ConnectContainer con = null;
		con = GetConnect().Post(ConnectConfig.ApiType.ROLETTE_DATA, Connect.ResultType.JSON, true, false, CB_ROULETTE_MANAGE, null, 10f);

		// The callback parses the response into jsonData before the container stops being active,
		// so jsonData is read only after this loop.
		while (con.isActive)
			yield return null;

		// On error the callback has already loaded the Error scene, so the panel is left as it is.
		if(con.errorType != Connect.ErrorTypeID.None) yield break;

		//イベント
		if (((IDictionary)jsonData["data"]["single"]).Contains("event") && jsonData["data"]["single"]["event"] != null) {
			// The event banner is shown only when show_flag parses to 1; any other value leaves it
			// as it was.
			int event_id = int.Parse(jsonData["data"]["single"]["event"]["show_flag"].ToString());
			//イベント中ならば
			if ( event_id == 1) {
				wgtEventInfo_Normal.SetActive(true);
				lblEventName_Normal.text = jsonData["data"]["single"]["event"]["title"].ToString();
				lblEventTime_Normal.text = jsonData["data"]["single"]["event"]["event_time"].ToString();
			}
		}

		//ルーレット
		for (int rouletteCnt = 0; rouletteCnt < 2; ++rouletteCnt) {
			// data is indexed by position here, so with LitJson the first entry under data fills
			// roulette 0 and the second fills roulette 1. For each, its items fill the wheel and
			// use.item_num sets its diamond cost.
			post_text[rouletteCnt] = jsonData["data"][rouletteCnt]["id"].ToString();
			//スペシャルガチャなら
			if (((IDictionary)jsonData["data"][rouletteCnt]).Contains("time") && jsonData["data"][rouletteCnt]["time"] != null) {
				// The timer counts from the player's current time to this end time, and the
				// special label is put back at its resting spot without a tween.
				string time_end = jsonData["data"][rouletteCnt]["time"].ToString();
				//制限時間タイマーセット
				timeleftCounterObj[rouletteCnt].GetComponent<TimeLeftCounter>().SetCountTime(GetPlayerData().timeNow, time_end);
				//スペシャルルーレット時間表示を再表示(徐々に登場するアニメーションは行わない)
				wgtSpecialTime[rouletteCnt].gameObject.SetActive(true);
				wgtSpecialTime[rouletteCnt].transform.localPosition = wgtSpecialTimefromPos[rouletteCnt];
				//スペシャルルーレットフラグを有効
				//回転中は他のルーレットを選べなくする
				wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().SetSpecialMode(true);
				wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().feverRoletteDisp();

				//制限時間表示ONに
				lblSellTime[rouletteCnt].gameObject.SetActive(true);
			}

			// Exactly eight slots are read per roulette; an items or rates array with fewer
			// entries makes the indexer throw.
			for (int i = 0; i < 8; ++i) {
				itemNum[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["item_num"].ToString());
				itemName[i] = jsonData["data"][rouletteCnt]["items"][i]["item_asset_name"].ToString();
				itemCategory[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["item_category"].ToString());
				heddenId[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["hedden_flag"].ToString());

				// char_id is optional per item; when it is absent the slot is set to 0.
				if (((IDictionary)jsonData["data"][rouletteCnt]["items"][i]).Contains("char_id") && jsonData["data"][rouletteCnt]["items"][i]["char_id"] != null) {
					charId[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["char_id"].ToString());
				} else {
					charId[i] = 0;
				}

				// The slot sprite is built from the rate value, e.g. rates[i] = 3 gives
				// "normal_3_01" on roulette 0 and "11times_3_01" on roulette 1.
				if (rouletteCnt == 0) {
					spriteName[i] = "normal_" + jsonData["data"][rouletteCnt]["rates"][i].ToString()+ "_01"; }
				else if (rouletteCnt == 1) {
					spriteName[i] = "11times_" + jsonData["data"][rouletteCnt]["rates"][i].ToString()+ "_01"; }

			}
			//ルーレットの中身をセット
			wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().NextRoulette(spriteName, itemName, itemCategory, itemNum, charId, heddenId);
			
			//使用ダイヤ数取得
			useDiaNum[rouletteCnt] = int.Parse(jsonData["data"][rouletteCnt]["use"]["item_num"].ToString());
			//使用ダイヤ数反映
			if (rouletteCnt == 0) lblUseDiaNum_Normal.text = useDiaNum[rouletteCnt].ToString();
			else if (rouletteCnt == 1) lblUseDiaNum_Ten.text = useDiaNum[rouletteCnt].ToString();
		}
		
		if (id == 0) {
			PnlLoading.self.EndLoad();	//ロード画面終わりだよ
			// The tutorial opens as soon as loading ends, while the move voice waits 0.5 seconds.
			m_PageBaseMenuControl.OpenTutorial(AppConfig.TUTORIAL_ID.ROULETTE, null);

			//呼び出し直後はルーレットが回転もしていないし白カーテン中で次のルーレットを仮想に表示してしまっているので音が鳴ると違和感があるので上記した場所に設置
			yield return new WaitForSeconds(0.5f);
			PlayVoice(SoundConfig.VOICE_Type.ROULETTE_MOVE);
		} else if (id == 1) {

			// Roulettes that did not come back special have their fever look hidden before the
			// curtain lifts.
			for (int rouletteCnt = 0; rouletteCnt < 2; ++rouletteCnt) {
				//スペシャルガチャじゃなければ、ガチャに戻す
				if (wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().GetSpecialMode() == false) {
					wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().feverRoletteHide();
				}
			}

			// The curtain rises only after both roulettes are refilled, so the new contents are
			// never seen half built.
			PnlCurtainManager.self.CurtainUpEffect();
		}
		yield return null;
	}

	/*-----------------------------------------------------------------------*/
	/* ルーレットを切り替える */
	IEnumerator ChangeRoulette()
	{
		string[]itemName = new string[8];
		string[]spriteName = new string[8];
		int[]itemCategory = new int[8];
		int[]itemNum = new int[8];
		int[] charId = new int[8];
		int[] heddenId = new int[8];

		ConnectContainer con = null;
		// Sent after a spin; its response replaces jsonData with the next contents of both
		// roulettes.
		con = GetConnect().Post(ConnectConfig.ApiType.ROLETTE_UPDATE, Connect.ResultType.JSON, true, false, CB_ROULETTE_UPDATE, null, 10f);

		while (con.isActive) 
			yield return null;

		if(con.errorType != Connect.ErrorTypeID.None) yield break;

		//スクリーンタップ有効
		MenuControl.self.TweenScreenIn();
		//暗幕を消しておく
		fadeEffectObj.GetComponent<UISprite>().alpha = 0;

		//イベント
		if (((IDictionary)jsonData["data"]["single"]).Contains("event") && jsonData["data"]["single"]["event"] != null) {
			// Same event banner handling as LoadPanelData, applied to the updated data.
			int event_id = int.Parse(jsonData["data"]["single"]["event"]["show_flag"].ToString());
			//イベント中ならば
			if ( event_id == 1) {
				wgtEventInfo_Normal.SetActive(true);
				lblEventName_Normal.text = jsonData["data"]["single"]["event"]["title"].ToString();
				lblEventTime_Normal.text = jsonData["data"]["single"]["event"]["event_time"].ToString();
			}
		}

		// For the roulette that just spun, the "time" entry is read with no check that it exists.
		// That roulette becomes special with a new timer, its label is reset in position and
		// alpha, and its start button returns to its resting spot.
		for (int rouletteCnt = 0; rouletteCnt < 2; ++rouletteCnt) {

			//回転中
			if (wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().GetPlayRoulette() == true) { 

				//制限時間取得
				string time_end = jsonData["data"][rouletteCnt]["time"].ToString();
				//制限時間タイマーセット
				timeleftCounterObj[rouletteCnt].GetComponent<TimeLeftCounter>().SetCountTime(GetPlayerData().timeNow, time_end);
				//スペシャルルーレット時間表示を再表示
				wgtSpecialTime[rouletteCnt].gameObject.SetActive(true);
				// Putting back the position and alpha undoes the slide and fade the start handler
				// applied to this label.
				wgtSpecialTime[rouletteCnt].transform.localPosition = wgtSpecialTimefromPos[rouletteCnt];
				//透明度戻しておく
				wgtSpecialTime[rouletteCnt].alpha = 1.0f;
				//スペシャルルーレットフラグを有効
				feverModeFlg[rouletteCnt] = true;
				//回転中は他のルーレットを選べなくする
				wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().SetSpecialMode(true);
				wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().feverRoletteDisp();

				lblSellTime[rouletteCnt].gameObject.SetActive(true);

				//位置を元に戻す
				wgtStartbtn[rouletteCnt].transform.localPosition = wgtStartBtnFromPos[rouletteCnt];
			}

			// The item and sprite rules match LoadPanelData; the playing flag is read above before
			// being cleared after NextRoulette, so that order must stay.
			for (int i = 0; i < 8; ++i) {

				itemNum[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["item_num"].ToString());
				itemName[i] = jsonData["data"][rouletteCnt]["items"][i]["item_asset_name"].ToString();
				itemCategory[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["item_category"].ToString());
				heddenId[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["hedden_flag"].ToString());
				
				if (((IDictionary)jsonData["data"][rouletteCnt]["items"][i]).Contains("char_id") && jsonData["data"][rouletteCnt]["items"][i]["char_id"] != null) {
					charId[i] = int.Parse(jsonData["data"][rouletteCnt]["items"][i]["char_id"].ToString());
				} else {
					charId[i] = 0;
				}

				if (rouletteCnt == 0) {
					spriteName[i] = "normal_" + jsonData["data"][rouletteCnt]["rates"][i].ToString() + "_01"; }
				else if (rouletteCnt == 1) {
					spriteName[i] = "11times_" + jsonData["data"][rouletteCnt]["rates"][i].ToString() + "_01"; }
			
			}

			//ルーレットの中身をセット
			wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().NextRoulette(spriteName, itemName, itemCategory, itemNum, charId, heddenId);

			//回転中かを初期化(次に回せるようにするため)
			wgtRouletteControl[rouletteCnt].GetComponent<WgtRoulleteControl>().SetPlayRoulette(false);
		}
			
		// Lifting the curtain ends the switch; by now both wheels are refilled and neither is
		// flagged as spinning.
		PnlCurtainManager.self.CurtainUpEffect();
	}

	/*-----------------------------------------------------------------------*/
	/* ルーレット実行 */

	IEnumerator LoadPlayData(string roulette_type)	//SingleRoulette or ContinuityRoulette
	{
		//ポスト
		ConnectContainer con = null;
		// The roulette id is added to the post in CB_ROULETTE_PLAY at INIT, taken from
		// post_text[post_id] set by the start handler.
		con = GetConnect().Post(ConnectConfig.ApiType.ROLETTE_EXEC, Connect.ResultType.JSON, true, false, CB_ROULETTE_PLAY, null, 10f);

		while (con.isActive) 
			yield return null;

		if(con.errorType != Connect.ErrorTypeID.None) yield break;

		// nextID holds item_id at index 0 and rate_id at index 1; StartRoulette receives both.
		int[] nextID = new int[2];

		//itemID
		nextID[0] = int.Parse(jsonData["data"]["result"]["item_id"].ToString());

		//rateID
		nextID[1] = int.Parse(jsonData["data"]["result"]["rate_id"].ToString());

		//ルーレット回転開始

		if ( roulette_type == "single" ) {
			// The start voice plays, then the matching wheel starts turning toward the returned
			// result.
			PlayVoice(SoundConfig.VOICE_Type.ROULETTE_NORMAL_START);
			wgtRouletteControl[0].GetComponent<WgtRoulleteControl>().StartRoulette(nextID);
		}

		if ( roulette_type == "continuity" ) {
			PlayVoice(SoundConfig.VOICE_Type.ROULETTE_SPECIAL_START);
			wgtRouletteControl[1].GetComponent<WgtRoulleteControl>().StartRoulette(nextID);
		}

		//アイテム数をセットしておく
		int itemNum = int.Parse(jsonData["data"]["result"]["item_data_count"].ToString());
		// item_data_count sets how many won items are queued. Each dialog line is the name, "x",
		// then the count, so item_name "A" with item_num 3 gives "Ax3".
		for (int i = 0; i < itemNum; ++i) {
			string dialogText = jsonData["data"]["result"]["item_data"][i]["item_name"].ToString();
			dialogText += "x" + jsonData["data"]["result"]["item_data"][i]["item_num"].ToString();		
			string itemName = jsonData["data"]["result"]["item_data"][i]["item_asset_name"].ToString();
			CommonDialog.self.CreateGetItem(dialogText, itemName);
		}
	}


	/// <summary>
	/// Plays from the downloaded clips; a type missing from seList_ makes the dictionary lookup
	/// throw KeyNotFoundException.
	/// </summary>
	public void PlaySE (SoundConfig.SE_Type se_) {
		GetSoundManager().PlaySE(seDic_[SoundConfig.SE_ID[se_]], 1.0f, false);
	}
	public void PlayVoice (SoundConfig.VOICE_Type voice_) {
		// The current voice is stopped first, then the clip is found with the same GetVoice(type,
		// -1) key used when building seList_ in Start.
		GetSoundManager().VoiceStop(0f);
		GetSoundManager().PlayVoice(seDic_[SoundConfig.GetVoice(voice_, -1)], -1f, 1.0f, 2.5f);
	}

	/*-----------------------------------------------------------------------*/
	/* ルーレット情報取得APIポスト */

	void CB_ROULETTE_MANAGE(ConnectStatus stat, ref ConnectContainer container)
	{
		// Only FINISH and ERROR act; INIT and VALIDATE add nothing to this request.
		switch (stat) {

		case ConnectStatus.INIT:

			break;
		case ConnectStatus.VALIDATE:

			break;
		case ConnectStatus.FINISH:

			string result = container.www.text;
			// The parsed response is kept in jsonData, which LoadPanelData reads once the request
			// finishes, and it also updates the user status.
			jsonData = JsonMapper.ToObject(result);

			//ユーザ情報更新
			UpdateUserStatus(jsonData);

			break;
		case ConnectStatus.ERROR:

			// Any error leaves the page for the Error scene, and the waiting coroutine then stops
			// at its error check.
			LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white, null, null);

			break;
		}
	}

	/*-----------------------------------------------------------------------*/
	/* ルーレットポスト */

	void CB_ROULETTE_PLAY(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat) {

		case ConnectStatus.INIT:

			// The only posted field; which roulette spins depends on post_id being set before
			// OnFinishedFade starts this request.
			container.post.Add("id", post_text[post_id]);
			break;
		case ConnectStatus.VALIDATE:

			break;
		case ConnectStatus.FINISH:

			string result = container.www.text;
			jsonData = JsonMapper.ToObject(result);

			//ユーザ情報更新
			UpdateUserStatus(jsonData);

			break;
		case ConnectStatus.ERROR:

			LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white, null, null);

			break;
		}
	}

	/*-----------------------------------------------------------------------*/
	/* ルーレット切り替えのときのAPIポスト */

	void CB_ROULETTE_UPDATE(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat) {

		case ConnectStatus.INIT:

			break;
		case ConnectStatus.VALIDATE:

			break;
		case ConnectStatus.FINISH:

			string result = container.www.text;
			jsonData = JsonMapper.ToObject(result);

			//ユーザ情報更新
			UpdateUserStatus(jsonData);

			break;
		case ConnectStatus.ERROR:

			LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white, null, null);

			break;
		}
	}

}

/*===========================================================================*/
/* ルーレットの回転データ */
public class RouletteData
{
	public float rollSpeed;
	public float stopAngle;
	public bool rollStop;

	/// <summary>
	/// A new instance starts with zero speed, zero stop angle and rollStop false.
	/// </summary>
	public RouletteData()
	{
		rollSpeed = 0f;
		stopAngle = 0f;
		rollStop = false;
	}
}
