/*
 * Builds a 4×6 grid of 24 puzzle pieces for one card and animates the card with a per-frame state
 * machine. Init with a control object creates the pieces through CreatePuzzle, while Init with
 * data alone resets the pieces already built through UpdataPuzzle. Both paths start ResourceLoad,
 * which waits for the large card texture and then switches to PUZZLE_IN. Update scrolls the front
 * texture and calls NowAction, which runs the step for the current action, timed from the last
 * SetAction call. The G-piece path runs Set_Gpiece, then StartGpiece, then ChangeGPiece, then
 * PUZZLE_COMPLATE, then PUZZLE_DISPOSE, and ends with piece_Control.UpdataManager.
 */
using UnityEngine;
using System.Collections;

public class PieceManager : MonoBehaviour {
	
	
	private const float xBase = 34.0f;
	private const float yBase = 34.0f;
	/// <summary>
	/// xMax * yMax gives the 24 slots that every per-piece array below is sized for.
	/// </summary>
	private const int xMax = 4;
	private const int yMax = 6;
	
	//画像サイズ
	private const float pieceWidth = 168;
	private const float pieceHeight = 168;
	
	
	//iPhone設定
	private const float iPhone5_X = 640.0f;
	private const float iPhone5_Y = 1136.0f;
	
	public enum ACTION
	{
		NONE,
		PUZZLE_CHANGE,
		PUZZLE_GPIECE,
		PUZZLE_COMPLATE,
		PUZZLE_COMPLATE_CENTER,
		PUZZLE_DISPOSE,
		PUZZLE_IN,
		MAX
	}
	
	private enum REZULT
	{
		CLOSE,
		OPEN
	}
	
	//ピースコントロール系
	private PnlPieceControl piece_Control;
	private PieceData piece_Data;
	private int createNum;
	
	/// <summary>
	/// Slot index is y * xMax + x, filled row by row in CreatePuzzle, so index 19 is x=3, y=4.
	/// </summary>
	private GameObject[] pieceBase = new GameObject[24];
	
	/// <summary>
	/// Indexed by the values in texNum, so GetTexPiece turns a piece slot into a texture in two
	/// lookups.
	/// </summary>
	[SerializeField] private Texture[] texPieceBase = new Texture[12];
	[SerializeField] private UITexture texBack;
	
	[SerializeField] private UITexture texFront;
	
	private GameObject res;
	[SerializeField] private GameObject res_Effect;
	
	[SerializeField] private GameObject pieceHolder;
	
	//Gピース
	private int Gpiece_Count;
	private int[] piece_Result = new int[24];
	/// <summary>
	/// Holds the slot indices to flip, packed at the front and ended by -1; Set_Gpiece fills it and
	/// ChangeGPiece walks through it with Gpiece_Count.
	/// </summary>
	private int[] Gpiece_Result = new int[24];
	
	//スプライト参照用
	private int[] texNum = new int[24];
	private float[] texrotZ = new float[24];
	private float[] texrotY = new float[24];
	
