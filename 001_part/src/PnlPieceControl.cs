/*
 * Runs a paged screen of puzzle cards: Start resets the layout and launches LoadJson, which posts
 * the piece-data request, parses the reply into jsonData (CB_PIECE_DATA), rebuilds cardDic keyed
 * by pcid, instantiates one PieceManager prefab per card under the scroll view, then downloads six
 * sound clips into seDic_. Once the loading panel reports done, Update eases the header, footer
 * and arrow sprites and dispatches on the action state, where NONE snaps swipes to pages and
 * LEFT/RIGHT slide to the page in centerManagerNum. SendResult posts a card through SendData,
 * which refreshes jsonData and cardDic; UpdataManager then reconciles managerObj with the new
 * dictionary. It removes or recycles a finished card, compacts the array and starts the clear
 * sequence when no cards remain. jsonData, managerObj, centerManagerNum and action are shared by
 * all of these paths.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

//ピース
[RequireComponent (typeof (TimeLeftCounter))]
public class PnlPieceControl : PageBaseControl
{
	const int DataMax = 3;
	const float sliderBase_Right = 250.0f;
	const float sliderBase_move  = 30.0f;

	/// <summary>
	/// Scales the per-frame Lerp rates below: actionTime * 5 * Time.deltaTime is about 0.083 at 60
	/// fps, so each frame closes roughly 8% of the remaining gap.
	/// </summary>
	const float actionTime = 1.0f;

	/// <summary>
	/// 表示物
	/// </summary>
	#region UI
	[SerializeField]UILabel LblPerfect;//パーフェクト表示
	[SerializeField]UILabel LblResultMax;//GET済みのカードの総数
	[SerializeField]UILabel LblResultNow;//手元にあるカード枚数
	[SerializeField]UILabel LblRemain;
	[SerializeField]UILabel LblRemain_Wait;
	[SerializeField]UILabel LblTime;
	/// <summary>
	/// One PieceManager object per card, indexed by page; a slot becomes null when UpdataManager
	/// destroys a finished card and stays null until the array is compacted, which is why the index
	/// helpers skip nulls.
	/// </summary>
	GameObject[] managerObj;
	/// <summary>
	/// PieceManager prefab loaded by CreateManager and used as the template for every page.
	/// </summary>
	GameObject res;
	/// <summary>
	/// UIPanel on this object; its window width is the page width that every scroll target is a
	/// multiple of.
	/// </summary>
	UIPanel pnl;
	#endregion
	/// <summary>
	/// スクロール管理
	/// </summary>
	#region Scroll
	[SerializeField]int centerManagerNum;
	/// <summary>
	/// centerManagerNum above is the managerObj index of the centred page; this separate data index
	/// is only moved and wrapped by GetCenterDataNum.
	/// </summary>
	[SerializeField]int centerManagerData;

	[SerializeField]UIScrollView obj_scrollView;
	[SerializeField]UICenterOnChild centerOn_ScrollView;
	[SerializeField]BoxCollider coll_scrollView;
	/// <summary>
	/// Set by UpdataManager when a finished card was removed while others remain; Left and Right
	/// then re-lay the pages at multiples of the window width once their slide ends.
	/// </summary>
	bool changePosF;

	/// <summary>
	/// Latest parsed server reply, replaced on each FINISH by either callback; its data object is
	/// empty when there are no cards, which several readers check through Count.
	/// </summary>
	JsonData jsonData;
	ConnectContainer con;
	/// <summary>
	/// Non-null while LoadJson or SendData is running; Start uses it to avoid launching LoadJson
	/// twice and None() suppresses page snapping until it is cleared.
	/// </summary>
	Coroutine loadColoutine = null;

	/// <summary>
	/// Posted as pid and gp by CB_PIECE_USE_ITEM together with pieceData's pcid; SendResult sets
	/// all three before the request starts.
	/// </summary>
	int pid;
	int gp;
	
	/// <summary>
	/// Copied from user_data.piece in the reply and exposed through GetPieceCount.
	/// </summary>
	int pieceCount;
	/// <summary>
	/// Copied from data.g_piece; zero greys out the gold-piece sprite in UpdataFooter and makes
	/// OnClick_GPiece show the none-owned message.
	/// </summary>
	int GpieceCount;

	/// <summary>
	/// Required component fetched in Start; UpdataTime(true) configures it from server dates and
	/// every frame reads its day, hour, minute and second strings.
	/// </summary>
	TimeLeftCounter timeLeftCounter;
	#endregion
	/// <summary>
	/// 解除演出系
	/// </summary>
	#region ClearDirection
	[SerializeField]UIWidget wgtHeader;
	[SerializeField]UIWidget wgtFooter;
	[SerializeField]GameObject ObjSlider_Left;
	[SerializeField]GameObject ObjSlider_Right;
	float actionStartTime;
	
	[SerializeField]UISprite sprGpiece;
	/// <summary>
	/// Start of the current gold-piece wobble cycle; UpdataFooter resets it once more than 2
	/// seconds have passed.
	/// </summary>
	float moveStartTime_Gpiece;
	#endregion
	/// <summary>
	/// レアカードエフェクト
	/// </summary>
	#region REGETED
	[SerializeField]GameObject res_RGetEffect;
	/// <summary>
	/// Rare-card effect instance created in UpdataManager; ClearEffect does nothing while it still
	/// exists, because Unity's overloaded null check only becomes true after the object is
	/// destroyed.
	/// </summary>
	GameObject obj_RGetEffect;
	#endregion

	/// <summary>
	/// 処理終了後コールバック
	/// </summary>
	#region CallBack
	public delegate void LoadEndCallBack();
	/// <summary>
	/// One-shot hook run after a successful SendData and then cleared; SetLoadEndCallBack replaces
	/// any pending one.
	/// </summary>
	private LoadEndCallBack loadEndCallBack = null;
	#endregion

	/// <summary>
	/// 内部システム
	/// </summary>
	#region Sys
	[SerializeField]ACTION action = ACTION.NONE;
	/// <summary>
	/// Seconds since the last SetAction, recomputed at the start of every NowAction.
	/// </summary>
	float moveCalcTime;
	/// <summary>
	/// Reset by every SetAction call, so moveCalcTime measures time spent in the current state.
	/// </summary>
	float moveStartTime;
	#endregion

	/// <summary>
	/// カードリスト
	/// </summary>
	#region cardList
	Dictionary<int, PieceData> cardDic = new Dictionary<int, PieceData>();
	/// <summary>
	/// Card being sent by SendResult; CB_PIECE_USE_ITEM posts its pc_id as pcid.
	/// </summary>
	PieceData pieceData = new PieceData ();
	#endregion

	/// <summary>
	/// texture 
	/// </summary>
	#region texture
	[SerializeField]Texture[] texBack = new Texture[5];
	#endregion

	//　SE読み込みリスト
	string[] seList_;
	// SEのボリュームキー
	static Dictionary<string, int> kk;
	//　SEサウンドのみ
	Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Screen state driven by NowAction; only NONE counts as idle for GetEventF, so LOAD, MOVE,
	/// LEFT, RIGHT and the clear states block taps on the arrows and the gold piece.
	/// </summary>
	public enum ACTION {
		NONE = 0,
		LOAD,
		MOVE,
		LEFT,
		RIGHT,
		EVENT,
		CLEAREFFECT,
		CLEARSTART,
		CLEAR,
	}
	public enum TIME {
		YEAR = 0,
		MONTH,
		DAY,
		HOUR,
		MINUTE,
		SECONDO,
		MAX,
	}
	public override void Awake(){
		Debug.Log ("*** PnlPieceControl.Awake()");
		base.Awake ();
	}
	// Use this for initialization
	void Start ()
	{
		Debug.Log ("*** PnlPieceControl.Start()");

		init ();

		ScreenTapEffectManager tapEffect = GetScreenTapEffectManager();
		tapEffect.SetScreenTapEffectParent(this.transform);

		if( loadColoutine == null ){
			// Fetched before LoadJson starts because UpdataTime(true) at the end of that coroutine
			// configures this counter.
			timeLeftCounter = GetComponent<TimeLeftCounter>();
			Init ();
			loadColoutine = StartCoroutine ("LoadJson");			
		}
	}
	/// <summary>
	/// Puts the scroll on page 0 and hides the perfect label, both arrows, header and footer; the
	/// header is moved 20 up and the footer 20 right so UpdataHeader and UpdataFooter can ease them
	/// back to their origins.
	/// </summary>
	void Init(){
		centerManagerNum = 0;
		centerManagerData = 0;
		actionStartTime = Time.realtimeSinceStartup;
		moveStartTime = Time.realtimeSinceStartup;
		moveStartTime_Gpiece = Time.realtimeSinceStartup;

		res_RGetEffect = Resources.Load ("Prefabs/SceneMenu/Piece/EffectGetR") as GameObject;
		pnl = this.gameObject.GetComponent<UIPanel> ();

		LblPerfect.alpha = 0.0f;

		ObjSlider_Left.GetComponent<UISprite> ().alpha = 0.0f;
		ObjSlider_Right.GetComponent<UISprite> ().alpha = 0.0f;
		wgtHeader.alpha = 0.0f;
		wgtHeader.transform.localPosition = Vector3.up * 20.0f;
		wgtFooter.alpha = 0.0f;
		wgtFooter.transform.localPosition = Vector3.right * 20.0f;
		
	}
	/// <summary>
	/// Drops the cached clips and releases the global button lock so other screens are not left
	/// blocked.
	/// </summary>
	void OnDestroy()
	{
		seDic_.Clear();

		BtnManager.self.SetUsedBtn (false);
		Debug.Log ("*** PnlPieceControl.OnDestroy()");
		destroy ();
		Destroy (this.gameObject);
	}

	void Update ()
	{
		// Nothing runs until the loading panel reports its end, which LoadJson requests through
		// PnlLoading.self.EndLoad after data and sounds are ready.
		if (!PnlLoading.self.GetLoadEnd ()) {
			return;
		}

		// The animations run before the state step, so a state change made in NowAction is first
		// seen by these easings on the next frame.
		UpdataTime ();
		UpdataHeader ();
		UpdataFooter ();
		UpdataSlider ();
		
		NowAction ();
	}
	/// <summary>
	/// ACT
	/// </summary>
	#region Update

	void NowAction(){
		moveCalcTime = Time.realtimeSinceStartup - moveStartTime;
		switch (action) {

		case ACTION.NONE: None ();
			break;

		case ACTION.MOVE: Move ();
			break;

		case ACTION.LEFT: Left ();
			break;

		case ACTION.RIGHT: Right ();
			break;

		case ACTION.LOAD: Load ();
			break;

		case ACTION.EVENT:
			break;

	//ここからクリア時の挙動
		case ACTION.CLEAREFFECT: ClearEffect();
			break;
		case ACTION.CLEARSTART: ClearStart();
			break;
		case ACTION.CLEAR: Clear();
			break;
		}
	}
	#region NowActiom

	void None(){
		if( DownLoadManager.self.GetLoadEnd () == false){
			return;
		}
		if( loadColoutine != null ){
			return;
		}

		if ( obj_scrollView.enabled == false) {
			return;
		}

		float window_W = GetWindowSize ().x;

		float localPos = obj_scrollView.transform.localPosition.x;
		float to = -1.0f * window_W * GetCenterManagerNum ();

		// Page n rests at scroll x = -n * W; a drift of more than a tenth of a page starts a snap.
		// Example: W = 720 on page 1, target -720, scroll at -600 gives a drift of 120 > 72, and
		// localPos - to = 120 > 0 selects LEFT.
		if (Mathf.Abs (to - localPos) > Mathf.Abs (window_W / 10)) {
			//左
			
			float min = 0.0f;
			//右
			float max = -1.0f * (Mathf.Max (0, GetCenterManagerMax () - 1) * window_W);
			// Both bounds are strict: with 3 pages and W = 720 the range is (-1440, 0), so a view
			// resting exactly on the first or last page never snaps past it.
			if( max < obj_scrollView.transform.localPosition.x){
				if( min > obj_scrollView.transform.localPosition.x){
					// When the button is up the drag has ended, so the slide is committed; while
					// the finger is still down only the neighbouring page is activated so it is
					// visible during the drag.
					if(!Input.GetMouseButton (0) ){
						if( localPos - to > 0.0f ){
							SetAction ( ACTION.LEFT );
							SetCenterManagerNum(-1);
						} else if ( localPos - to < 0.0f ){
							SetAction ( ACTION.RIGHT );
							SetCenterManagerNum(1);
						}
						
					} else {
						if( localPos - to > 0.0f ){
							// The false flag makes SetCenterManagerNum only compute the wrapped,
							// null-skipping neighbour index without changing the centre.
							managerObj[SetCenterManagerNum(-1,false)].SetActive(true);
						} else {
							managerObj[SetCenterManagerNum(1,false)].SetActive(true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns to NONE once the centred PieceManager's GetEventF reports false.
	/// </summary>
	void Move(){
		if (!managerObj [centerManagerNum].GetComponent<PieceManager> ().GetEventF ()) {
			SetAction ( ACTION.NONE );
		}
	}

	/// <summary>
	/// Each frame in LEFT the drag collider is disabled, the target page is kept active and
	/// CenterOn animates toward it; the state ends when the scroll is within 3 units of -n * W.
	/// </summary>
	void Left(){
		coll_scrollView.enabled = false;
		managerObj [SetCenterManagerNum(0,false)].SetActive (true);

		float window_W = GetWindowSize ().x;
		float localPos = -1.0f * window_W;
		
		float localPos_ = obj_scrollView.transform.localPosition.x;
		float to = localPos * GetCenterManagerNum ();
		
		centerOn_ScrollView.CenterOn (managerObj [GetCenterManagerNum ()].transform);
		
		if (Mathf.Abs( to - localPos_ ) < 3.0f) {
			SetAction ( ACTION.NONE );
			coll_scrollView.enabled = true;
			// With a single live page the neighbour index equals the centre, so this check keeps
			// the visible page from being deactivated.
			if( GetCenterManagerNum () != SetCenterManagerNum (1, false) ){
				managerObj[SetCenterManagerNum (1,false)].SetActive (false);
			}
			if( changePosF ){
				// At page 0 the scroll view and clip offset are reset to the origin and every page
				// is placed at i * W, y 40. Otherwise only pages from the centre onward are moved,
				// closing the gap left by a removed card.
				if( GetCenterManagerNum () == 0 ){

					obj_scrollView.ResetPosition();
					obj_scrollView.transform.localPosition = new Vector3 (GetCenterManagerNum () * GetWindowSize ().x, 0.0f, 0.0f);
					obj_scrollView.panel.clipOffset = new Vector2 ( -1.0f * GetCenterManagerNum () * GetWindowSize ().x, 0.0f);
					for( int i = 0; i < managerObj.Length; i++ ){
						managerObj[i].transform.localPosition = new Vector3( i * GetWindowSize().x, 40.0f , 0.0f);
					}
				} else {
					// Pages left of the centre are not touched here; only indices from the centre
					// up are shifted down into the slots of the compacted array.
					for( int i = GetCenterManagerNum (); i < managerObj.Length; i++ ){
						managerObj[i].transform.localPosition = new Vector3( i * GetWindowSize().x, 40.0f , 0.0f);
					}
				}

				changePosF = false;
			}
		}
	}

	void Right(){
		coll_scrollView.enabled = false;
		managerObj [SetCenterManagerNum(0,false)].SetActive (true);

		// After compaction with the first card removed, the centre index still points at 0 but
		// that page sits one width to the right, so the target moves one page further. Example: W
		// = 720 and centre 0 give a target of -720.
		int createNum = (changePosF) ? 1 : 0;
		float window_W = GetWindowSize ().x;
		float localPos = -1.0f * window_W;
		
		float localPos_ = obj_scrollView.transform.localPosition.x;
		float to = localPos * (GetCenterManagerNum () + createNum );
		
		centerOn_ScrollView.CenterOn (managerObj [GetCenterManagerNum()].transform);

		// On arrival the page left of the centre is hidden unless it is the centre itself, and a
		// pending re-layout snaps the view back to 0 with pages at i * W.
		if (Mathf.Abs( to - localPos_ ) < 3.0f) {

			if( GetCenterManagerNum () != SetCenterManagerNum ( -1, false ) ){
				managerObj[SetCenterManagerNum (-1,false)].SetActive (false);
			}
			SetAction ( ACTION.NONE );
			coll_scrollView.enabled = true;

			if( changePosF ){

				obj_scrollView.ResetPosition();
				obj_scrollView.transform.localPosition = Vector3.zero;
				obj_scrollView.panel.clipOffset = Vector3.zero;
				for( int i = 0; i < managerObj.Length; i++ ){
					managerObj[i].transform.localPosition = new Vector3( i * GetWindowSize().x, 40.0f , 0.0f);
				}
				changePosF = false;

			}
		}
	}

	void Load(){
		
	}
	void Event(){
		
	}
	/// <summary>
	/// クリア時の挙動
	/// </summary>
	void ClearEffect(){
		// Runs only after the rare effect object is gone; it then queues one get-item dialog for
		// each entry in reward_item_data and moves on to CLEARSTART.
		if (obj_RGetEffect == null) {
			int length = jsonData ["data"] ["reward_item_data"].Count;
			for (int i = 0; i < length; i++) {
				JsonData itemData = jsonData ["data"] ["reward_item_data"] [i];
				string name = itemData ["item_name"].ToString ();
				string assetName = itemData ["item_asset_name"].ToString ();
				string desc = itemData ["item_desc"].ToString ();
				string num = itemData ["item_num"].ToString ();
				

				string m = "ピースコンプリート\n";
				m += "「"+name+"」";

				CommonDialog.self.CreateGetItem(m, assetName);
				CommonDialog.self.InitItemGetDialog();

			}

			SetAction (ACTION.CLEARSTART);
		}
		
	}
	/// <summary>
	/// Waits for the item assets queued by the dialogs to finish downloading, then opens the
	/// one-button rare-card dialog and enters CLEAR.
	/// </summary>
	void ClearStart(){
		if (DownLoadManager.self.GetLoadEnd () == false) {
			return;
		}

		CommonDialog.self.SetOkBtn (ChancelDialog);
		CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "レアカード獲得", "アイテムGET!");
		SetAction (ACTION.CLEAR);
	}
	/// <summary>
	/// Fades the perfect label toward fully visible a little more on each frame spent in CLEAR.
	/// </summary>
	void Clear(){

		LblPerfect.alpha = Mathf.Lerp (LblPerfect.alpha, 1.0f, actionTime * 5 * Time.deltaTime);

	}
	#endregion

	/// <summary>
	/// Decides from scroll distance and centre index whether each arrow is shown, fading toward the
	/// chosen alpha at 15 * deltaTime (about 0.25 per frame at 60 fps).
	/// </summary>
	void UpdataSlider(){

		UISprite leftUI = ObjSlider_Left.GetComponent<UISprite> ();
		UISprite rightUI = ObjSlider_Right.GetComponent<UISprite> ();
		leftUI.enabled = true;
		rightUI.enabled = true;

		float left = 1.0f;
		float right = 1.0f;
		
		int count = (managerObj == null) ? 0 : managerObj.Length;

		float localPos = -1.0f * obj_scrollView.transform.localPosition.x;
		float baseX = GetWindowSize ().x / 2;
		float to = (Mathf.Max (0, count - 1) ) * GetWindowSize ().x - GetWindowSize ().x/2;

		// The left arrow fades when scrolled less than half a page, and at page 0 it is also
		// disabled so it cannot be tapped.
		if (localPos <= baseX || GetCenterManagerNum () == 0) {
			left = 0.0f;
			if( GetCenterManagerNum () == 0 ){
				leftUI.enabled = false;
			}
		}
		// The right arrow fades within half a page of the last slot. Example: 3 slots with W = 720
		// give to = 1080, so a scroll distance of 1200 hides it. count includes null slots.
		if (localPos >= to || GetCenterManagerNum () >= count - 1) {
			right = 0.0f;
			if( GetCenterManagerNum () >= count - 1 ){
				rightUI.enabled = false;
			}
		}

		leftUI.alpha = Mathf.Lerp (leftUI.alpha, left, 15.0f * Time.deltaTime );
		rightUI.alpha = Mathf.Lerp (rightUI.alpha, right, 15.0f * Time.deltaTime );

	}
	/// <summary>
	/// Undoes the offset from Init by easing the header toward alpha 1 and the origin.
	/// </summary>
	void UpdataHeader(){
		wgtHeader.alpha = Mathf.Lerp (wgtHeader.alpha, 1.0f , 1.0f * 8 * Time.deltaTime);
		wgtHeader.transform.localPosition = Vector3.Lerp (wgtHeader.transform.localPosition, Vector3.zero, actionTime * 5 * Time.deltaTime);
	}
	/// <summary>
	/// In CLEAR the footer fades out while sliding 20 to the left; in every other state it eases
	/// back to the origin and full alpha.
	/// </summary>
	void UpdataFooter(){
		float gTimeMax = 2.0f;
		float gTimeNow = Time.realtimeSinceStartup - moveStartTime_Gpiece;

		if (action == ACTION.CLEAR ) {
			wgtFooter.alpha = Mathf.Lerp (wgtFooter.alpha, 0.0f , 1.0f * 8 * Time.deltaTime);
			wgtFooter.transform.localPosition = Vector3.Lerp ( wgtFooter.transform.localPosition, Vector3.left * 20.0f, actionTime * 5 * Time.deltaTime);
		} else {
			wgtFooter.alpha = Mathf.Lerp (wgtFooter.alpha, 1.0f , 1.0f * 8 * Time.deltaTime);
			wgtFooter.transform.localPosition = Vector3.Lerp ( wgtFooter.transform.localPosition, Vector3.zero , actionTime * 5 * Time.deltaTime);
		}

		var button = sprGpiece.GetComponent<UIButton> ();

		// The wobble has a 2-second cycle: 0.5 s still, 0.5 s of one full sine swing of ±3
		// degrees, then rest until the cycle resets. Example: 0.625 s gives gpTImeZero 0.25 and
		// sin 90° times 3, so 3 degrees.
		if (GpieceCount != 0) {
			
			float baseTime = 0.5f;
			float gpTime = ( Mathf.Max( gTimeNow - baseTime, 0.0f ) );
			float gpTImeZero = Mathf.Min( 1.0f, gpTime/ baseTime );

			// The sine covers a whole 360 degrees, so the sprite ends each swing at rotation 0.
			float bound = Mathf.Sin (360 * gpTImeZero * Mathf.Deg2Rad ) * 3.0f;

			Vector3 nin = new Vector3( 0.0f, 0.0f, bound);
			sprGpiece.transform.localRotation = Quaternion.Euler (nin);

			if( gTimeMax < gTimeNow ){
				moveStartTime_Gpiece = Time.realtimeSinceStartup;
			}
			sprGpiece.color = new Color ( 1.0f, 1.0f, 1.0f, 1.0f);

		} else {
			// With no gold pieces the sprite is set to 0.5 grey, and every UIButton state colour
			// is set to that same grey so hover and press show no change.
			Vector3 nin = new Vector3( 0.0f, 0.0f, 0.0f);
			sprGpiece.transform.localRotation = Quaternion.Euler (nin);

			sprGpiece.color = new Color ( 0.5f, 0.5f, 0.5f, 1.0f);
			button.pressed = sprGpiece.color;
			button.hover = sprGpiece.color;
			button.defaultColor = sprGpiece.color;
			button.disabledColor = sprGpiece.color;
		}
	}
	void MoveSlider(){
	
	}

	void UpdataTap(){

		if (Input.GetMouseButtonUp (0)) {
			//タップ終了時
			//ドラッグ終了時


		}else if(Input.GetMouseButtonDown (0)) {
			//タップ開始時

		}else if(Input.GetMouseButton (0)) {
			//(*ドラッグ開始時)

		}
	}
	/// <summary>
	/// シーンでの処理
	/// </summary>
	#region Scene
	void ChangePos(int itera){
		// Moves the centre by itera and gives each PieceManager a slide. The old centre leaves to
		// itera * 2W, the new one arrives from -itera * 2W to (0, 40), and any others go from -4W
		// to -2W times itera. Example: itera 1 with W = 720 sends the old card to 1440. The screen
		// then waits in MOVE.
		int beforeManagerNum = GetCenterManagerNum ();
		Debug.Log ("ChangePos::Before" + beforeManagerNum);
		
		SetCenterManagerNum (itera);
		int afterManagerNum = GetCenterManagerNum ();
		Debug.Log ("ChangePos::After" + afterManagerNum);
		
		int dataNum = int.Parse (jsonData ["data"] ["card_count"].ToString ());
		Vector3 beforeMousePos = Vector3.zero;

		// With one card only that card is moved back to (0, 40); the before and after slots are
		// both that same card.
		if (dataNum == 1) {
			Vector3 moveFrom;
			
			PieceManager hoge = managerObj [(int)afterManagerNum].GetComponent<PieceManager> ();
			moveFrom = new Vector3 ( 0.0f, 40.0f, 1.0f);

			hoge.SetMoveStartPos (hoge.transform.localPosition);
			hoge.SetMoveEndPos (moveFrom);
			hoge.SetAction (PieceManager.ACTION.PUZZLE_CHANGE);

		} else if (dataNum == 2) {
			// Only this branch skips null slots; the branches for three or more cards index every
			// slot directly.
			for(var i = 0; i < managerObj.Length; i++){
				if( managerObj[i] != null ){
					Vector3 moveTo;
					Vector3 moveFrom;
					
					PieceManager hoge = managerObj [i].GetComponent<PieceManager> ();

					if (beforeManagerNum == i) {
						
						moveFrom = new Vector3 ( 0.0f, 40.0f, 1.0f);
						moveTo = new Vector3 ( (float)itera * pnl.GetWindowSize().x * 2.0f, 40.0f, 1.0f);

						hoge.SetMoveStartPos (moveFrom);
						hoge.SetMoveEndPos (moveTo);
						hoge.SetMousePos (beforeMousePos);
						
					} else if (afterManagerNum == i) {
						
						moveFrom = new Vector3 ( (float)itera * pnl.GetWindowSize().x * -2.0f, 40.0f, 1.0f);
						moveTo = new Vector3 ( 0.0f, 40.0f, 1.0f);
						
						hoge.SetMoveStartPos (moveFrom);
						hoge.SetMoveEndPos (moveTo);
						hoge.SetMousePos (beforeMousePos);
					}
					hoge.SetAction (PieceManager.ACTION.PUZZLE_CHANGE);
				}
			}

		} else if (dataNum == 3) {
			for(var i = 0; i < managerObj.Length; i++){
				Vector3 moveTo;
				Vector3 moveFrom;

				PieceManager hoge = managerObj [i].GetComponent<PieceManager> ();
				
				if (beforeManagerNum == i) {
					
					moveFrom = new Vector3 ( 0.0f, 40.0f, 1.0f);
					moveTo = new Vector3 ( (float)itera * pnl.GetWindowSize().x * 2.0f, 40.0f, 1.0f);
					
					hoge.SetMoveStartPos (moveFrom);
					hoge.SetMoveEndPos (moveTo);
					hoge.SetMousePos (beforeMousePos);
					
				} else if (afterManagerNum == i) {
					
					moveFrom = new Vector3 ( (float)itera * pnl.GetWindowSize().x * -2.0f, 40.0f, 1.0f);
					moveTo = new Vector3 ( 0.0f, 40.0f, 1.0f);
					
					hoge.SetMoveStartPos (moveFrom);
					hoge.SetMoveEndPos (moveTo);
					hoge.SetMousePos (beforeMousePos);
					
				} else {
					
					moveFrom = new Vector3 ( (float)itera * pnl.GetWindowSize().x * -4.0f, 40.0f, 1.0f);
					moveTo = new Vector3 ( (float)itera * pnl.GetWindowSize().x * -2.0f, 40.0f, 1.0f);
					
					hoge.SetMoveStartPos (moveFrom);
					hoge.SetMoveEndPos (moveTo);
					hoge.SetMousePos (beforeMousePos);
				}
				hoge.SetAction (PieceManager.ACTION.PUZZLE_CHANGE);
			}
		} else {
			for(var i = 0; i < managerObj.Length; i++){
				Vector3 moveTo;
				Vector3 moveFrom;
				
				PieceManager hoge = managerObj [i].GetComponent<PieceManager> ();
				
				if (beforeManagerNum == i) {
					
					moveFrom = new Vector3 ( 0.0f, 40.0f, 1.0f);
					moveTo = new Vector3 ( (float)itera * pnl.GetWindowSize().x * 2.0f, 40.0f, 1.0f);
					
					hoge.SetMoveStartPos (moveFrom);
					hoge.SetMoveEndPos (moveTo);
					hoge.SetMousePos (beforeMousePos);
					
				} else if (afterManagerNum == i) {
					
					moveFrom = new Vector3 ( (float)itera * pnl.GetWindowSize().x * -2.0f, 40.0f, 1.0f);
					moveTo = new Vector3 ( 0.0f, 40.0f, 1.0f);
					
					hoge.SetMoveStartPos (moveFrom);
					hoge.SetMoveEndPos (moveTo);
					hoge.SetMousePos (beforeMousePos);
					
				} else {
					
					moveFrom = new Vector3 ( (float)itera * pnl.GetWindowSize().x * -4f, 40.0f, 1.0f);
					moveTo = new Vector3 ( (float)itera * pnl.GetWindowSize().x * -2.0f, 40.0f, 1.0f);
					
					hoge.SetMoveStartPos (moveFrom);
					hoge.SetMoveEndPos (moveTo);
					hoge.SetMousePos (beforeMousePos);
				}
				hoge.SetAction (PieceManager.ACTION.PUZZLE_CHANGE);
			}
		}
		SetAction (ACTION.MOVE);
	}
	/// <summary>
	/// Builds the pages: max is card_count, or 0 when the data object is empty. Each page starts at
	/// ((i + 1) * W, H) tilted -5 degrees, and the move end it is given is its rest slot (i * W,
	/// 40).
	/// </summary>
	void CreateManager(){

		res = Resources.Load("Prefabs/SceneMenu/Piece/PieceManager") as GameObject;
		int max = jsonData ["data"].Count == 0 ? 0 : int.Parse ( jsonData ["data"] ["card_count"].ToString () );
		int num = 0;
		
		PieceData cardDate = GetCardDicNum (num);

		// When there is no first card or no count, no pages are created and the screen goes
		// straight to CLEAR, leaving managerObj null; LoadJson checks that to pick the voice.
		if (cardDate == null || max == 0) {

			SetAction ( ACTION.CLEAR );
		} else {
			

			managerObj = new GameObject[ max ];
			for ( int i = 0; i < managerObj.Length; i++ ) {
				if( managerObj[i] == null ){

					PieceData data = GetCardDicNum (num);

					GameObject me = NGUITools.AddChild ( centerOn_ScrollView.gameObject, res);
					// num is both the dictionary position handed to GetCardDicNum and the page
					// index, so card k always rests at k * W.
					Vector3 moveTo = new Vector3( pnl.GetWindowSize().x * (num + 1) , pnl.GetWindowSize().y , 1.0f);
					Vector3 moveFrom = new Vector3( pnl.GetWindowSize().x * num, 40.0f, 1.0f);
					
					me.transform.localPosition = moveTo;
					me.transform.localRotation = Quaternion.Euler ( new Vector3( 0.0f, 0.0f ,-5.0f ) );
					me.transform.localScale = Vector3.one;
					
					me.GetComponent<PieceManager> ().transform.localPosition = moveTo;
					me.GetComponent<PieceManager> ().SetCreateNum (i);
					me.GetComponent<PieceManager> ().Init (this.GetComponent<PnlPieceControl>(), data );
					
					me.GetComponent<PieceManager> ().SetMoveStartPos ( moveTo );
					me.GetComponent<PieceManager> ().SetMoveEndPos ( moveFrom );

					managerObj [i] = me;
					num ++;

					if (max == num) {
						break;
					}
				}
			}
		}

		// Runs on both paths so the collected and total counters are shown even when the screen
		// opens in CLEAR.
		UpdataUI ();
	}

	//カードを貼るアクションへ引数を渡す
	public void SendResult ( PieceData piece_Data_, int pid_, int gp_ = 0) {
		// Stores what CB_PIECE_USE_ITEM will post. LOAD blocks GetEventF, and disabling the scroll
		// view stops None() from snapping while SendData runs.
		pieceData = piece_Data_;
		pid = pid_;
		gp = gp_;
		int c = pieceData.GetPieceNum ();
		int d = int.Parse( jsonData ["data"] ["card_count"].ToString() );

		SetAction( ACTION.LOAD );

		GetScrollview ().enabled = false;

		loadColoutine = StartCoroutine ("SendData");
	}
	/// <summary>
	/// Confirmation handler for using a gold piece: the centred card is marked through Set_Gpiece,
	/// then sent with pid 0 and gp 1.
	/// </summary>
	void OkDialog(){
		PieceManager piceManager = managerObj [GetCenterManagerNum ()].GetComponent<PieceManager> ();
		PieceData pieceData = piceManager.GetPieceData ();

		string card_name = pieceData.GetCard_Name ();
		int pc_id= pieceData.GetPc_ID ();
		
		piceManager.Set_Gpiece ();
		SendResult (pieceData, 0, 1);
	}

	void ChancelDialog(){
	}

	/// <summary>
	/// Shows card_max_num and card_comp_num, or 0 for both when the data object is empty, then
	/// refreshes the arrows.
	/// </summary>
	void UpdataUI(){

		int _max = jsonData["data"].Count == 0 ? 0 : int.Parse (jsonData ["data"] ["card_max_num"].ToString () );
		int _get = jsonData["data"].Count == 0 ? 0 : int.Parse (jsonData ["data"] ["card_comp_num"].ToString () );

		LblResultMax.text = _max.ToString ();
		LblResultNow.text = _get.ToString ();

		UpdataSlider ();
	}
	/// <summary>
	/// With init true, the countdown is set from user_data.ndate to data.end_date after replacing
	/// '-' with '/'; with no data both ends are equal. The label shows "7日以上" above 7 days, "N日"
	/// from 1 to 7 days, and hh:mm below one day.
	/// </summary>
	void UpdataTime(bool init = false){
		if ( init ) {
			
			string startStr = jsonData["user_data"]["ndate"].ToString().Replace("-", "/");
			string endStr = jsonData["data"].Count == 0 ? startStr : jsonData["data"]["end_date"].ToString().Replace("-", "/");
			
			timeLeftCounter.SetCountTime(startStr, endStr);

			Debug.Log( "UpdataTime::" + timeLeftCounter.GetDay() );
			
			int day = System.Int32.Parse( timeLeftCounter.GetDay() );
			int hour =  System.Int32.Parse(timeLeftCounter.GetHour());
			int minute =  System.Int32.Parse(timeLeftCounter.GetMinute());
			
			// Example: 3 days gives "3日", while 0 days, 5 hours and 7 minutes gives "05:07"
			// through the D2 format.
			if (day > 7) {
				LblTime.text = "7日以上";
			}
			
			if (day <= 7) {
				if( day < 1 ) {
					LblTime.text =	hour.ToString("D2") + ":" + minute.ToString("D2");
				} else {
					LblTime.text = day.ToString("0") + "日";
				}
			}
			
		} else {
			// Per frame the label is only rewritten below one day; under a minute it shows
			// seconds, and a negative second count is shown as "0秒".
			int day = int.Parse (timeLeftCounter.GetDay ());
			if( day < 1 ) {
				int hour = int.Parse (timeLeftCounter.GetHour ());
				int minute = int.Parse (timeLeftCounter.GetMinute ());
				int second = int.Parse (timeLeftCounter.GetSecond ());
				if ( minute < 1 ){
					if(  second < 0 ){
						LblTime.text = "0秒";
					} else{
						LblTime.text = second.ToString() + "秒";
					}
				} else {
					LblTime.text = hour.ToString("D2") + ":" + minute.ToString("D2");
				}
			}
		}

		// In CLEAR the surrounding labels switch to the next-update wording.
		if (action == ACTION.CLEAR) {
			LblRemain.text = "次の更新";
			LblRemain_Wait.text = "まで";
		}
	}

	//カードを外したあとの
	public void UpdataManager(){
		// Runs after SendData has refreshed cardDic. Each live page is looked up by pcid: a page
		// that is still present gets its updated data. The first page whose card is gone is
		// handled, and then the loop stops, so one missing card is processed per call.
		changePosF = false;
		
		int cardMax = int.Parse (jsonData ["data"] ["card_max_num"].ToString ());
		int cardComped = int.Parse (jsonData ["data"] ["card_comp_num"].ToString ());
		int cardNum = int.Parse (jsonData ["data"] ["card_count"].ToString ());

		//控えの枚数が0であれば再利用してO.K.
		//0以上はオブジェクト再生成

		for ( int i = 0; i < managerObj.Length; i++ ) {
			if( managerObj[i] != null ){
				PieceManager manager = managerObj[i].GetComponent<PieceManager>();
				PieceData pieceData_ = manager.GetPieceData();
				
				//更新データ
				PieceData originData = GetCardDicID( pieceData_.GetPc_ID() );
				// A missing pcid means that card left the server list since the last refresh.
				if( originData == null ){
					// Pages are destroyed only while there are more pages than unfinished cards.
					// Example: max 10 and comp 8 leave 2, so 3 pages force removal; otherwise the
					// page is recycled for a card not yet shown.
					if( managerObj.Length > cardMax - cardComped){
						
						//対象カードを削除
						Destroy( managerObj[i] );
						managerObj[i] = null;

						// No cards left starts the clear sequence: the rare effect is spawned, the
						// sound and voice are played, and ClearEffect waits until that effect is
						// gone.
						if( cardNum == 0){
							changePosF = false;
							
							obj_RGetEffect = Instantiate (res_RGetEffect) as GameObject;
							obj_RGetEffect.transform.parent = this.gameObject.transform;
							obj_RGetEffect.transform.localPosition = Vector3.zero;
							obj_RGetEffect.transform.localScale = Vector3.one;
							PlaySE (SoundConfig.SE_Type.RARE_ITEM_GET);
							PlayVoice (SoundConfig.VOICE_Type.PIECE_CARD_GET_RARE);
							SetAction(ACTION.CLEAREFFECT);
						}else {
							changePosF = true;
						}
					}else {

						//新規生成

						originData = GetCardDicNEW();
						// The recycled page takes the first dictionary card that no live page
						// holds and slides in from the right to the current page slot.
						int beforeScrollNum = GetCenterManagerNum();
						
						Vector3 moveTo = new Vector3( pnl.GetWindowSize().x * (beforeScrollNum + 1) , pnl.GetWindowSize().y , 1.0f);
						Vector3 moveFrom = new Vector3( pnl.GetWindowSize().x * beforeScrollNum, 40.0f, 1.0f);
						string url = originData.GetCard_Asset_Name ();

						manager.transform.localScale = Vector3.one;
						manager.transform.localRotation = Quaternion.Euler ( new Vector3( 0.0f, 0.0f ,-5.0f ) );
						manager.transform.localPosition = moveTo;
						manager.SetCreateNum ( beforeScrollNum );

						manager.Init( originData );
						
						manager.SetMoveStartPos ( moveTo );
						manager.SetMoveEndPos ( moveFrom );
					
					}
					break;
				}else {
					manager.SetPieceData( originData );
				}
			}
		}

		// Compaction: survivors are copied in order and renumbered. minMakeNum is the first
		// surviving old index and maxMakeNum the last null index, so minMakeNum > maxMakeNum means
		// the removed card was the first, and RIGHT keeps the centre. Otherwise the centre steps
		// back and LEFT slides there.
		if (changePosF) {

			//CenterOnを戻す
			GetScrollview().enabled = true;

			//マネージャー総数
			int enableMax = 0;
			
			//MAX対象を取得
			for (int i = 0; i < managerObj.Length; i++) {
				if ( managerObj[i] != null) {
					enableMax ++;
				}
			}

			int count = 0;
			
			int minMakeNum = -1;
			int maxMakeNum = 0;

			// worker keeps the old array with its null gaps while managerObj is reallocated at the
			// surviving count.
			GameObject[] worker = managerObj;
			
			managerObj = new GameObject[ enableMax ];
			
			for (int i = 0; i < worker.Length; i++) {
				if ( worker[i] != null) {
					managerObj[count] = worker[i];
					managerObj[count].GetComponent<PieceManager>().SetCreateNum( count );
					count++;
					if( minMakeNum == -1 ){
						minMakeNum = i;
					}
				} else {
					maxMakeNum = i;
				}
			}

			if( minMakeNum > maxMakeNum ){
				SetAction (ACTION.RIGHT);
			}else{
				SetCenterManagerNum(-1);
				SetAction (ACTION.LEFT);
			}
			
		}
		// Releases the button lock that the caller is expected to hold during the send.
		BtnManager.self.SetUsedBtn (false);
	}

	/// <summary>
	/// Spawns an extra rare-card effect under this panel without changing state or sounds.
	/// </summary>
	public void OnClick_Debug(){

		GameObject g = Instantiate (res_RGetEffect) as GameObject;
		g.transform.parent = this.gameObject.transform;
		g.transform.localPosition = Vector3.zero;
		g.transform.localScale = Vector3.one;
		
	}

	/// <summary>
	/// Ignored while the global button lock is held. Outside NONE, a tap only shows the completed
	/// message when in CLEAR. The OK handler defaults to ChancelDialog and is switched to OkDialog
	/// only for the confirm dialog.
	/// </summary>
	public void OnClick_GPiece(){

		if (BtnManager.self.GetUsedBtn ()) {
			return;
		}

		if (GetEventF () == false) {

			if (action == ACTION.CLEAR) {
				CommonDialog.self.SetOkBtn (ChancelDialog);
				CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "ゴールドピース",	"今週のカードはコンプリートしました。\n次回もお楽しみに♪" );
			}
			
			return;
		}

		BtnManager.self.SetUsedBtn (true);

		CommonDialog.self.SetOkBtn (ChancelDialog);

		// Zero gold pieces shows an info dialog; otherwise confirmation is offered only when the
		// centred page reports no running event.
		if (GpieceCount == 0) {
			CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "ゴールドピース",	"ゴールドピースをもっていません。" );
		}else {
			PieceManager piceManager = managerObj [GetCenterManagerNum ()].GetComponent<PieceManager> ();
			if (piceManager.GetEventF () == false) {

				string message = "[dc0909]もっているゴールドピース×"+ GpieceCount.ToString () + "[-] \n\n";
				message += "[232323]ゴールドピース×1で、\n残りのピースをうめてカードを\n開きますか？[-]";
				CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON, "ゴールドピース",	message);
				CommonDialog.self.SetOkBtn (OkDialog);
			}
		}

		BtnManager.self.SetUsedBtn (false);
	}
	/// <summary>
	/// Arrow taps do what a committed swipe in None() does: the button name picks the direction,
	/// and the centre steps with wrap-around and null skipping.
	/// </summary>
	public void OnClick_Arrow(){

		if (BtnManager.self.GetUsedBtn ()) {
			return;
		}

		if (GetEventF () == false || obj_scrollView.enabled == false) {
			return;
		}

		BtnManager.self.SetUsedBtn (true);

		string name = UIButton.current.name;
		switch (name) {
		case "SprSlider_Left" :
			SetAction ( ACTION.LEFT );
			SetCenterManagerNum(-1);
			break;
		case "SprSlider_Right" :
			SetAction ( ACTION.RIGHT );
			SetCenterManagerNum(1);
			break;
		}
		BtnManager.self.SetUsedBtn (false);
	}
	#endregion
	#region CoRoutine
	//カードデータ取得
	IEnumerator LoadJson () {

		// The order matters. cardDic must exist before CreateManager and queues the card assets.
		// The sound list is downloaded next, and seDic_ is filled before any PlayVoice. Then the
		// UI, timer and tutorial are set, the lock is released, the loading panel is ended so
		// Update starts, and loadColoutine is cleared so None() can snap.
		BtnManager.self.SetUsedBtn (true);
		con = GetConnect().Post (ConnectConfig.ApiType.PIECE_DATA, Connect.ResultType.JSON, true, false,CB_PIECE_DATA);

		while ( con.isActive == true ) {
			yield return null;
		}

		if (con.errorType != Connect.ErrorTypeID.None) {
			yield break;
		}
		
		// SetCardDic reads the jsonData that CB_PIECE_DATA stored while the request was active.
		SetCardDic ();
		CreateManager ();

		// サウンドリソースの読み込み処理
		SoundConfig.SetCharID(AppConfig.CardCharID.MAX, false);
		seList_ = new string[] {SoundConfig.SE_ID[SoundConfig.SE_Type.PIECE_EFFECT], SoundConfig.SE_ID[SoundConfig.SE_Type.ITEM_GET], SoundConfig.SE_ID[SoundConfig.SE_Type.RARE_ITEM_GET],
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.PIECE_MOVE,-1), SoundConfig.GetVoice(SoundConfig.VOICE_Type.PIECE_CARD_GET_NORMAL,-1), SoundConfig.GetVoice(SoundConfig.VOICE_Type.PIECE_CARD_GET_RARE,-1)};
		// Queues the six ids from seList_; this same array later becomes the keys of seDic_.
		DownLoadManager.self.SetResource (seList_,DownLoadManager.SIZE.MAX);	
		DownLoadManager.self.LoadStart ();

		while(!DownLoadManager.self.GetLoadEnd()){
			yield return null;
		}
		// SE読み込み
		for(int i=0; i<seList_.Length; i++){
			// PlaySE and PlayVoice look clips up by these exact id strings, so only these six
			// sounds can be played.
			AudioClip audio_ = DownLoadManager.self.GetAudioClip(seList_[i], DownLoadManager.SIZE.MAX);
			seDic_.Add(seList_[i], audio_ );
		}

		//VOICE//

		if (managerObj == null) {
			// managerObj is still null only when CreateManager took the CLEAR path, so the
			// rare-get voice plays instead of the move voice.
			PlayVoice (SoundConfig.VOICE_Type.PIECE_CARD_GET_RARE);
		} else {
			PlayVoice (SoundConfig.VOICE_Type.PIECE_MOVE);
		}
		
		UpdataUI ();
		// Init mode is used once here, after jsonData holds both the user and card data.
		UpdataTime (true);
		m_PageBaseMenuControl.OpenTutorial (AppConfig.TUTORIAL_ID.PIECE,null);
		BtnManager.self.SetUsedBtn (false);
		PnlLoading.self.EndLoad ();

		loadColoutine = null;

		yield break;
	}

	//カードデータを送信する
	IEnumerator SendData () {
		
		// Shows the short loading overlay and holds the button lock while the card is posted;
		// CB_PIECE_USE_ITEM adds the form fields at INIT.
		PnlLoadingShort.self.LoadStart ();

		
		BtnManager.self.SetUsedBtn (true);
		con = GetConnect().Post (ConnectConfig.ApiType.PIECE_USE_PIECE, Connect.ResultType.JSON, true, false, CB_PIECE_USE_ITEM);
		
		while ( con.isActive == true ) {
			yield return null;
		}
		
		if (con.errorType != Connect.ErrorTypeID.None) {
			yield break;
		}
		
		SetCardDic ();
		
		// The callback runs after cardDic has been rebuilt, so it sees the new card list, and it
		// is cleared so it fires only once.
		if (loadEndCallBack != null) {
			loadEndCallBack ();
			loadEndCallBack = null;
		}

		// Restarts the downloader for any card assets that SetCardDic just queued.
		DownLoadManager.self.LoadStart();
		UpdataUI ();
		
		loadColoutine = null;

		PnlLoadingShort.self.LoadEnd ();
		
		
		yield break;
	}
	#endregion
	#region CallBack
	/// <summary>
	/// At FINISH the body is parsed into jsonData and the user status is updated. Response code 2
	/// skips reading the counts, and any other code copies piece and g_piece. ERROR loads the Error
	/// scene.
	/// </summary>
	public void CB_PIECE_DATA (ConnectStatus stat, ref ConnectContainer container) {
		switch ( stat ) {
			case ConnectStatus.INIT:
				break;
			case ConnectStatus.VALIDATE:
				break;
			case ConnectStatus.FINISH:
				string str = container.www.text;
				jsonData = LitJson.JsonMapper.ToObject( str );
				Debug.Log( str );
				UpdateUserStatus ( jsonData );
				
				// The counts are only read when the code is not 2.
				int response_code_ = int.Parse( jsonData[ "response_code" ].ToString() );
				switch ( response_code_ ) {
					case 2:
						break;
					default:
						pieceCount = int.Parse( jsonData ["user_data"] ["piece"].ToString() );
						GpieceCount = int.Parse( jsonData ["data"] ["g_piece"].ToString() );
						break;
				}
				break;
			case ConnectStatus.ERROR:
				LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white,null , null);	//エラー
				break;
		}
	}
		
	/// <summary>
	/// At INIT the pcid of pieceData, pid and gp are added as post fields. At FINISH the reply
	/// replaces jsonData and both counts are read. Response code 0 or an ERROR status loads the
	/// Error scene.
	/// </summary>
	public void CB_PIECE_USE_ITEM (ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat) {
		case ConnectStatus.INIT:
			// These values come from the last SendResult call.
			int test = pieceData.GetPc_ID ();
			int test1 = pid;
			int test2 = gp;
			container.post.Add ("pcid", test.ToString());
			container.post.Add ("pid", test1.ToString());
			container.post.Add ("gp", test2.ToString());
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			string str = container.www.text;
			jsonData = LitJson.JsonMapper.ToObject (str);
			Debug.Log (str);
			
			UpdateUserStatus ( jsonData );
			
			pieceCount = int.Parse( jsonData ["user_data"] ["piece"].ToString() );
			GpieceCount = int.Parse( jsonData ["data"] ["g_piece"].ToString() );
			
		// The counts above are read before this check, so the reply must carry user_data.piece and
		// data.g_piece even for code 0.
		int response_code_ = int.Parse( jsonData[ "response_code" ].ToString() );
		switch ( response_code_ ) {
		case 0:
			LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white,null , null);	//エラー
			break;
		default:
			break;
		}
		break;
		case ConnectStatus.ERROR:
			LoadTransition.Load ("Error", LoadTransition.FADE_TIME, Color.white, null , null);	//エラー
			break;
		}
	}

	#endregion

	/// <summary>
	/// ステータスのセッタ
	/// </summary>
	public void SetAction ( ACTION action_ ) {
		// Restarts the state timer so moveCalcTime counts from this change.
		action = action_;
		moveStartTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// ステータスのセッタ
	/// </summary>
	public int SetCenterManagerNum ( int puls, bool change_ = true ) {
		// Adds puls to the centre and wraps it: past the end it goes round by modulo, below zero
		// it goes to the last index. Null slots are then skipped by stepping puls again. Example:
		// length 3, centre 2, puls 1 gives 0. With change_ false the index is only returned.
		int num = GetCenterManagerNum () + (int)puls;
		// A negative sum lands on the last slot whatever its size, so -1 from 0 gives Length - 1.
		int worker = (num >= 0) ? num % managerObj.Length : managerObj.Length -1;
		while(managerObj[worker] == null)
		{
			
			int plus_ = (worker + puls >= 0) ? (worker + puls) % managerObj.Length : ( managerObj.Length -1 );
			worker = plus_;
		}
		if ( change_ ) {
			centerManagerNum = worker;
		} 
		return worker;
	}
	
	/// <summary>
	/// ステータスのセッタ
	/// </summary>
	public void SetCardDic () {
		// Rebuilds cardDic from card_data[0 .. card_count) with create_num set to the list
		// position. Each card asset is queued at size L for the downloader.
		cardDic.Clear ();

		if (jsonData ["data"].Count != 0) {
			
			int num = int.Parse (jsonData ["data"] ["card_count"].ToString ());
			for (int i = 0; i < num; i++) {
				PieceData data = new PieceData();
				
				JsonData card_data = jsonData ["data"] ["card_data"][i];
				
				int create_num = i;
				string card_name = card_data ["card_name"].ToString ();
				string card_asset_name = card_data ["card_asset_name"].ToString ();
				int card_id = int.Parse (card_data ["card_id"].ToString ());
				int char_id = int.Parse (card_data ["char_id"].ToString ());
				int rare_id = int.Parse (card_data ["rare_id"].ToString ());
				string piece_data = card_data ["piece_data"].ToString ();
				int piece_num = int.Parse (card_data ["piece_num"].ToString ());
				int pc_id = int.Parse (card_data ["pcid"].ToString ());

				data.SetPieceData ( create_num , card_name, card_asset_name, card_id , char_id , rare_id, piece_data ,piece_num, pc_id );

				DownLoadManager.self.SetResource (card_asset_name,DownLoadManager.SIZE.L,0);
				
				// Keyed by pcid, so a repeated pcid replaces the earlier entry and the dictionary
				// then holds fewer cards than card_count.
				if (cardDic.ContainsKey (pc_id) == false) {
					cardDic.Add (pc_id, data);
				} else {
					cardDic[pc_id] = data;
				}
			}
		}
	}



	/// <summary>
	/// Replaces any callback that has not fired yet.
	/// </summary>
	public void SetLoadEndCallBack(LoadEndCallBack callback){
		Debug.Log ("SetLoadEndCallBack");
		loadEndCallBack = callback;
	}
	
	public void PlaySE(
		SoundConfig.SE_Type se_
		)
	{
		// Dictionary lookup by clip id; a type that LoadJson did not preload raises
		// KeyNotFoundException.
		GetSoundManager().PlaySE (seDic_[SoundConfig.SE_ID[se_]], 1.0f);
	}
	public void PlayVoice (
		SoundConfig.VOICE_Type voice_
		)
	{
		GetSoundManager().VoiceStop(0.0f);
		// Stops the current voice first so voices never overlap.
		GetSoundManager().PlayVoice(seDic_[SoundConfig.GetVoice(voice_,-1)], -1, 1.0f, 2.5f);
	}

	
	/// <summary>
	/// ステータスのゲッタ
	/// </summary>
	/// <returns>The card dicNum.</returns>
	public PieceData GetCardDicNum ( int Num_ ) {
		// Returns the Num_-th entry in dictionary enumeration order, or null when Num_ is past the
		// end.
		PieceData data = null;
		int count = 0;
		foreach (KeyValuePair<int, PieceData> p in cardDic ) {
			if( count == Num_ && p.Value != null ){
				data = p.Value;
				break;
			}
			count ++;
		}
		return data;
	}
	
	/// <summary>
	/// Collects the pcids of live pages that are still in cardDic, then returns the first
	/// dictionary card not among them; the result is null when every card already has a page.
	/// </summary>
	public PieceData GetCardDicNEW () {
		PieceData data = null;
		List<int> workerList = new List<int>();
		for( int i = 0; i < managerObj.Length; i ++){
			if( managerObj[i] != null ){
				PieceManager manager = managerObj [i].GetComponent<PieceManager> ();
				PieceData tttt = manager.GetPieceData ();
				PieceData originData = GetCardDicID( tttt.GetPc_ID() );
				if(originData != null){
					workerList.Add ( tttt.GetPc_ID () );		
				}
			}
		}
		
		// set stays 0 only for a key absent from workerList; any match makes it positive.
		foreach (KeyValuePair<int, PieceData> p in cardDic ) {
			int set = 0;
			for( int i = 0; i < workerList.Count; i ++){
				if( workerList.Contains( p.Key )){
					set ++;
				}
			}

			if(set == 0){
				data = p.Value;
				break;
			}
		}
		return data;
	}
	/// <summary>
	/// ステータスのゲッタ
	/// </summary>
	/// <returns>The card dicI.</returns>
	/// <param name="pcID_">Pc I d_.</param>
	public PieceData GetCardDicID ( int pcID_ ) {
		// Returns null for an unknown pcid, which UpdataManager treats as a finished card.
		PieceData data = null;
		if (cardDic.ContainsKey (pcID_) == true) {
			data = cardDic[pcID_];
		}

		return data;
	}

	//　フロントテクスチャ入手
	public Texture GetFrontTexture(int char_ID_){
		// Indexes texBack directly by character id, so the id must lie within its bounds (5 slots
		// by default).
		return texBack[char_ID_]; 
	}		
	public int GetPieceCount(){
		return pieceCount; 
	}		
	public int GetGPieceCount(){

		return GpieceCount; 
	}

	public Vector2 GetWindowSize(){
		return pnl.GetWindowSize();
	}
	
	/// <summary>
	/// ステータスのゲッタ
	/// </summary>
	public int GetCenterManagerNum () {

		return centerManagerNum;
	}
	
	public int GetCenterManagerMax () {
		
		// Counts only non-null slots, unlike managerObj.Length.
		int counter = 0;
		for ( int i = 0; i < managerObj.Length; i++ ) {
			if( managerObj[i] != null ){
				counter ++;
			}
		}
		
		return counter;
	}
	
	/// <summary>
	/// ステータスのゲッタ
	/// </summary>
	public int GetCenterDataNum ( int itera_ = 0 , bool change_ = true) {
		// Wraps to an end rather than by modulo: past the last card gives 0 and below 0 gives max
		// - 1. Example: max 3, num 2, itera 5 gives 0. When max is 0 the index is left unchanged.
		int num = centerManagerData;
		int max = int.Parse (jsonData ["data"] ["card_count"].ToString ());

		if (max != 0) {
			if( itera_ > 0 ){
				num = ( num + itera_ >= max ) ? 0 : num + itera_;
			}
			if( itera_ <  0 ){
				num = ( num + itera_ < 0 ) ? max - 1 : num + itera_;
			}
		}
		

		if ( change_ ) {
			centerManagerData = num;
		}
		
		return num;
	}
	
	/// <summary>
	/// ステータスのゲッタ
	/// </summary>
	/// <returns><c>true</c>, if event F was gotten, <c>false</c> otherwise.</returns>
	public bool GetEventF () {
		// Doubles as the idle check for input: true only in NONE.
		return action == ACTION.NONE;
	}
	public UIScrollView GetScrollview () {
		return obj_scrollView;
	}

	#endregion
}
