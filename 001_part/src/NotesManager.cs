/*
 * Runs the note lanes of the rhythm game. After Init loads a chart, each Update spawns notes from
 * notesArray once music time reaches their createTime, tracks the fever windows and drops missed
 * notes. The lane button handlers set pushedTapPoint and call TapCollision, which picks the
 * nearest note on that lane, grades it and passes the result to ScoreManager, ComboManager and
 * TensionManager through TimingGrade. A long note is a head/tail pair whose state lives in
 * longPressAction, longTapNotesTopObj and longTapMeshObjList until it is released or missed. Once
 * the BGM has stopped and every note has been spawned and cleared, it asks RhythmGameManager to
 * end the game, at most once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class NotesManager : MonoBehaviour {

	/// <summary>
	/// Singleton used by RainbowNotes. It is assigned in Start and cleared in OnDestroy, so it is
	/// null before Start runs.
	/// </summary>
	public static NotesManager self = null;
	//ノーツタイミングのDebug処理の為一時的に使用中
	[SerializeField]
	private UILabel Lbl_DebugLog;
	private string debug_LblLog;

	public float start_BGMTIME_;
	public float init_BGMTIME_;
	public float updata_BGMTIME_;
	public float updataStart_SoundTime_;
	public float updataStart_isPlaying_;

	/// <summary>
	/// The hit windows compare indicationTime minus the current music time, so a positive value
	/// means an early tap and a negative one a late tap. Example: a tap 0.12 early misses the ±0.1
	/// PERFECT band but fits inside ±0.15, so it grades GOOD.
	/// </summary>
	private const float PERFECT_TIME_RANGE_FLONT = 0.1f;
	private const float PERFECT_TIME_RANGE_BACK = -0.1f;
	private const float GOOD_TIME_RANGE_FLONT = 0.15f;
	private const float GOOD_TIME_RANGE_BACK = -0.15f;
	private const float BAD_TIME_RANGE_FLONT = 0.25f;
	private const float BAD_TIME_RANGE_BACK = -0.25f;

	/// <summary>
	/// These values double as indexes into the three-slot score tables and tapedGradeCnt. NONE (3)
	/// is never used as such an index.
	/// </summary>
	enum TimingGradeType
	{
		PERFECT = 0,
		GOOD = 1,
		BAD = 2,
		NONE = 3,

	}

	[SerializeField]
	private UIWidget wgtTapEffectPoint; 

	//	外部設定：ノーツ
	[SerializeField]
	private UIWidget[] wgtNotesPointObj = new UIWidget[3];
	//	外部設定：ノーツリスト
	private List<GameObject> noteList = new List<GameObject>();
	/// <summary>
	/// Index of the next chart entry to spawn. Reaching notesArray.Length is one of the conditions
	/// GeClearNote checks.
	/// </summary>
	private int notesCnt;
	private int debug_noteCnt;
	private NotesData[] notesArray;

//	外部設定：ノーツ
	[SerializeField]
	private GameObject notesObj;//Resources

	private int BPM;
	private int[] tapScoreData_normal = new int[3];
	private int[] tapScoreData_fever = new int[3];
	/// <summary>
	/// Holds a reference to either tapScoreData_normal or tapScoreData_fever (the same array, not a
	/// copy). NotesUpdate switches it as fever starts and ends.
	/// </summary>
	private int[] tapScorePoint;
	private int[] tapedGradeCnt = new int[3];
	private GameObject pushedNotesObj; //接触判定にはいるタップ
	private RainbowNotes pushedNotesinstance; //接触判定にはいるタップ
	private int removeNotesID;
	/// <summary>
	/// Lane 0 is top, 1 center and 2 bottom. The button handlers set it just before TapCollision,
	/// and OnReleaseTapPoint and the long-tap sound check reuse it.
	/// </summary>
	private int pushedTapPoint; 
	private bool playBgm;
	//ロングタップ系
	private bool longPressBad;
	[SerializeField]
	private UISprite[] sprTapBtn = new UISprite[3];
	[SerializeField]
	private UIWidget[] wgtNoteStart = new UIWidget[3];
	private GameObject longTapNotesTopObj;
	private GameObject longTapMeshObj;
	/// <summary>
	/// Per-lane flag showing that a long note is being held. TapCollision sets it, and it is
	/// cleared on release or when the tail is missed.
	/// </summary>
	private bool[] longPressAction = new bool[3];
	/// <summary>
	/// Mesh objects of live long notes. When a long note ends, they are matched to its lane through
	/// MeshLongTap.GetTappointID.
	/// </summary>
	private List<GameObject> longTapMeshObjList = new List<GameObject>();
	private float longTapScoreBetweenTime;
	private int longNotesTapPoint;
	//判定
	private int timingGradeType;


	//	ラインエフェクト系
	//外部設定
	[SerializeField]
	private GameObject[] rainbowLineObj = new GameObject[3];
	private GameObject[] effectLineObj = new GameObject[3];
	//		эффекты	

	//	外部設定：エフェクト　Resources
	private GameObject effectResourceObj;
	private GameObject effectResourceLineObj;
	private Vector3 effectPos;
	//***燃料ゲージ系***//
	[SerializeField]
	private EffectFever eff_Fever;
	/// <summary>
	/// Parallel arrays of window bounds, indexed by the window number that eff_Fever.GetCount()
	/// returns.
	/// </summary>
	private float[] feverTime_start;
	private float[] feverTime_end;
	private bool fevermode;




	//открываю заметки для сохранения
	private List<NotesData> notesSaveList = new List<NotesData>();

	private int frameCnt;
	private int ClickCnt;
	//セットアップ　（開始時に１回）
	void Start()
	{
		// Assigned first because lane effects and notes read it.
		self = this;

		Application.targetFrameRate = 60;
		for (int i = 0; i < 3; i++) {
			longPressAction [i] = false;
		}
		for (int i = 0; i < tapedGradeCnt.Length; i++) {
			tapedGradeCnt [i] = 0;
		}

		//	干渉除け
		effectResourceObj = Resources.Load ("Prefabs/SceneRhythmGame/Effect/TapEffect") as GameObject;
		//ラインリソース
		effectResourceLineObj = Resources.Load ("Prefabs/SceneRhythmGame/Effect/EffectLane") as GameObject;

		// Creates one lane-line effect per lane at the matching rainbowLineObj position. TapEffect
		// re-inits it on PERFECT and GOOD.
		for (int i = 0; i < effectLineObj.Length; i++) {
			effectLineObj [i] = Instantiate (effectResourceLineObj) as GameObject;
			effectLineObj [i].transform.parent = wgtTapEffectPoint.transform;
			effectLineObj [i].transform.localPosition = rainbowLineObj [i].transform.localPosition;
			effectLineObj [i].transform.localScale = Vector3.one;
			effectLineObj [i].GetComponent<EffectBase> () ._Init (0, i, false);
			effectLineObj [i].GetComponent<EffectLine> ().Init ();

		}

		Lbl_DebugLog.gameObject.SetActive (false);

	}
	//これ以下アプデA
	public void Init (RhythmGameData rhythmGameData)
	{
		// Only this line sets playBgm to true. Init must therefore run before Update calls
		// NotesUpdate, which reads notesArray and the fever arrays.
		playBgm = true;
		tapScoreData_normal = rhythmGameData.tapScoreData_normal;
		tapScoreData_fever = rhythmGameData.tapScoreData_fever;
		tapScorePoint = tapScoreData_normal;
		feverTime_start = rhythmGameData.feverStartTime;
		feverTime_end = rhythmGameData.feverEndTime;
		notesArray = rhythmGameData.notesArray;
		BPM = rhythmGameData.BPM;
	}
	//更新処理
	void Update()
	{
		if(playBgm) NotesUpdate();

		//Complate NotesGame
		if(RhythmGameManager.self.GetSoundManager().getBgmAudioSource().isPlaying == false){
			// Misses are still flushed after the BGM stops so that noteList can drain. The game
			// ends only when every note was spawned and none remain, and GetGameEnd stops EndGame
			// from being called twice.
			NotesListOut();
			if(notesArray != null && GeClearNote() ){
				
				playBgm = false;
				if(!RhythmGameManager.self.GetGameEnd()){
					RhythmGameManager.self.EndGame();
				}
			}
		}
		else{
			// On the first playing frame in which updata_BGMTIME_ is still zero, records the
			// real-time clock and rewinds the BGM source to 0.
			if(updata_BGMTIME_ == 0){
				updata_BGMTIME_ = Time.realtimeSinceStartup;
				RhythmGameManager.self.GetSoundManager().bgmSrc.time = 0.0f;
			}
		}
	}

	//終了処理
	void OnDestroy()
	{
		self = null;
	}

	/// <summary>
	/// Per-frame driver: removes missed notes, sets the fever state, spawns at most one chart entry
	/// (or one long-note pair) and updates the long-tap sound state.
	/// </summary>
	private void NotesUpdate()
	{
		NotesListOut();
		float bgmTime = RhythmGameManager.self.GetSoundManager().GetBgmTime();
		int effCnt = eff_Fever.GetCount();	
		//FLAMEモード設定
		if (effCnt < feverTime_start.Length) {
			// Fever state n for eff_Fever is 4 past the window end, 3 within 5 of its end, 2
			// inside it, 1 within 5 before its start, and 0 otherwise. Example with start 30 and
			// end 45: time 42 gives 3, 35 gives 2, 27 gives 1 and 10 gives 0. Because the 3 check
			// precedes the 2 check, the last 5 of a window keep whichever score table was already
			// chosen. Once effCnt passes the end of the arrays, this block is skipped.
			int n = 0;
			//フレバーモード外
			if (feverTime_end [effCnt] < bgmTime) {
				fevermode = false;
				n = 4;
				tapScorePoint = tapScoreData_normal;
			}else if (feverTime_end [effCnt] - bgmTime <= 5) {
				n = 3;
			//フレバーモード起動
			}else if (feverTime_start [effCnt] <= bgmTime && bgmTime < feverTime_end [effCnt]) {
				fevermode = true;
				n = 2;
				tapScorePoint = tapScoreData_fever;
			//フレバーモード貯めてる
			}else if (feverTime_start [effCnt] - bgmTime <= 5) {
				n = 1;
			}
			eff_Fever.SetAction (n, bgmTime);

		}
			

		//ノーツ生成 :: Note Create
		if (notesCnt < notesArray.Length && notesArray [notesCnt].createTime <= RhythmGameManager.self.GetMusicTime()) {

			// start_Time is how late this spawn is relative to createTime. RainbowNotes subtracts
			// it from the travel time so the note still arrives on its beat.
			float start_Time = RhythmGameManager.self.GetMusicTime() - notesArray [notesCnt].createTime;

			GameObject notes_obj = (GameObject)Instantiate (notesObj);
			int trans_id = notesArray [notesCnt].tapPoint;

			notes_obj.transform.parent = wgtNotesPointObj [trans_id].transform;
			notes_obj.transform.localPosition = Vector3.zero;
			notes_obj.transform.localScale = Vector3.one;

			int wgtID = notesArray [notesCnt].tapPoint;
			//レインボーだったら
			if(notesArray [notesCnt].notesType == 1 ){
				GameObject longTopNotes = (GameObject)Instantiate (notesObj);
				trans_id = notesArray [notesCnt].tapPoint;

				longTopNotes.transform.parent = wgtNotesPointObj [trans_id].transform;
				longTopNotes.transform.localPosition = Vector3.zero;
				longTopNotes.transform.localScale = Vector3.one;
				longTopNotes.GetComponent<RainbowNotes>().SetTopNotes(notes_obj);

				// The mesh start point follows the tail's lane.
				wgtID  = notesArray [notesCnt+1].tapPoint;
				// This must come before Init, because Init hands tailNotesObj to MeshLongTap.Init.
				notes_obj.GetComponent<RainbowNotes>().SetTailNotes(longTopNotes);
				notes_obj.GetComponent<RainbowNotes>().Init (notesArray [notesCnt], wgtNoteStart[wgtID].transform, notesArray [notesCnt+1].createTime ,start_Time, BPM);
				longTapMeshObj = notes_obj.GetComponent<RainbowNotes>().GetLogtapMeshObj();
				longTapMeshObjList.Add(longTapMeshObj);
				noteList.Add (notes_obj);
				longTopNotes.GetComponent<RainbowNotes>().Init (notesArray [notesCnt+1],  wgtNoteStart[wgtID].transform,notesArray [notesCnt+1].createTime ,start_Time, BPM);

				noteList.Add (longTopNotes);
				notesCnt++;

			}
			else {
				notes_obj.GetComponent<RainbowNotes>().Init (notesArray [notesCnt], wgtNoteStart[wgtID].transform,0,start_Time, BPM);
				noteList.Add (notes_obj);
			}

			notesCnt++;

		}

//ロングタップ時のSE
		if (longPressAction [pushedTapPoint]) { 
			// While the pushed lane is held, LONG_TAP plays and longTapScoreBetweenTime steps by
			// 0.05 whenever it falls behind the music time. Otherwise PlaySE gets true as its
			// second argument and the time is reset to the music time plus 0.05.
			RhythmGameManager.self.PlaySE (SoundConfig.SE_Type.LONG_TAP);
			if (longTapScoreBetweenTime < RhythmGameManager.self.GetMusicTime ()) {
				longTapScoreBetweenTime += 0.05f; 
			}
		}
		//ロングタップしていないとき　判定時間をリセット
		else {
			RhythmGameManager.self.PlaySE (SoundConfig.SE_Type.LONG_TAP, true);
			longTapScoreBetweenTime = RhythmGameManager.self.GetMusicTime () + 0.05f;

		}



	}
	//effectテスト回避用-1
	public void OnReleaseTapPoint ()
	{
		// Acts only when the pushed lane holds a long note. It judges the tail through
		// TapCollision, removes the first mesh on the lane of pushedNotesinstance, destroys the
		// held head and clears every lane's hold flag.
		if (longPressAction [pushedTapPoint]) {
			TapCollision ();

			for (int i = 0; i < longTapMeshObjList.Count; i++) {
				if (longTapMeshObjList [i].GetComponent<MeshLongTap> ().GetTappointID() == pushedNotesinstance.GetTapPointID()) {
					Destroy (longTapMeshObjList [i]);
					longTapMeshObjList.RemoveAt (i);
					break;
				}
			}
			Destroy (longTapNotesTopObj);
			for (int i = 0; i < 3; i++) {
				longPressAction [i] = false;
			}
		}
	}

	private void TapCollision ()
	{
		//コリジョン判定箇所　**************************************************
		float insMinTime = 100.0f;
		float workTime;
		// insMinTime starts at 100, so any note less than 100 ahead can be chosen. The lowest
		// workTime above -0.25 wins: the latest note still inside the BAD window, or else the
		// soonest upcoming one.
		pushedNotesObj = null;

		effectPos = UIEventTrigger.current.transform.localPosition;

		//noteListから消す
		for (int i = 0; i < noteList.Count; i++) {
			if (noteList [i]) {
				RainbowNotes notesInstance = noteList [i].GetComponent<RainbowNotes> ();
				if (notesInstance.GetTapPointID () == pushedTapPoint) {
					workTime = notesInstance.GetIndicationTime () - RhythmGameManager.self.GetMusicTime ();
					//最初にヒットさせるのノーツを検出
					if (workTime < insMinTime && BAD_TIME_RANGE_BACK < workTime) {
						insMinTime = workTime;
						pushedNotesObj = noteList [i];
						removeNotesID = i;
					}

					// The label and log are overwritten for each note on the pushed lane, so only
					// the last candidate's values remain.
					Lbl_DebugLog.text =
						 "DEBUG::TIME::\n" +
						"NOTEID::" + notesInstance.GetCreateID() + "\n" +
						"GetIndicationTime::" + notesInstance.GetIndicationTime().ToString () + "\n" +
						"NOWTIME::" + RhythmGameManager.self.GetMusicTime ().ToString () + "\n" +
						"work::" + workTime.ToString () + "\n" ;
					Debug.Log(Lbl_DebugLog.text);
				}
			}
		}


		//コンボ加算、タップ数上昇、カットインエフェクト
		if (pushedNotesObj) {
			pushedNotesinstance = pushedNotesObj.GetComponent<RainbowNotes> ();
			// Bands are checked from narrowest to widest. A chosen note more than 0.25 early gets
			// NONE; for example, workTime 0.3 gives NONE.
			if (PERFECT_TIME_RANGE_BACK < insMinTime && insMinTime < PERFECT_TIME_RANGE_FLONT) {
				timingGradeType = (int)TimingGradeType.PERFECT;
			} else if (GOOD_TIME_RANGE_BACK < insMinTime && insMinTime < GOOD_TIME_RANGE_FLONT) {
				timingGradeType = (int)TimingGradeType.GOOD;
			} else if (BAD_TIME_RANGE_BACK < insMinTime && insMinTime < BAD_TIME_RANGE_FLONT) {
				timingGradeType = (int)TimingGradeType.BAD;
			} else {
				timingGradeType = (int)TimingGradeType.NONE;
			}

			switch(pushedNotesinstance.GetNotesType ()){
			case 0: //通常
				// A normal note leaves noteList only with a real grade. NONE still calls
				// TimingGrade, which counts it only while the lane is held.
				if(timingGradeType != (int)TimingGradeType.NONE){
					noteList.RemoveAt (removeNotesID);
					Destroy (pushedNotesObj);
				}
				TimingGrade (timingGradeType);
				break;

			case 1: //レインボーノーツ
				// The head leaves noteList but stays alive as longTapNotesTopObj until release or
				// a miss. SetTapped pins it at the lane end.
				if (timingGradeType != (int)TimingGradeType.NONE) {
					longPressAction [pushedTapPoint] = true;
					pushedNotesinstance.SetTapped (true);
					noteList.RemoveAt (removeNotesID);
					longTapNotesTopObj = pushedNotesObj;
				}
				TimingGrade (timingGradeType, true);
				break;

			case 2: //レインボーノーツ後
				// A tail is graded and destroyed if its lane is held. Otherwise the lane is marked
				// held with longPressBad set, and no grade is given.
				if (longPressAction [pushedTapPoint]) {
					Destroy (pushedNotesObj);
					pushedNotesObj = null;
					noteList.RemoveAt (removeNotesID);
					TimingGrade (timingGradeType);
					longPressBad = false;
				} else {
					longPressAction [pushedTapPoint] = true;
					longPressBad = true;
				}
				break;
			default:
				break;
			}
				

		}
			

	}

	//みんなの評価判定（複数必要なのでメソッド化）
	private void TimingGrade (int grade, bool loop_ = false)
	{

		// grade indexes tapScorePoint, so the fever table applies whenever NotesUpdate has
		// switched to it. PERFECT and GOOD add combo, with tension 0.0 and 0.02 respectively. BAD
		// resets the combo but still adds the BAD score. NONE counts as BAD, without score, only
		// while the lane is held.
		bool effectstart = false;
		//effectテスト回避用-1
		switch (grade) {
		case 0:
			RhythmGameManager.self.PlaySE (SoundConfig.SE_Type.TAP);
			ScoreManager.self.AddScore (tapScorePoint [(int)TimingGradeType.PERFECT]);
			ComboManager.self.AddCombo ();
			TensionManager.self.AddTension (0.0f);
			tapedGradeCnt [(int)TimingGradeType.PERFECT]++;
			effectstart = true;

			break;
		case 1:
			RhythmGameManager.self.PlaySE (SoundConfig.SE_Type.TAP);
			ScoreManager.self.AddScore (tapScorePoint [(int)TimingGradeType.GOOD]);
			ComboManager.self.AddCombo ();
			TensionManager.self.AddTension (0.02f);
			tapedGradeCnt [(int)TimingGradeType.GOOD]++;
			effectstart = true;
			break;
		case 2:
			ComboManager.self.ResetCombo ();
			ScoreManager.self.AddScore (tapScorePoint [(int)TimingGradeType.BAD]);
			TensionManager.self.DownTension ();
			tapedGradeCnt [(int)TimingGradeType.BAD]+= 1;
			effectstart = true;
			break;
		case 3:
			if (longPressAction [pushedTapPoint]) {
				ComboManager.self.ResetCombo ();
				TensionManager.self.DownTension ();
				tapedGradeCnt [(int)TimingGradeType.BAD]+= 1;
				effectstart = true;
			
			}
			break;
		default:
			break;
		}

		if (effectstart) {
			// -1 makes TapEffect use pushedTapPoint.
			StartCoroutine (TapEffect (grade, -1, loop_));

		}
	}

	//	タップ判定（エフェクト）
	private IEnumerator TapEffect (int grade, int tapID_ = -1, bool long_  = false)
	{
		GameObject effectObj = null;
		// There is no yield before yield break, so StartCoroutine runs this to completion
		// immediately. A tapID_ of -1 selects pushedTapPoint; otherwise the lane passed by
		// NotesListOut is used.
		int tapID_MAIN = (tapID_ == -1) ? pushedTapPoint : tapID_;

		effectObj = (GameObject)Instantiate (effectResourceObj);
		effectObj.transform.parent = wgtTapEffectPoint.transform;
		effectObj.transform.localPosition = sprTapBtn[tapID_MAIN].transform.localPosition; 
		effectObj.transform.localScale = Vector3.one;
		effectObj.GetComponent<EffectBase> ()._Init (grade, tapID_MAIN, false);
		// Only head grades pass long_ as true, which attaches the held head to the effect.
		if (longTapNotesTopObj != null && long_) {//
			effectObj.GetComponent<TapEffect> ().GetLongNotes (longTapNotesTopObj);
		}

		switch (grade) {
		case 0:
		case 1:
			effectLineObj [tapID_MAIN].GetComponent<EffectLine> ().Init ();
			break;
		default:
			break;
		}
		yield break;

	}



	//画面の下の実在するタップ場所
	public void OnClickTapPoint_CenterButton ()
	{
		// Each handler judges only when the sound manager exists, using Unity object truthiness.
		if (RhythmGameManager.self.GetSoundManager ()) {
			pushedTapPoint = 1;
			TapCollision ();
		}

	}

	public void OnClickTapPoint_TopButton ()
	{
		if (RhythmGameManager.self.GetSoundManager ()) {
			pushedTapPoint = 0;
			TapCollision ();
		}
	}

	public void OnClickTapPoint_BottomButton ()
	{
		if (RhythmGameManager.self.GetSoundManager ()) {
			pushedTapPoint = 2;
			TapCollision ();
		}
	}


	//外にはみ出たノーツ処理
	public void NotesListOut ()
	{
		// noteCounter advances with i, so both index the same entry. Miss thresholds differ by
		// type: a head counts as missed past -0.1, a tail past -0.15 and a normal note past -0.25.
		// Example: a normal note due at 10.0 with music at 10.3 gives -0.3, a miss. Each miss
		// branch breaks, so one call handles at most one miss.
		int noteCounter = 0;
		GameObject meshinsobj = null;

		for (int i = 0; i < noteList.Count; i++) {
			if (noteList [i]) {
				float workTime;
				RainbowNotes notesInstance = noteList [i].GetComponent<RainbowNotes> ();
				workTime = notesInstance.GetIndicationTime () - RhythmGameManager.self.GetMusicTime ();

				if (notesInstance.GetNotesType () == 1) {
					if (workTime < PERFECT_TIME_RANGE_BACK) {
						ComboManager.self.ResetCombo ();
						TensionManager.self.DownTension ();
						tapedGradeCnt [(int)TimingGradeType.BAD]+= 1;
						tapedGradeCnt [(int)TimingGradeType.BAD]+= 1;
						noteList.RemoveAt (noteCounter);
						// The missed head's mesh is dropped from longTapMeshObjList by lane, and
						// SetDelete lets the note destroy itself on its next Update.
						meshinsobj = notesInstance.GetLogtapMeshObj ();
						if (meshinsobj != null) {
							for (int j = 0; j < longTapMeshObjList.Count; j++) {
								if (longTapMeshObjList [j].GetComponent<MeshLongTap> ().GetTappointID () == notesInstance.GetTapPointID ()) {
									longTapMeshObjList.RemoveAt (j);
									meshinsobj = null;
									break;
								}

							}
						}
						noteList [noteCounter].GetComponent<RainbowNotes> ().SetDelete (true);
						StartCoroutine (TapEffect (2, notesInstance.GetTapPointID ()));
						break;
					}

				} 
				else if (notesInstance.GetNotesType () == 2) {
					// A missed tail leaves noteList and ends the hold only when its lane is held.
					// Otherwise SetDelete destroys it, and a later pass removes the dead entry
					// through the else branch.
					if (workTime < GOOD_TIME_RANGE_BACK) {
						ComboManager.self.ResetCombo ();
						TensionManager.self.DownTension ();
						tapedGradeCnt [(int)TimingGradeType.BAD] ++;
						for (int j = 0; j < longTapMeshObjList.Count; j++) {
							if (longTapMeshObjList [j].GetComponent<MeshLongTap> ().GetTappointID () == notesInstance.GetTapPointID ()) {
								longTapMeshObjList.RemoveAt (j);
								meshinsobj = null;
								break;
							}
						}
						noteList [noteCounter].GetComponent<RainbowNotes> ().SetDelete (true);
						if (longPressAction [notesInstance.GetTapPointID()]) {
							Destroy (longTapNotesTopObj);
							noteList.RemoveAt (noteCounter);
							longPressAction [notesInstance.GetTapPointID()] = false;
							StartCoroutine (TapEffect (2, notesInstance.GetTapPointID ()));
						}

						break;

					}
				} 
				else if (workTime < BAD_TIME_RANGE_BACK) {
					
					ComboManager.self.ResetCombo ();
					TensionManager.self.DownTension ();
					noteList.RemoveAt (noteCounter);
					tapedGradeCnt [(int)TimingGradeType.BAD] ++;
					StartCoroutine (TapEffect (2, notesInstance.GetTapPointID ()));
					break;
				}
			} else {
				// Destroyed entries compare equal to null in Unity and are pruned here.
				noteList.RemoveAt (i);
			}
			noteCounter++;
		}

	}


	public int GetPefectCnt()
	{
		return tapedGradeCnt [(int)TimingGradeType.PERFECT];
	}

	public int GetGoodCnt()
	{
		return tapedGradeCnt [(int)TimingGradeType.GOOD];
	}

	public int GetMissCnt()
	{
		
		return tapedGradeCnt [(int)TimingGradeType.BAD];
	}
	public bool GetFeverMode()
	{
		return fevermode;
	}

	//全ノーツクリアの判定
	public bool GeClearNote()
	{
		// An empty chart never counts as cleared.
		if (notesArray.Length == 0 || notesCnt != notesArray.Length || noteList.Count != 0) return false;

		return true;
	}

	public bool GetPlayBGM()
	{
		return playBgm;
	}
	//テストログ
	public void debuglog(string log_)
	{
		// Both branches log the same text. GAMEMODE_GOODAUTO also stops the BGM through
		// RhythmGameManager.
		if(AppConfig.debug_GameMode == AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_GOODAUTO)
		{
			debug_LblLog = log_;
			Lbl_DebugLog.text = log_;
			Debug.Log (debug_LblLog);
			RhythmGameManager.self.OnClickStopBgm();
		}
		else{
			debug_LblLog = log_;
			Lbl_DebugLog.text = log_;
			Debug.Log (debug_LblLog);
		}
	}

	//ゲーム終了した時曲止める
	public void OnClickStopBgm()
	{
		RhythmGameManager.self.GetSoundManager().BgmStop(2.0f);
	}
}