	/// <summary>
	/// Fills the per-slot texture index and the Y and Z euler rotations for all 24 slots.
	/// CreatePuzzle calls it first, because the rotation step and GetTexPiece read these arrays.
	/// </summary>
	private void test()
	{
		texNum[0] = 7;
		texNum[1] = 1;
		texNum[2] = 2;
		texNum[3] = 7;
		texNum[4] = 3;
		texNum[5] = 9;
		texNum[6] = 4;
		texNum[7] = 0;
		texNum[8] = 1;
		texNum[9] = 10;
		texNum[10] = 5;
		texNum[11] = 2;
		texNum[12] = 2;
		texNum[13] = 5;
		texNum[14] = 10;
		texNum[15] = 1;
		texNum[16] = 0;
		texNum[17] = 4;
		texNum[18] = 4;
		texNum[19] = 11;
		texNum[20] = 7;
		texNum[21] = 11;
		texNum[22] = 8;
		texNum[23] = 6;
		
		texrotY[0] = 0.0f;
		texrotY[1] = 0.0f;
		texrotY[2] = 0.0f;
		texrotY[3] = 0.0f;
		texrotY[4] = 0.0f;
		texrotY[5] = 0.0f;
		texrotY[6] = 0.0f;
		texrotY[7] = 0.0f;
		texrotY[8] = 0.0f;
		texrotY[9] = 0.0f;
		texrotY[10] = 0.0f;
		texrotY[11] = 0.0f;
		texrotY[12] = 0.0f;
		texrotY[13] = 0.0f;
		texrotY[14] = 0.0f;
		texrotY[15] = 0.0f;
		texrotY[16] = 0.0f;
		texrotY[17] = 0.0f;
		texrotY[18] = 0.0f;
		texrotY[19] = 180.0f;
		texrotY[20] = 0.0f;
		texrotY[21] = 0.0f;
		texrotY[22] = 0.0f;
		texrotY[23] = 0.0f;
		
		texrotZ[0] = 0.0f;
		texrotZ[1] = 0.0f;
		texrotZ[2] = 0.0f;
		texrotZ[3] = 90.0f;
		texrotZ[4] = -90.0f;
		texrotZ[5] = 180.0f;
		
		texrotZ[6] = 90.0f;
		texrotZ[7] = 90.0f;
		texrotZ[8] = -90.0f;
		
		texrotZ[9] = 0.0f;
		texrotZ[10] = 0.0f;
		texrotZ[11] = 90.0f;
		texrotZ[12] = -90.0f;
		
		texrotZ[13] = 0.0f;
		texrotZ[14] = 180.0f;
		texrotZ[15] = 90.0f;
		texrotZ[16] = -90.0f;
		texrotZ[17] = -90.0f;
		
		texrotZ[18] = 0.0f;
		texrotZ[19] = 0.0f;
		texrotZ[20] = -90.0f;
		texrotZ[21] = -90.0f;
		texrotZ[22] = -90.0f;
		texrotZ[23] = 0.0f;
	}
	
	#region Initialize
	
	/// <summary>
	/// SetPieceData has to come before the label line, which reads piece_Data. ACTION.MAX has no
	/// case in NowAction, so nothing animates until ResourceLoad sets PUZZLE_IN.
	/// </summary>
	public void Init(PnlPieceControl piece_Control_ ,PieceData piece_Data_)
	{
		SetPieceData(piece_Data_);
		piece_Control = piece_Control_;
		
		lblPosit.text = piece_Data.GetCard_Name();
	
		SetAction(ACTION.MAX);
		CreatePuzzle();
	}
	
	/// <summary>
	/// This overload leaves piece_Control alone and reuses pieceBase, so the other Init must have
	/// run on this object first.
	/// </summary>
	public void Init(PieceData piece_Data_)
	{
		SetPieceData(piece_Data_);
		lblPosit.text = piece_Data_.GetCard_Name();
		
		SetAction(ACTION.MAX);
		UpdataPuzzle();
	}
	
