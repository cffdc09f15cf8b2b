/*
 * Runs one rhythm-game play scene from loading to the exit. Start silences the menu BGM, reads a
 * calibration offset and runs LoadJson. LoadJson posts a play request, parses the song, notes,
 * fever windows and score ratios into a RhythmGameData, downloads the music, character and sound
 * clips, then shows the start screen. GameReady plays the music and, after the calibration delay,
 * hands the data to NotesManager. The pause, retire, fail and clear paths stop the BGM and go
 * through GameEnd; GotoResult or GotoMusicList then post to the server and load the Menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Publishes itself through the static self field so that note, button and UI scripts can call back
/// into it. It reads the self singletons of NotesManager, BtnManager, DownLoadManager, ComboManager
/// and ScoreManager.
/// </summary>
public class RhythmGameManager : AppBaseControl
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before this scene object wakes and
	/// after it is destroyed.
	/// </summary>
	public static RhythmGameManager self = null;
	[SerializeField] private GameObject timeLineObj;
	[SerializeField] private GameObject GameStartObj;
	[SerializeField] private GameObject GameEndObj;

	[SerializeField] private GameObject obj_LblSence = null;
	[SerializeField] private GameObject obj_LoadChar = null;
	/// <summary>
	/// Filled only by SaveNotes.
	/// </summary>
	private List<NotesData> notesSaveList = new List<NotesData>() ;

	/// <summary>
	/// Set to true by EndGame, RetireGame and FailedGame and read through GetGameEnd; nothing in
	/// this class sets it back to false.
	/// </summary>
	private bool gameEnd = false;
	SoundManager soundManager = null;
	AudioClip audioClip = null;
	
	//ゲームスタートのAPIレスポンス用
	private JsonData rhythGame_jsonData=null;
	//リザルトのAPIレスポンス用
	private JsonData result_jsonData=null;
	/// <summary>
	/// LoadJson fills maxScore and GotoResult fills the rest. CB_RHYTHMGAME_RESULT_MANAGE reads
	/// msId, perfectNum, comboNum and score while building its post, so GotoResult must set them
	/// before it posts.
	/// </summary>
	private ResultData resultData = new ResultData() ;
	public NotesData[] notesArray;

	/// <summary>
	/// Created in Start before LoadJson is launched, because LoadJson writes into it straight away.
	/// </summary>
	RhythmGameData rhythmGameData;
	/// <summary>
	/// True while the pause dialog is open. GameStart and RetlyGame clear it, and GetPause exposes
	/// it.
	/// </summary>
	bool gamePause_F = false;

	/// <summary>
	/// Read from PlayerPrefs. A missing key gives 0, which means no delay.
	/// </summary>
	int calibrationID;
	/// <summary>
	/// calibrationID times 0.1 seconds: ID 3 gives 0.3 s. It is the wait in GameStart before notes
	/// begin and the offset added in GetMusicTime.
	/// </summary>
	float calibrationTime;

	/// <summary>
	/// Keys are the asset-name strings from SoundConfig. PlaySE and PlayVoice index it directly, so
	/// a key not loaded at the end of LoadJson throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, AudioClip> seDic_=new Dictionary<string, AudioClip>();
	private string[] seList_;
	private GameObject loadingObj;
	
	/// <summary>
	/// Creates the long loading panel as a child of this object and starts it; LoadJson calls
	/// EndLoad on it once all downloads finish.
	/// </summary>
	void Awake(){
		base.Awake();
		loadingObj = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Common/PnlLoading_Long"));
		loadingObj.transform.parent = base.transform;
		loadingObj.transform.localPosition = Vector3.zero;
		loadingObj.transform.localScale = Vector3.one;
		loadingObj.GetComponent<PnlLoading>().StartLoad();
		// Assigned in Awake so that other scripts can already find the manager in their own Start.
		self = this;
	}

	// Use this for initialization
	void Start()
	{
		// The debug label records how far setup has got; it is shown only in the non-normal modes
		// below.
		obj_LblSence.GetComponent<UILabel>().text = "Start::Start";

		init();
		soundManager = base.GetSoundManager ();
		// Fades out any BGM left playing, then clears the BGM source's time and clip so the game
		// clip can be assigned fresh in GameStart.
		if (soundManager.isPlayBgm) {
			soundManager.BgmStop(0.5f);
		}
		soundManager.getBgmAudioSource().time = 0.0f;
		soundManager.getBgmAudioSource().clip = null ;
		soundManager.getBgmAudioSource().playOnAwake = false ;
		// Marks buttons as in use. OnClickStopBgm ignores presses while this is true, so pause
		// stays blocked until GameStart or RetlyGame passes false.
		BtnManager.self.SetUsedBtn (true);

		calibrationID = PlayerPrefs.GetInt ("CALIBRATION_ID");
		calibrationTime = calibrationID * 0.1f;
		rhythmGameData = new RhythmGameData ();
		// Normal mode hides the debug label. The 50000 debug mode presets both tap-score tables,
		// and LoadJson then skips computing them. Any other mode shows the label.
		if (AppConfig.debug_GameMode == AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL) {
			obj_LblSence.SetActive(false);
		} else if(AppConfig.debug_GameMode == AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG_50000) {
			rhythmGameData.tapScoreData_normal = new int[3]; 
			rhythmGameData.tapScoreData_fever = new int[3]; 
			rhythmGameData.tapScoreData_normal[0] = rhythmGameData.tapScoreData_fever[0]=50000;
			rhythmGameData.tapScoreData_normal[1] = rhythmGameData.tapScoreData_fever[1]=50000;
			rhythmGameData.tapScoreData_normal[2] = rhythmGameData.tapScoreData_fever[2]=0;
		} else {
			obj_LblSence.SetActive(true);
		}
		obj_LblSence.GetComponent<UILabel>().text = "Start::END";
		// Started last so that soundManager and rhythmGameData are already set when the coroutine
		// reads them.
		StartCoroutine ("LoadJson");
	}
	
	/// <summary>
	/// Empties the clip dictionary, runs the base teardown and drops the singleton so no script
	/// keeps reaching this destroyed manager.
	/// </summary>
	void OnDestroy()
	{
		seDic_.Clear ();
		destroy();
		self = null;
		loadingObj = null;
	}

	/// <summary>
	/// Expects LoadJson to have finished, because GameStart uses audioClip and rhythmGameData.
	/// </summary>
	public void GameReady(){
		StartCoroutine("GameStart");
	}

	/// <summary>
	/// Order matters here. The BGM starts first, the timeline gets the clip length, and the BGM
	/// start time goes to NotesManager. Notes are built only after calibrationTime has passed, and
	/// the pause button is unlocked after that.
	/// </summary>
	IEnumerator GameStart(){
		//audiosorceで流している
		soundManager.PlayBGM(audioClip, -1, 1.0f, 2.5f);
		soundManager.getBgmAudioSource().playOnAwake = true;
		soundManager.getBgmAudioSource().loop = false;

		// タイムライン
		timeLineObj.GetComponent<TimeLine>().Init(soundManager,audioClip.length);
		// Captured right after PlayBGM so NotesManager has the source's time at the moment the
		// music began.
		NotesManager.self.start_BGMTIME_ = soundManager.getBgmAudioSource().time;
		yield return new WaitForSeconds(calibrationTime);
		//音源の再生のあとにノーツを生成
		NotesManager.self.Init(rhythmGameData);
		BtnManager.self.SetUsedBtn (false);
		gamePause_F = false;
	}

	/// <summary>
	/// Wired to the pause dialog's OK button through DialogRestart. Play on the source paused in
	/// OpenStopDialog resumes the music, then pause is unlocked again.
	/// </summary>
	public void RetlyGame() {
		soundManager.getBgmAudioSource().Play() ;
		BtnManager.self.SetUsedBtn (false);
		gamePause_F = false;
	}

	/// <summary>
	/// Normal end: passes false and the RESULT API type to GameEnd. RetireGame and FailedGame pass
	/// true with their own types.
	/// </summary>
	public void EndGame() {
		soundManager.BgmStop(0.0f);
		gameEnd = true;
		GameEndObj.GetComponent<GameEnd> ().Init (false, ConnectConfig.ApiType.RHYTHMGAME_RESULT);
	}
	
	public void RetireGame() {
		soundManager.BgmStop(0.0f);
		gameEnd = true;
		GameEndObj.GetComponent<GameEnd> ().Init (true, ConnectConfig.ApiType.RHYTHMGAME_RETIRE);
	}

	/// <summary>
	/// GetSoundManager returns the same soundManager field that the other end paths use directly.
	/// </summary>
	public void FailedGame() {
		GetSoundManager().BgmStop(0.0f);
		gameEnd = true;
		GameEndObj.GetComponent<GameEnd> ().Init (true, ConnectConfig.ApiType.RHYTHMGAME_GAMEOVER);
	}

	/// <summary>
	/// Begins the result upload; see GotoResult.
	/// </summary>
	public void StartRezult(){
		StartCoroutine("GotoResult");
	}

	/// <summary>
	/// Posts the given end type, or GAMEOVER by default, then returns to the music list.
	/// </summary>
	public void StartMenu(ConnectConfig.ApiType game_end_config = ConnectConfig.ApiType.RHYTHMGAME_GAMEOVER){
		StartCoroutine(GotoMusicList(game_end_config));
	}

	/// <summary>
	/// Reruns the whole load sequence from the play request.
	/// </summary>
	public void OnClickGameStart() {
		StartCoroutine("LoadJson");
	}

	//レスポンスを待つコルーチン
	private IEnumerator LoadJson() {
		
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::Start::CB_RHYTHMGAME_MANAGE";
		// CB_RHYTHMGAME_MANAGE stores the parsed body in rhythGame_jsonData at FINISH. This loop
		// only waits until the container is no longer active.
		ConnectContainer con = GetConnect().Post(ConnectConfig.ApiType.RHYTHMGAME_PLAY,
		                                         Connect.ResultType.JSON,
		                                         true, 
		                                         false,
		                                         CB_RHYTHMGAME_MANAGE);
		while (con.isActive)
		{
			yield return null;
		}
		
		// On a connection error the coroutine just stops; the callback's ERROR branch is the one
		// that loads the Error transition.
		if (con.errorType != Connect.ErrorTypeID.None)
			yield break;
		
		// A response_code of 0 sends the player to the Error transition; any other value continues
		// loading.
		int response_Code_ = int.Parse(rhythGame_jsonData["response_code"].ToString());
		switch (response_Code_)
		{
			case 0:
				LoadTransition.Load("Error");
				yield break;
			default:break;
		}
		while(rhythGame_jsonData["data"]["notes"]==null)yield return null;
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::END::CB_RHYTHMGAME_MANAGE";
		
		rhythmGameData.msId = rhythGame_jsonData["data"]["msid"].ToString();
		rhythmGameData.title = rhythGame_jsonData["data"]["title"].ToString();
		rhythmGameData.artist = rhythGame_jsonData["data"]["artist"].ToString();
		rhythmGameData.char_asset_name = rhythGame_jsonData["data"]["char_asset_name"].ToString();
		// Matches the asset name against "char_000" to "char_004": "char_003" gives char_id 3.
		// With no match, char_id keeps its previous value.
		for(int i=0;i<5;i++){
			string char_name = "char_00"+i;
			if(rhythmGameData.char_asset_name==char_name){
				rhythmGameData.char_id = i;
				break;
			}
		}
		rhythmGameData.jacket_asset_name = rhythGame_jsonData["data"]["jacket_asset_name"].ToString();
		rhythmGameData.music_asset_name = rhythGame_jsonData["data"]["music_asset_name"].ToString();
		// Queues the song with SIZE.L and waits for GetLoadEnd; the clip is then fetched under the
		// same name and size.
		DownLoadManager.self.SetResource(rhythmGameData.music_asset_name,
		                                 DownLoadManager.SIZE.L);
		DownLoadManager.self.LoadStart();
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START::MUSIC_LOAD";
		while (DownLoadManager.self.GetLoadEnd() == false) yield return null;
		audioClip = DownLoadManager.self.GetAudioClip(
			rhythmGameData.music_asset_name,
			DownLoadManager.SIZE.L);
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::END::MUSIC_LOAD";

		rhythmGameData.difficultID = rhythGame_jsonData["data"]["difficulty_id"].ToString();
		rhythmGameData.difficultNum = rhythGame_jsonData["data"]["difficulty_num"].ToString();

		// GAME_SCORE_LIST key "0" holds the normal percentages and key "1" the fever ones. Each is
		// serialized back to JSON and parsed into a float array, of which indices 0 to 2 are used
		// later.
		int score_Id_ = 0;
		string setData = JsonMapper.ToJson(rhythGame_jsonData["data"]["GAME_SCORE_LIST"][score_Id_.ToString()]);
		float[] getScorePercent_normal = JsonMapper.ToObject<float[]>(setData);

		setData=JsonMapper.ToJson(rhythGame_jsonData["data"]["GAME_SCORE_LIST"][1.ToString()]);
		float[] getScorePercent_fever = JsonMapper.ToObject<float[]>(setData);

		// Kept as a string. It is parsed again wherever it is needed: it sizes notesArray and sets
		// how many noteData entries the loop reads, so noteData must have at least that many.
		rhythmGameData.maxComboNum = rhythGame_jsonData["data"]["combo"].ToString();

		rhythmGameData.maxScore = int.Parse(rhythGame_jsonData["data"]["GAME_MAX_BASE_SCORE"].ToString());
		rhythmGameData.notesArray = new NotesData[int.Parse(rhythmGameData.maxComboNum.ToString())];

		// The notes field carries JSON as text, so it is parsed a second time into its own
		// JsonData.
		string notesData_text = rhythGame_jsonData["data"]["notes"].ToString();
		JsonData notesData_jsonData = JsonMapper.ToObject(notesData_text);

		for(int i = 0 ; i < int.Parse(rhythmGameData.maxComboNum.ToString()); i++){
			rhythmGameData.notesArray[i] = new NotesData ();
			rhythmGameData.notesArray[i].id = int.Parse(notesData_jsonData["noteData"][i]["id"].ToString());
			rhythmGameData.notesArray[i].tapPoint = int.Parse(notesData_jsonData["noteData"][i]["lane"].ToString());
			// ノーツ生成時間
			rhythmGameData.notesArray[i].createTime = float.Parse(notesData_jsonData["noteData"][i] ["time"].ToString());
			rhythmGameData.notesArray[i].notesType = int.Parse(notesData_jsonData["noteData"][i] ["type"].ToString());
		}
		// feverの数
		int feverNum = int.Parse (notesData_jsonData ["feverCount"].ToString ());
		rhythmGameData.feverStartTime = new float[feverNum];
		rhythmGameData.feverEndTime = new float[feverNum];
		int feverCnt = 0;
		while (feverCnt < feverNum) {
			rhythmGameData.feverStartTime[feverCnt] = 0.0f;
			rhythmGameData.feverEndTime[feverCnt] = 0.0f;
			rhythmGameData.feverStartTime[feverCnt] = float.Parse (notesData_jsonData ["fever"] ["start"][feverCnt].ToString ());
			rhythmGameData.feverEndTime[feverCnt] = float.Parse (notesData_jsonData ["fever"] ["end"][feverCnt].ToString ());
			feverCnt++;	
		}

		// BPM is optional. It is written only when the key exists and is not null; otherwise BPM
		// keeps its earlier value.
		if (((IDictionary)notesData_jsonData).Contains ("BPM")) {
			if (notesData_jsonData ["BPM"] != null) {
				rhythmGameData.BPM = int.Parse (notesData_jsonData ["BPM"].ToString ());
			}
		}
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START::NOTELOAD";
		while (NotesManager.self == null)yield return null;
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::END::NOTELOAD";
		int comboNum = int.Parse(rhythmGameData.maxComboNum);
		resultData.maxScore = rhythmGameData.maxScore;
		if(AppConfig.debug_GameMode != AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG_50000 ) {
			rhythmGameData.tapScoreData_normal = new int[3]; 
			// Points per tap are maxScore times percent/100, divided by the note count, then
			// truncated to int. With maxScore 1000000, 500 notes and 100 percent that gives 2000;
			// 50 percent gives 1000. The same formula fills the fever table from the fever
			// percentages.
			float getScorePoint = rhythmGameData.maxScore * (getScorePercent_normal[0] / 100.0f) / comboNum;
			rhythmGameData.tapScoreData_normal[0] = (int)getScorePoint;
			getScorePoint = rhythmGameData.maxScore * getScorePercent_normal[1] / 100.0f / comboNum;
			rhythmGameData.tapScoreData_normal[1] = (int)getScorePoint;
			getScorePoint = rhythmGameData.maxScore * getScorePercent_normal[2] / 100.0f / comboNum;
			rhythmGameData.tapScoreData_normal[2] = (int)getScorePoint;
			rhythmGameData.tapScoreData_fever = new int[3]; 
			getScorePoint = rhythmGameData.maxScore * (getScorePercent_fever[0] / 100.0f) / comboNum;
			rhythmGameData.tapScoreData_fever[0] = (int)getScorePoint;
			getScorePoint = rhythmGameData.maxScore * getScorePercent_fever[1] / 100.0f / comboNum;
			rhythmGameData.tapScoreData_fever[1] = (int)getScorePoint;
			getScorePoint = rhythmGameData.maxScore * getScorePercent_fever[2] / 100.0f / comboNum;
			rhythmGameData.tapScoreData_fever[2] = (int)getScorePoint;
		}

		// The character bundle name is "r_" plus char_id plus "_0", so char_id 2 loads "r_2_0".
		// The loaded object is what GetLoadChar returns.
		string assetChar_ = "r_"+rhythmGameData.char_id.ToString()+"_0";
		DownLoadManager.self.SetResource (assetChar_,
		                                  DownLoadManager.SIZE.MAX);
		DownLoadManager.self.LoadStart();
		while (DownLoadManager.self.GetLoadEnd() == false) yield return null;
		obj_LoadChar = DownLoadManager.self.GetGameobject (assetChar_,
		                                                   DownLoadManager.SIZE.MAX);

		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START_0::SE_LOAD";
		// Sets SoundConfig's character to AppConfig.CardCharID.MAX before the SE and voice names
		// below are looked up.
		SoundConfig.SetCharID(AppConfig.CardCharID.MAX);
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START_1::SE_LOAD";
		// A fixed list of seven entries: five effects plus the start and game-over voices of this
		// song's character.
		string[] base_seList_ = new string[] 
			{ SoundConfig.SE_ID[SoundConfig.SE_Type.TAP],
				SoundConfig.SE_ID[SoundConfig.SE_Type.LONG_TAP],
				SoundConfig.SE_ID[SoundConfig.SE_Type.GAME_PERFECT_CLEAR],
				SoundConfig.SE_ID[SoundConfig.SE_Type.GAME_CLEAR],
				SoundConfig.SE_ID[SoundConfig.SE_Type.GAME_OVER],
											/*combo voice 召喚は自体は、下の処理でやるので、ここは入れなくていい*/
				SoundConfig.GetVoice (SoundConfig.VOICE_Type.RHYTHMGAME_START, rhythmGameData.char_id),
				SoundConfig.GetVoice (SoundConfig.VOICE_Type.RHYTHMGAME_GAMEOVER, rhythmGameData.char_id) };

		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START_2::SE_LOAD";
		// Counts the leading thresholds the chart's note count reaches and stops at the first one
		// it does not. With thresholds {10,50,100} and 60 notes, comboCount_ is 2.
		int[] comboVoice_ = ComboManager.self.GetComboVoice();
		int comboCount_ = 0;
		for (int i = 0; i < comboVoice_.Length; i++) {
			if (int.Parse (rhythmGameData.maxComboNum.ToString()) >= comboVoice_ [i]) {
				comboCount_++;
			} else {
				break;
			}
		}

		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START_3::SE_LOAD";
		string[] base_ComboList_ = new string[comboCount_];
		for (int i = 0; i < base_ComboList_.Length; i++) {
			// Combo voices are taken as consecutive enum values from RHYTHMGAME_10COMBO, so the
			// i-th reachable threshold uses RHYTHMGAME_10COMBO + i.
			int setType_ =(int)(SoundConfig.VOICE_Type.RHYTHMGAME_10COMBO + i);
			base_ComboList_[i] = SoundConfig.GetVoice(
				(SoundConfig.VOICE_Type)setType_,
				rhythmGameData.char_id);
		}
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START_4::SE_LOAD";
		// The base names come first, followed by the combo voices: 7 + comboCount_ entries in all,
		// loaded as one batch.
		seList_ = new string[base_seList_.Length+base_ComboList_.Length];
		
		base_seList_.CopyTo(seList_,0);
		base_ComboList_.CopyTo(seList_,base_seList_.Length);

		DownLoadManager.self.SetResource(seList_,
		                                 DownLoadManager.SIZE.MAX);
		DownLoadManager.self.LoadStart();
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::START_5::SE_LOAD";

		while (DownLoadManager.self.GetLoadEnd() == false) yield return null;
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::END::SE_LOAD";

		// Each clip is stored under its asset name. Dictionary.Add throws if the same name is
		// already present.
		for(int i=0;i<seList_.Length;i++){
			AudioClip audio_ = DownLoadManager.self.GetAudioClip(
				seList_[i],
				DownLoadManager.SIZE.MAX);
			seDic_.Add (seList_[i], audio_);
		}
		
		obj_LblSence.GetComponent<UILabel>().text = "LoadJson::GAMESTART";
		// Closes the loading panel opened in Awake and hands over to the start screen.
		loadingObj.GetComponent<PnlLoading>().EndLoad();
		GameStartObj.GetComponent<GameStart>().Init();

		yield return null;
	}
	
	/// <summary>
	/// LONG_TAP uses the overload that also receives end_. Every other type plays once through the
	/// two-argument overload, and end_ is ignored.
	/// </summary>
	public void PlaySE(SoundConfig.SE_Type se_,bool end_=false) {
		if (se_ == SoundConfig.SE_Type.LONG_TAP) {
			soundManager.PlayRhythmSE (seDic_ [SoundConfig.SE_ID [se_]], null, 0.54f, 0.94f, end_);
		} else {
			soundManager.PlayRhythmSE (seDic_ [SoundConfig.SE_ID [se_]], 1f, false);// ゲーム用並列処理
		}
	}
	
	/// <summary>
	/// Stops the current voice first so voices never overlap. Only voices loaded in LoadJson for
	/// this char_id can be played: start, game over, or a combo voice within comboCount_.
	/// </summary>
	public void PlayVoice(SoundConfig.VOICE_Type voice_){
		//ゲーム用並列処理
		GetSoundManager().VoiceStop();
		GetSoundManager().PlayVoice(seDic_[SoundConfig.GetVoice(voice_, rhythmGameData.char_id)], -1, 1.0f, 2.5f);
	}

	/// <summary>
	/// Opens the pause dialog when the app comes back to the foreground (pauseStatus false), not
	/// when it leaves.
	/// </summary>
	void OnApplicationPause(bool pauseStatus ) {
		if (soundManager.getBgmAudioSource () != null) {
			if (pauseStatus == false) {
				OpenStopDialog () ;
			}
		}
	}

	/// <summary>
	/// Adds every chart note to notesSaveList and passes the list to DebugNotesSave after each
	/// addition. The new NotesData is replaced by the array element, so the list holds the chart's
	/// own objects.
	/// </summary>
	void SaveNotes() {
		// notesManager.notes_Dat[x]はtapPointとcreateTimeしか持ってないので要不要
		for(int i = 0 ; i  < rhythmGameData.notesArray.Length ; i++) {
			NotesData savedata = new NotesData () ;
			savedata = rhythmGameData.notesArray[i] ;
			notesSaveList.Add(savedata) ;
			DebugNotesSave.self.SetSaveNoteData(notesSaveList) ;
		}
	}
	
	
	public SoundManager GetSoundManager() {
		return soundManager;
	}
	
	public bool GetGameEnd() {
		return gameEnd;
	}
	
	/// <summary>
	/// Routed to the normal end path, as if the song had finished.
	/// </summary>
	public void OnSceneChangeButton(){
		EndGame();
	}
	
	/// <summary>
	/// Cancel button of the pause dialog: treated as a retirement.
	/// </summary>
	private void DialogGoMusicList() {
		RetireGame();
	}
	
	/// <summary>
	/// OK button of the pause dialog: resumes play.
	/// </summary>
	private void DialogRestart() {
		RetlyGame();
	}

	/// <summary>
	/// Ignored while BtnManager reports buttons as in use, from Start until GameStart or RetlyGame.
	/// </summary>
	public void OnClickStopBgm() {
		if(!BtnManager.self.GetUsedBtn()){
		OpenStopDialog () ;
       }
	}
	/// <summary>
	/// The dialog opens only while the BGM is playing, notes are not yet cleared, and NotesManager
	/// reports its BGM as playing; otherwise it returns without pausing.
	/// </summary>
	private void OpenStopDialog() {
		if (soundManager.getBgmAudioSource().isPlaying == true) {
			if (NotesManager.self.GeClearNote () == false) {
				if (NotesManager.self.GetPlayBGM () == false) {
					return;
				}
				//pase
				if (soundManager.getBgmAudioSource().isPlaying) {
					soundManager.getBgmAudioSource().Pause ();
				}
				string text = string.Empty;
				// Puts the part from the first 【 on its own line: "Song【Live】" becomes
				// "Song\n【Live】\n". Only the first two pieces of the split are used.
				if(rhythmGameData.title.IndexOf("【")!=-1)
				{
					string[] countrySplit = rhythmGameData.title.Split("【"[0]);
					text = countrySplit[0]+"\n【"+countrySplit[1]+"\n";
				}
				else
				{
					text = rhythmGameData.title+"\n";
				}
				// difficultID 0, 1 and 2 add EASY, NORMAL or HARD; any other value adds no
				// difficulty line.
				int diff = int.Parse(rhythmGameData.difficultID) ;
				if(diff == 0)  text += "EASY" + "\n" ;
				else if(diff == 1)  text += "NORMAL" + "\n" ;
				else if(diff == 2)  text += "HARD" + "\n" ;
				text+= rhythmGameData.artist;
				CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON,
				                              "ポーズ",
				                              text);//[曲名]\n[難易度]\n[CV]
				CommonDialog.self.SetCancelBtn (DialogGoMusicList);
				CommonDialog.self.SetOkBtn (DialogRestart);
				gamePause_F = true;
			}
		}
	}

	/// <summary>
	/// The end callback only reacts to ERROR. On success the Menu scene loads with gotoPageName set
	/// to MusicList.
	/// </summary>
	private IEnumerator GotoMusicList(ConnectConfig.ApiType game_end_config) {
		ConnectContainer con = GetConnect().Post(game_end_config, Connect.ResultType.JSON, true, false, CB_RHYTHMGAME_MANAGE_GAMEEND);
		while (con.isActive)
		{
			yield return null;
		}
		
		if (con.errorType != Connect.ErrorTypeID.None)
			yield break;

		AppConfig.gotoPageName = "MusicList";
		Application.LoadLevel ("Menu"); 
	}

	/// <summary>
	/// resultData is filled from the score, note and combo managers before the post, because the
	/// INIT callback builds its payload from these fields.
	/// </summary>
	private IEnumerator GotoResult() {
		resultData.msId = rhythmGameData.msId ;
		resultData.musicTitle = rhythmGameData.title ;
		resultData.chara_id = rhythmGameData.char_id;
		resultData.artist = rhythmGameData.artist ;
		resultData.difficultyId = int.Parse(rhythmGameData.difficultID) ;
		resultData.score = ScoreManager.self.GetScore();
		resultData.perfectNum = NotesManager.self.GetPefectCnt();
		resultData.goodNum = NotesManager.self.GetGoodCnt();
		resultData.missNum = NotesManager.self.GetMissCnt();
		resultData.comboNum = ComboManager.self.GetBestCombo();

		ConnectContainer con = GetConnect().Post(ConnectConfig.ApiType.RHYTHMGAME_RESULT, Connect.ResultType.JSON, true, false, CB_RHYTHMGAME_RESULT_MANAGE);
		while (con.isActive)
		{
			yield return null;
		}
		
		if (con.errorType != Connect.ErrorTypeID.None)
			yield break;
		
		//ジャケット獲得--SS
		int normalItemNum=int.Parse(result_jsonData["data"]["normal_count"].ToString());
		// The normal, first, combo and perfect item groups share one shape: a count field followed
		// by an array that must hold at least that many entries.
		resultData.normal_ItemData=new GetItemData[normalItemNum];
		for(int i=0;i<normalItemNum;i++){
			resultData.normal_ItemData[i]=new GetItemData();
			resultData.normal_ItemData[i].name=result_jsonData["data"]["normal_items"][i]["item_name"].ToString();
			resultData.normal_ItemData[i].assetName=result_jsonData["data"]["normal_items"][i]["item_asset_name"].ToString();
			resultData.normal_ItemData[i].num=result_jsonData["data"]["normal_items"][i]["item_num"].ToString();
			resultData.normal_ItemData[i].getFlag=int.Parse(result_jsonData["data"]["normal_items"][i]["get_flag"].ToString());
			resultData.normal_ItemData[i].targetScore=int.Parse(result_jsonData["data"]["normal_items"][i]["target_score"].ToString());
		}
		int firstItemNum=int.Parse(result_jsonData["data"]["first_count"].ToString());
		resultData.first_ItemData=new GetItemData[firstItemNum];
		for(int i=0;i<firstItemNum;i++){
			resultData.first_ItemData[i]=new GetItemData();
			resultData.first_ItemData[i].name=result_jsonData["data"]["first_items"][i]["item_name"].ToString();
			resultData.first_ItemData[i].assetName=result_jsonData["data"]["first_items"][i]["item_asset_name"].ToString();
			resultData.first_ItemData[i].num=result_jsonData["data"]["first_items"][i]["item_num"].ToString();
			resultData.first_ItemData[i].getFlag=int.Parse(result_jsonData["data"]["first_items"][i]["get_flag"].ToString());
			resultData.first_ItemData[i].targetScore=int.Parse(result_jsonData["data"]["first_items"][i]["target_score"].ToString());
		}
		int comboItemNum=int.Parse(result_jsonData["data"]["combo_count"].ToString());
		resultData.combo_ItemData=new GetItemData[comboItemNum];
		for(int i=0;i<comboItemNum;i++){
			resultData.combo_ItemData[i]=new GetItemData();
			resultData.combo_ItemData[i].name=result_jsonData["data"]["combo_items"][i]["item_name"].ToString();
			resultData.combo_ItemData[i].assetName=result_jsonData["data"]["combo_items"][i]["item_asset_name"].ToString();
			resultData.combo_ItemData[i].num=result_jsonData["data"]["combo_items"][i]["item_num"].ToString();
			resultData.combo_ItemData[i].getFlag=int.Parse(result_jsonData["data"]["combo_items"][i]["get_flag"].ToString());
			resultData.combo_ItemData[i].targetScore=int.Parse(result_jsonData["data"]["combo_items"][i]["target_score"].ToString());
		}
		int perfectItemNum=int.Parse(result_jsonData["data"]["perfect_count"].ToString());
		resultData.perfect_ItemData=new GetItemData[perfectItemNum];
		for(int i=0;i<perfectItemNum;i++){
			resultData.perfect_ItemData[i]=new GetItemData();
			resultData.perfect_ItemData[i].name=result_jsonData["data"]["perfect_items"][i]["item_name"].ToString();
			resultData.perfect_ItemData[i].assetName=result_jsonData["data"]["perfect_items"][i]["item_asset_name"].ToString();
			resultData.perfect_ItemData[i].num=result_jsonData["data"]["perfect_items"][i]["item_num"].ToString();
			resultData.perfect_ItemData[i].getFlag=int.Parse(result_jsonData["data"]["perfect_items"][i]["get_flag"].ToString());
			resultData.perfect_ItemData[i].targetScore=int.Parse(result_jsonData["data"]["perfect_items"][i]["target_score"].ToString());
		}
		//ジャケット獲得--SS
		resultData.highScore = int.Parse (result_jsonData ["data"] ["high_score"].ToString());
		// GAME_LEVEL_MIN_LIST indices 0, 1 and 2 become the S, A and B score lines.
		resultData.LevelS_Line = int.Parse (result_jsonData ["data"] ["GAME_LEVEL_MIN_LIST"][0].ToString ());
		resultData.LevelA_Line = int.Parse (result_jsonData ["data"] ["GAME_LEVEL_MIN_LIST"][1].ToString ());
		resultData.LevelB_Line = int.Parse (result_jsonData ["data"] ["GAME_LEVEL_MIN_LIST"][2].ToString ());

		// The unlock data is applied only when new_music is present, not null and not empty. The
		// jacket and music asset names come from data itself, not from new_music.
		if(((IDictionary)result_jsonData ["data"]).Contains("new_music")){
			if(result_jsonData ["data"]["new_music"] != null){
				if(((IDictionary)result_jsonData ["data"]["new_music"]).Count>0){
					resultData.new_musicTitle = result_jsonData ["data"]["new_music"]["title"].ToString();
					resultData.new_difficultyId = int.Parse(result_jsonData ["data"]["new_music"]["difficulty"].ToString());
					resultData.new_music_jacket_asset_name = result_jsonData ["data"]["jacket_asset_name"].ToString();
					resultData.new_music_music_asset_name = result_jsonData ["data"]["music_asset_name"].ToString();
					resultData.Release_Music = true;
				}
			}
		}

		// Perfect combo when every note was perfect; otherwise full combo when the best combo
		// equals the note count. The two flags are never both set here.
		if (resultData.perfectNum == int.Parse(rhythmGameData.maxComboNum)) {
			resultData.perfect_Combo = true;
		} else if (resultData.comboNum == int.Parse(rhythmGameData.maxComboNum)) {
			resultData.full_Combo = true;
		}
		resultData.useDiaNum = int.Parse(result_jsonData ["data"]["use_life"].ToString());
		// Read from the top-level user_data object, not from data.
		resultData.playerDiaNum = int.Parse(result_jsonData ["user_data"] ["diamond"].ToString());
		resultData.msid = result_jsonData ["data"]["msid"].ToString ();
		// Passes the result to the result singleton, then loads Menu with Result as the target
		// page.
		RhythmGameResultData.self.SetResultData(resultData);
		AppConfig.gotoPageName = "Result";
		Application.LoadLevel ("Menu"); 
	}

	/// <summary>
	/// Builds the payload on every call but uses it only at INIT, where it is posted as "score":
	/// the Base64 of the UTF-8 text "msId,perfect,combo,score", for example "12,120,150,98000".
	/// </summary>
	void CB_RHYTHMGAME_RESULT_MANAGE(ConnectStatus stat, ref ConnectContainer container)
	{
		string setStr_ = rhythmGameData.msId + "," 
						+ resultData.perfectNum.ToString() + "," 
						+ resultData.comboNum.ToString() + "," 
						+ resultData.score.ToString();
		switch (stat)
		{
		case ConnectStatus.INIT:
			byte[] byteArray_ = System.Text.Encoding.UTF8.GetBytes(setStr_);
			container.post.Add ("score", System.Convert.ToBase64String (byteArray_));
			break;
		case ConnectStatus.VALIDATE:break;
		case ConnectStatus.FINISH:
			string text_ = container.www.text;  //受け取ったデータをstring形にして取得
			result_jsonData = JsonMapper.ToObject(text_);
			break;
		case ConnectStatus.ERROR:
			LoadTransition.Load("Error");
			break;
		}
	}
	
	/// <summary>
	/// At FINISH the parsed body is stored for LoadJson to read; an ERROR leaves the scene through
	/// the Error transition.
	/// </summary>
	void CB_RHYTHMGAME_MANAGE(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
		case ConnectStatus.INIT:break;
		case ConnectStatus.VALIDATE:break;
		case ConnectStatus.FINISH:
			string text_ = container.www.text; 		//受け取ったデータをstring形にして取得
			rhythGame_jsonData = JsonMapper.ToObject(text_);
			break;
		case ConnectStatus.ERROR:
			LoadTransition.Load("Error");
			break;
		}
	}

	/// <summary>
	/// Ignores the response body; only an ERROR changes the flow, by loading the Error transition.
	/// </summary>
	void CB_RHYTHMGAME_MANAGE_GAMEEND(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
			case ConnectStatus.INIT:break;
			case ConnectStatus.VALIDATE:break;
			case ConnectStatus.FINISH:break;
			case ConnectStatus.ERROR:
				LoadTransition.Load("Error");
				break;
		}
	}
	
	public string GetTitle(){return rhythmGameData.title;}
	public string GetArtist(){return rhythmGameData.artist;}
	/// <summary>
	/// Parses difficultID and casts it directly to the difficulty enum, so the numbering must match
	/// the server's.
	/// </summary>
	public AppConfig.RhyThmGameDifficultyType GetDifficult(){
		int difid_=int.Parse(rhythmGameData.difficultID);
		return (AppConfig.RhyThmGameDifficultyType)difid_;
	}
	public RhythmGameData GetRhythmData(){return rhythmGameData;}

	/// <summary>
	/// Divides the BGM sample position by 22050 and adds calibrationTime: 44100 samples with a 0.2
	/// s calibration gives 2.2 s.
	/// </summary>
	public float GetMusicTime(){
		float nowTime = (GetSoundManager().GetBgmTimeSamples () / 22050.0f) + calibrationTime;
		
		return nowTime;
	}

	public float GetCalibrationTime(){
		return calibrationTime;
	}

	public bool GetPause(){return gamePause_F;}

	/// <summary>
	/// The character object that LoadJson downloads; it is set only after that download completes.
	/// </summary>
	public GameObject GetLoadChar(){return obj_LoadChar;}
}
