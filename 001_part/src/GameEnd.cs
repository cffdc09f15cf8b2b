/*
 * Runs the end-of-song sequence. Start loads the end-effect prefab. Init, which needs Start to
 * have run first, spawns that prefab as a child, picks the retire or clear variant, and sets the
 * combo display to fade out. Each frame Update checks the state. Once the effect reports it has
 * finished and RhythmGameManager reports the game has ended, it moves to MAX, which no case
 * handles, and opens the result screen or the menu without repeating on later frames.
 */
using UnityEngine;

public class GameEnd : MonoBehaviour
{
    // 通信時に使う
    private ConnectConfig.ApiType game_end_config;

    //---------------------------------------
	// 定数
	//---------------------------------------

	public enum ACTION {
		NONE,
		CLEAR_START,
		FAILURE_START,
		MAX,
	};

	//---------------------------------------
	// パラメータ
	//---------------------------------------
	private GameObject							gameEnd_Obj;
	private EffectGameEnd						gameEnd_Effe;

	private float								moveStartTime = 0.0f;

	[SerializeField]
	private ACTION								state;
	[SerializeField]
	private float[]								actionTime		= new float[9];

	//---------------------------------------
	// 初期化
	//---------------------------------------
	void Start ()
	{
		GameObject tmp_ObjA = Resources.Load ("Prefabs/SceneRhythmGame/Effect/EffectGameEnd") as GameObject;
		// Holds the prefab until Init replaces it with the spawned instance.
		gameEnd_Obj = tmp_ObjA;
		SetAction (ACTION.NONE);
	}

	public void Init(bool failed = false, ConnectConfig.ApiType game_end_config_ = ConnectConfig.ApiType.RHYTHMGAME_GAMEOVER)
	{
		RhythmGameData rhythmData	= RhythmGameManager.self.GetRhythmData ();

        // int.Parse throws if maxComboNum is not an integer string.
        int maxCombo_ = int.Parse(rhythmData.maxComboNum);
		int perfectCount = NotesManager.self.GetPefectCnt ();
		int bestCombo = ComboManager.self.GetBestCombo ();
		int charID = rhythmData.char_id;

		// Effect
		{
			gameEnd_Obj		= NGUITools.AddChild (this.gameObject, gameEnd_Obj);
			gameEnd_Effe = gameEnd_Obj.GetComponent<EffectGameEnd> ();
		}

		// 状態制御
		if (failed) {
			SetAction (ACTION.FAILURE_START);
			gameEnd_Effe.Init(EffectGameEnd.END_TYPE.RETIRE, charID);
		}
        // 通常動作
        else {
			SetAction (ACTION.CLEAR_START);
			// Every note perfect ranks PERFECT_CLEAR; otherwise a best combo covering all notes
			// ranks FULL_CLEAR. Example: with maxComboNum 300, 300 perfects rank perfect, while
			// 298 perfects with a best combo of 300 rank full.
			if( (maxCombo_ == perfectCount) || (AppConfig.debug_GameMode == AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_PETFECTAUTO)) {
				gameEnd_Effe.Init(EffectGameEnd.END_TYPE.PERFECT_CLEAR, charID);
            }
			else if( (maxCombo_ == bestCombo) || (AppConfig.debug_GameMode == AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_GOODAUTO)) {
				gameEnd_Effe.Init(EffectGameEnd.END_TYPE.FULL_CLEAR, charID);
            }
			else {
				gameEnd_Effe.Init(EffectGameEnd.END_TYPE.NORMAL_CLRAR, charID);
            }
        }

		ComboManager.self.SetEnd ();

        game_end_config = game_end_config_;
    }
		
	//---------------------------------------
	// 動作
	//---------------------------------------
	private void Update ()
	{
		NowAction ();
	}

	//---------------------------------------
	// 動作
	//---------------------------------------
	private void NowAction ()
	{
		switch (state) {
			case ACTION.CLEAR_START:
			Clear_Start ();
			break;
			case ACTION.FAILURE_START:
			Failure_Start ();
			break;
		}
	}

	//---------------------------------------
	// 自身を破棄する
	//---------------------------------------
	private void OnDestroy () {
		Destroy (this.gameObject);
	}
		
	//---------------------------------------
	// クリア動作
	//---------------------------------------
	private void Clear_Start () {
		if (gameEnd_Effe.GetEnd() == true && RhythmGameManager.self.GetGameEnd () == true) {
			SetAction (ACTION.MAX);
			RhythmGameManager.self.StartRezult ();
		}
	}

	//---------------------------------------
	// 失敗動作
	//---------------------------------------
	private void Failure_Start () {
		if (gameEnd_Effe.GetEnd() == true && RhythmGameManager.self.GetGameEnd () == true) {
			SetAction (ACTION.MAX);
			RhythmGameManager.self.StartMenu(game_end_config);
		}
	}

	public void OnClick_Debug() {
		if (state == ACTION.MAX) {
			// Only the spawned instance is destroyed. Start then reloads the prefab so Init can
			// spawn a fresh copy on the failure path.
			Destroy(gameEnd_Obj);
		}

		Start();
		bool b = true;
		Init(b, ConnectConfig.ApiType.RHYTHMGAME_RESULT);
	}

	//---------------------------------------
	// State管理
	//---------------------------------------
	public void SetAction (ACTION action_)
	{
		// Records when the state changed, on the ThreeBackManager clock.
		moveStartTime	= ThreeBackManager.self.GetNowTime();
		state			= action_;
	}
}