	/// <summary>
	/// 生成
	/// </summary>
	private void CreatePuzzle()
	{
		test();
		
		res = Resources.Load("Prefabs/SceneMenu/Piece/PieceBase") as GameObject;
		res_Effect = Resources.Load("Prefabs/SceneMenu/Piece/PieceTapEffect") as GameObject;
		
		int pieceCount = 0;
		for (int y = 0; y < yMax; y++)
		{
			for (int x = 0; x < xMax; x++)
			{
				// Each piece is parented under pieceHolder and stored in pieceBase, so
				// UpdataPuzzle can reset it later without building it again.
				GameObject createpref = NGUITools.AddChild(pieceHolder.gameObject, res);
				PieceBase pieceComponent = createpref.GetComponent<PieceBase>();
				
				float off_x = x > 0 ? 68.0f : 34.0f;	
				float off_y = y > 0 ? 68.0f : 34.0f;	
				
				float centerX = -150;
				float centerY = -250;		
				// The off_x/off_y value of 34 only occurs at index 0, where it is multiplied by
				// zero, so the step is always 100. Example: x = 0..3 gives -150, -50, 50, 150, and
				// y = 0..5 gives -250 up to 250.
				float set_X = centerX + x * (pieceWidth - off_x);
				float set_Y = centerY + y * (pieceHeight - off_y);
				
				//顔が出なくなるので　顔のピースを前面にだしている
				float set_Z = pieceCount == 19 ? 2 : 0;
				
				//ピースから参照できるように
				pieceBase[pieceCount] = createpref;
				
				// Passes the slot index so the piece can call back into this manager and into the
				// control.
				pieceComponent.Init(piece_Control,gameObject.GetComponent<PieceManager>(),pieceCount);
			
				createpref.transform.localScale = new Vector3(1, 1, 1);
				createpref.transform.localRotation = Quaternion.Euler(new Vector3(0, texrotY[pieceCount], texrotZ[pieceCount]));
				
				createpref.transform.localPosition = new Vector3 (set_X, set_Y, set_Z);
				
				pieceCount++;
			}
		}
		
		//位置情報
		positAlpha = 1.0f;
		// Keeps the starting transform of the position badge, so UpdataPuzzle can restore it after
		// ComplatePuzzle_Center has moved and scaled it.
		wgtPosit.alpha = 0.0f;
		positTarget = wgtPosit.transform.localPosition;
		positQua = wgtPosit.transform.localRotation;
		
		// The badge width is max(6, length - 2) * 30, so a 10-character name gives 240 and puts
		// the end sprite at 22 * 2 + 240 = 284. Names of 8 characters or fewer all give 180.
		SprPositCenter.width = Mathf.Max(6, lblPosit.text.Length - 2) * (int)positLength;
		SprPositEnd.transform.localPosition = new Vector3(positStartPos * 2 + SprPositCenter.width, 0, 0);
		
		texFront.mainTexture = piece_Control.GetFrontTexture(piece_Data.GetChar_ID());
		
		// The null check stops a second load from starting while one is running. ResourceLoad
		// clears loadCoroutine when it finishes.
		if(loadCoroutine==null) loadCoroutine = StartCoroutine(ResourceLoad());
	}
	
	/// <summary>
	/// 生成
	/// </summary>
	private void UpdataPuzzle()
	{
		int pieceCount = 0;
		for (int y = 0; y < yMax; y++)
		{
			for (int x = 0; x < xMax; x++)
			{
				//ピースから参照できるように
				PieceBase pieceComponent = pieceBase[pieceCount].GetComponent<PieceBase>();
				// Resets each existing piece through its parameterless Init instead of creating
				// new objects.
				pieceComponent.Init();

				pieceCount++;
			}
		}
		
		positAlpha = 1.0f;
		wgtPosit.alpha = 0.0f;
		// Undoes the move, rotation and scale that ComplatePuzzle_Center applied to the badge.
		wgtPosit.transform.localPosition = positTarget;
		wgtPosit.transform.localRotation = positQua;
		wgtPosit.transform.localScale = Vector3.one;
		SprPositCenter.width = Mathf.Max(6, lblPosit.text.Length - 2) * (int)positLength;
		SprPositEnd.transform.localPosition = new Vector3(positStartPos * 2 + SprPositCenter.width, 0, 0);
		
		texFront.mainTexture = piece_Control.GetFrontTexture(piece_Data.GetChar_ID());
		
		if(loadCoroutine==null) loadCoroutine = StartCoroutine(ResourceLoad());
	}
	
	#endregion

	
	private void Start ()
	{

	}
	
	private void Update ()
	{
		
		
		
		// Advances the front texture's UV x by deltaTime/25, so one pass takes about 25 seconds
		// before it wraps to 0.
		float Uvx = texFront.uvRect.x + (Time.deltaTime/25.0f) ;
		
		if(Uvx>1.0f) Uvx = 0.0f;
		
		texFront.uvRect = new Rect(Uvx,texFront.uvRect.y,texFront.uvRect.width,texFront.uvRect.height);
		
		
		// realtimeSinceStartup is unscaled, so action timing ignores Time.timeScale, while the
		// lerps use scaled deltaTime.
		actionCalcTime = Time.realtimeSinceStartup - actionStartTime;
		NowAction();
	}
	
	void OnDestroy()
	{
		Destroy(this.gameObject);
	}
	
	private void NowAction()
	{
		// Eases the badge alpha toward positAlpha by a frame-rate-dependent factor. MAX and
		// PUZZLE_COMPLATE_CENTER have no case here and do nothing.
		wgtPosit.alpha = Mathf.Lerp (wgtPosit.alpha ,positAlpha ,15.0f * Time.deltaTime);
		switch (action)
		{
			case ACTION.NONE: 					positAlpha = 1.0f; 			break;
			case ACTION.PUZZLE_IN: 				Puzzle_In(); 				break;
			case ACTION.PUZZLE_GPIECE: 			ChangeGPiece(); 			break;
			case ACTION.PUZZLE_CHANGE: 			Puzzle_Change(); 			break;
			case ACTION.PUZZLE_COMPLATE: 		ComplatePuzzle_Center(); 	break;
			case ACTION.PUZZLE_DISPOSE:			DisposePuzzle(); 			break;
		}
	}
	
	
	
	private void MoveMini()
	{
		
	}
	
	private void Puzzle_Change()
	{
		
	}
	
	
	private void ChangeGPiece()
	{
		BtnManager.self.SetUsedBtn(true);
		// SetAction(PUZZLE_GPIECE) resets the clock after every flip, so the first flip waits 0.1
		// s and each later one waits 0.05 s.
		float firstTime = Gpiece_Count == 0 ? 0.05f : 0.00f;
		
		if(actionCalcTime>0.05f + firstTime)
		{
			pieceBase[ Gpiece_Result[Gpiece_Count] ].GetComponent<PieceBase>().ChangePiece(true);
			
			Gpiece_Count++;
			 
			// The sequence stops after all 24 entries or at the first -1 terminator. Either way
			// the card is marked as 24 pieces and moves to the completion action.
			if(Gpiece_Count == 24)
			{
				piece_Data.SetPieceNum(24);
				SetAction(ACTION.PUZZLE_COMPLATE);
			}
			else
			{
				if(Gpiece_Result[Gpiece_Count] == -1)
				{
					piece_Data.SetPieceNum(24);
					SetAction(ACTION.PUZZLE_COMPLATE);
				}
				else
				{
					SetAction(ACTION.PUZZLE_GPIECE);
				}
			}	
		}
	}
	
	/// <summary>
	/// 完成した
	/// </summary>
	private void ComplatePuzzle()
	{
		if(CheckAction())
		{
		}
	}
	
	private void ComplatePuzzle_Center()
	{
		BtnManager.self.SetUsedBtn(true);
		
		// The badge target is its saved position shifted by 40 on x and y.
		Vector3 offset = positTarget + new Vector3(40,40,0);
		
		gameObject.transform.localRotation = Quaternion.Slerp(gameObject.transform.localRotation , Quaternion.identity , 5.0f * Time.deltaTime);
		gameObject.transform.localScale = Vector3.Lerp(gameObject.transform.localScale ,new Vector3(1.2f,1.2f,1),10.0f * Time.deltaTime);
		// Raises the scroll panel depth for the completion animation. DisposePuzzle puts it back
		// to 1.
		piece_Control.GetScrollview().panel.depth = 10;
		
		wgtPosit.transform.localScale = Vector3.Lerp(wgtPosit.transform.localScale, Vector3.one * 0.8f ,10.0f * Time.deltaTime);
		wgtPosit.transform.localRotation = Quaternion.Slerp(wgtPosit.transform.localRotation ,Quaternion.identity,5.0f * Time.deltaTime);
		wgtPosit.transform.localPosition = Vector3.Lerp(wgtPosit.transform.localPosition, offset ,10.0f * Time.deltaTime);
		
		Debug.Log("ComplatePuzzle_Center::actionCalcTime" + actionCalcTime);
		
		// After 2 s the lerped values are snapped to their targets, so any gap left by the lerps
		// is removed. The end offset works out to (640/2 - 50, -1136/2 + 50) = (270, -518).
		if(actionCalcTime > 2.0f)
		{
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = new Vector3(1.2f,1.2f,1);
			
			wgtPosit.transform.localScale = Vector3.one * 0.8f;
			wgtPosit.transform.localRotation = Quaternion.identity;
			wgtPosit.transform.localPosition = offset;
			
			Vector2 sceneSize = new Vector2(iPhone5_X,iPhone5_Y);
			Vector2 disposeEndPos = new Vector2(sceneSize.x / 2 - 50 , -sceneSize.y / 2 + 50);
			Vector3 ePos = new Vector3(disposeEndPos.x,disposeEndPos.y,0);
			
			SetAction(ACTION.PUZZLE_DISPOSE);
			
			// Start and end are set in the same frame as the action switch, so DisposePuzzle reads
			// them on the next Update.
			SetMoveStartPos(transform.localPosition);
			SetMoveEndPos(ePos);
			
			positAlpha=0.0f;
			
			
		}
	}
	
	private void DisposePuzzle()
	{
		Debug.Log("ComplatePuzzle_Center::DisposePuzzle" + actionCalcTime);
		
		// time goes from 0 to 1 and rot from 0 to 180 degrees over 0.5 s, so the sine hop peaks at
		// 300 at 0.25 s and returns to 0. The path ends at start + end, which makes ePos an offset
		// from the start position.
		float time = (actionCalcTime / 0.5f);
		float rot = (180.0f * actionCalcTime) / 0.5f;
		
		
		float sin = Mathf.Sin(rot * Mathf.Deg2Rad);
		Vector3 center = Vector3.Lerp(GetStartPos() , 	GetEndPos() + GetStartPos() , time);
		Vector3 move = new Vector3(0,sin * 300,0);
		
		gameObject.transform.localPosition = center + move;
		
		gameObject.transform.localScale = Vector3.Lerp(new Vector3(1.2f,1.2f,1),Vector3.zero,time);
		
		// The action stays PUZZLE_DISPOSE here, which is what GetUpdataF reports.
		if(actionCalcTime > 0.5f)
		{
			piece_Control.GetScrollview().panel.depth = 1;
			gameObject.transform.localPosition = GetEndPos() + GetStartPos();
			gameObject.transform.localScale = Vector3.zero;
			
			//終わりだゾ
			piece_Control.UpdataManager();
		}
	}
	
	
	/// <summary>
	/// Puzzle_Inしてくる
	/// </summary>
	private void Puzzle_In()
	{
		texFront.gameObject.SetActive(true);
		texBack.gameObject.SetActive(true);
		
		// Uses the same 0.5 s arc as DisposePuzzle, with a height of 500, moving from the start
		// position to the absolute end position.
		float time = (actionCalcTime / 0.5f);
		float rot = (actionCalcTime) * (180.0f / 0.5f);
		
		//ローテーション
		float sin = Mathf.Sin(rot * Mathf.Deg2Rad);
		Vector3 sinVector = new Vector3(0,sin,0) * 500;
					
		gameObject.transform.localPosition = Vector3.Lerp( GetStartPos() , GetEndPos() , time) + sinVector;
				
		// On arrival it unlocks the buttons, re-enables scrolling and clears the control's action.
		// A manager that is not the control's centred one is then hidden.
		if(actionCalcTime > 0.5f)
		{
			BtnManager.self.SetUsedBtn(false);
			gameObject.transform.localPosition = GetEndPos();
			
			SetAction(ACTION.NONE);
			piece_Control.GetScrollview().enabled = true;
			piece_Control.SetAction(PnlPieceControl.ACTION.NONE);
			
			if(GetCreateNum() != piece_Control.GetCenterManagerNum())
			{
				gameObject.SetActive(false);
			}
		}
	}
	
	
	
	#region Acttion関連
	
	private bool CheckAction()
	{
		// Compares the time since the last SetAction with actionTime.
		return Time.realtimeSinceStartup - actionStartTime > actionTime;
	}
	
	/// <summary>
	/// アクションをきめる
	/// </summary>
	public void StartGpiece()
	{
		SetAction(ACTION.PUZZLE_GPIECE);
	}
	
	/// <summary>
	/// ピースしたら足す
	/// </summary>
	public void AddPieceNum(int pieceRezult_ = - 1,bool Gpiece = false)
	{
		piece_Data.AddPieceNum(1);
		if(pieceRezult_ != -1) piece_Data.SetPieceRezult(pieceRezult_);
			
		if(!Gpiece)	
		{
			if(piece_Data.GetPieceNum() == 24)
			{
				SetAction(ACTION.PUZZLE_COMPLATE);
				piece_Control.SetAction(PnlPieceControl.ACTION.EVENT);
			}
			else
			{
				piece_Control.GetScrollview().enabled = true;
				piece_Control.UpdataManager();
			}
		}
	}
	
	//来るまで移動させる
	public void SetMoveStartPos(Vector3 vec3_) 	{ moveStartPos = vec3_;		}
	public void SetMoveEndPos(Vector3 vec3_) 	{ moveEndPos = vec3_;	}
	public void SetMousePos(Vector3 vec3_ )		{ moveMousePos = vec3_;		}
	
	
	/// <summary>
	/// ピースがあってるかどうかチェック
	/// </summary>
	public void Set_Gpiece()
	{
		// Clears all 24 entries to -1, then packs the slots whose result is 0 at the front.
		// Example: results of 0 at slots 2 and 7 give [2, 7, -1, ...].
		Gpiece_Count = 0;
		int addNum = 0;
		
		for(int i = 0;i < 24;i++){
			
			Gpiece_Result[i] = -1;
		}
		
		for(int i = 0;i < 24;i++){
			
			int rezult =  piece_Data.GetPieceResult(i);
			
			if(rezult == 0){
				
				Gpiece_Result[addNum] = i;
				
				addNum++;
			}
		}
		
		// Flipping does not start here; StartGpiece runs when the control reports that its load
		// has ended.
		piece_Control.SetLoadEndCallBack(new PnlPieceControl.LoadEndCallBack(StartGpiece));
	}
	/// <summary>
	/// アクションをセットする
	/// </summary>
	/// <param name="action_">Action.</param>
	public void SetAction(ACTION action_)
	{
		// Every call restarts the action clock, and every action except NONE sets the event flag.
		action = action_;
		actionStartTime = Time.realtimeSinceStartup;
		
		switch(action)
		{
			case ACTION.NONE: 				SetEventF(false); break;
			default:						SetEventF(true); break;
		}
		
		switch(action_)
		{
			case ACTION.PUZZLE_COMPLATE:	
			{
				//中央ポジションのとき
				for(int i = 0;i < 24;i++){
					// On completion all 24 pieces get SetMainLineAlpha, the front texture is
					// hidden, sounds play and scrolling is locked until Puzzle_In or AddPieceNum
					// turns it back on.
					pieceBase[i].GetComponent<PieceBase>().SetMainLineAlpha();
				}
				
				//フロントテクスチャの非表示
				texFront.gameObject.SetActive(false);
				
				piece_Control.PlaySE(SoundConfig.SE_Type.ITEM_GET);
				piece_Control.PlayVoice(SoundConfig.VOICE_Type.PIECE_CARD_GET_NORMAL);
				
				piece_Control.GetScrollview().enabled = false;
				
				break;
			}
			default:  break;
		}
	}
	
	#endregion
	
	/// <summary>
	/// リソースロード
	/// </summary>
	/// <returns>The load.</returns>
	IEnumerator ResourceLoad()
	{
		//ロード開始を表示
		PnlLoadingShort.self.LoadStart();
		
		string assetName_ = piece_Data.GetCard_Asset_Name();
		// Polls once per frame until the download manager returns the large texture, while the
		// short loading panel stays visible.
		Texture loadTex_ = DownLoadManager.self.GetTexture(assetName_, DownLoadManager.SIZE.L);
		
		//ダウンロードが終わってたら
		while(loadTex_==null)
		{
			Debug.Log("ResourceLoad::NO");
			loadTex_ = DownLoadManager.self.GetTexture(assetName_, DownLoadManager.SIZE.L);
			yield return null;
		}
			
		texBack.mainTexture = loadTex_;
		
		// Crops the texture to the UV area x 0.0625–0.9125 and y 0.05–0.95.
		texBack.uvRect = new Rect(0.0625f,0.05f,0.85f,0.9f);
		
		SetAction(ACTION.PUZZLE_IN);
		BtnManager.self.SetUsedBtn(false);
		// Clearing the handle lets a later Init start a new load.
		loadCoroutine = null;
		
		PnlLoadingShort.self.LoadEnd();
	}

	/// <summary>
	/// イベント判定用
	/// </summary>
	public void SetEventF(bool eventF_) { eventF = eventF_ ; }
	public bool GetEventF() { return eventF; }
	private bool eventF;
	
	
	/// <summary>
	/// 取得中と取得完了したかどうか
	/// </summary>
	/// <returns><c>true</c>if set updata f; otherwise, <c>false</c>.</returns>
	public bool GetUpdataF() { return action == ACTION.PUZZLE_DISPOSE; }
	
	
	/// <summary>
	/// アクション
	/// </summary>
	[SerializeField] private ACTION action; 
	/// <summary>
	/// actionCalcTime is the number of seconds since the last SetAction. Update refreshes it before
	/// NowAction.
	/// </summary>
	private float actionTime,actionCalcTime,actionStartTime;
	
	[SerializeField] private Vector3 moveVec3;
	
	//移動パス
	[SerializeField] private Vector3 moveStartPos,moveEndPos,moveMousePos;
	
	//コルーチン
	private Coroutine loadCoroutine;
	
	#region 位置情報

	//位置情報SPR
	[SerializeField] private UIWidget wgtPosit;
	[SerializeField] private UISprite SprPositCenter,SprPositEnd;
	[SerializeField] private UILabel lblPosit;
	
	private float positAlpha;
	/// <summary>
	/// These are the badge layout constants used in the width and end-position formula in
	/// CreatePuzzle and UpdataPuzzle.
	/// </summary>
	private float positStartPos = 22.0f,positLength = 30.0f;
	[SerializeField] private Vector3 positTarget;
	[SerializeField] private Quaternion positQua;
	
	#endregion
	
	
	#region 取得用のゲッターetc..
	
	public void SetPieceData(PieceData data_)	{	piece_Data = data_;		}
	public void SetCreateNum(int createNum_)	{	createNum = createNum_;	}
	public int GetCreateNum() { return createNum; }
	
	
	public PieceData GetPieceData()	{return piece_Data; }
	/// <summary>
	/// The card counts as cleared only when exactly 24 pieces are recorded.
	/// </summary>
	public bool GetClear() { return piece_Data.GetPieceNum() == 24; } 
	public Vector3 GetStartPos(){ return moveStartPos; } 
	public Vector3 GetEndPos(){ return moveEndPos; } 
	public Vector3 GetMousePos(){ return moveMousePos; } 
	public Texture GetTexPiece(int pieceNum_) { return texPieceBase[texNum[pieceNum_]]; }
	/// <summary>
	/// Returns the same texNum entry as GetTexPiece, but shifted to start at 1.
	/// </summary>
	public int GetSprNumPiece(int pieceNum_) { return texNum[pieceNum_] + 1; }
	public GameObject GetTapEffect(){ return res_Effect; }
	
	
	#endregion
}
