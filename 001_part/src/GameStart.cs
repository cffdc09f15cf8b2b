/*
 * Drives the opening sequence before play. Start loads the start-effect prefab and parks the
 * machine at MAX, which Update ignores, until Init spawns the effect. The steps then run in order:
 * wait for the effect to reach UI_IN_WAIT, bring in camera and character over 1.1 s, then bring in
 * the tension UI over 1.0 s. Next the effect is told to play READY_START, and when it reports
 * GAME_START the code calls GameReady and resets the camera. SetAction restarts moveStartTime at
 * each switch, so each step's timings count from its own start.
 */
using UnityEngine;

public class GameStart : MonoBehaviour
{
	//---------------------------------------
	// 制御状態
	//---------------------------------------
	public enum ACTION {
		EFFECT_TITLE_WAIT,	// Effect_Title終了まち
		CHAR_IN,			// キャラのIn
		UI_IN,				// Uiのin
		EFFECT_END_WAIT,	// 演出終了まち
		MAX,
	};

	//---------------------------------------
	// パラメータ
	//---------------------------------------
	private GameObject							gameStart_Obj;
	private EffectGameStart						gameStart_Effe;

	private float								moveStartTime = 0.0f;
	/// <summary>
	/// Guards the start voice so it plays once even though Char_In runs every frame after 0.6 s.
	/// </summary>
	private bool								voice_;

	[SerializeField]
	private ACTION								action;
	[SerializeField]
	private float[]								actionTime		= new float[8];

	//---------------------------------------
	// 初期化
	//---------------------------------------
	void Start ()
	{
		GameObject tmp_ObjA = Resources.Load ("Prefabs/SceneRhythmGame/Effect/EffectGameStart") as GameObject;
		gameStart_Obj = tmp_ObjA;
		voice_ = false;

		SetAction (ACTION.MAX);
	}

	public void Init()
	{
		moveStartTime = ThreeBackManager.self.GetNowTime ();

		// Effect
		{
			gameStart_Obj			= NGUITools.AddChild (this.gameObject, gameStart_Obj);
			gameStart_Effe = gameStart_Obj.GetComponent<EffectGameStart> ();
			gameStart_Effe.Init ();
		}
		SetAction (ACTION.EFFECT_TITLE_WAIT);
	}

	//---------------------------------------
	// 動作
	//---------------------------------------
	private void Update ()
	{
		NowAction ();
	}

	//---------------------------------------
	// 自身を破棄する
	//---------------------------------------
	private void OnDestroy () {
		Destroy (this.gameObject);
	}

	//---------------------------------------
	// 動作
	//---------------------------------------
	private void NowAction ()
	{
		switch (action) {
			case ACTION.EFFECT_TITLE_WAIT:
			Effect_Title_Wait ();
			break;
			case ACTION.CHAR_IN:
			Char_In();
			break;
			case ACTION.UI_IN:
			Ui_In();
			break;
			case ACTION.EFFECT_END_WAIT:
			Effect_End_Wait();
			break;
		}
	}

	//---------------------------------------
	// Effect_Title_Wait
	//---------------------------------------
	private void Effect_Title_Wait () {
		if (gameStart_Effe.GetAction (EffectGameStart.ACTION.UI_IN_WAIT) == true) {
			SetAction (ACTION.CHAR_IN);
		}
	}

	//---------------------------------------
	// Char_In
	//---------------------------------------
	private void Char_In () {
		float animTime					= 1.1f;
		// Example: 0.3 s into this step the camera has switched to END. At 0.7 s the character is
		// also playing IN with 0.7 as its time. Past 1.1 s both snap to their final poses and the
		// UI step begins.
		float nowTime 					= ThreeBackManager.self.GetNowTime () - moveStartTime;
		float timeRaito 				= nowTime / animTime;

		if (nowTime > 0.2f) {
			ThreeBackManager.self.SetCamera (ThreeBackManager.CAMERA.END);
		}
		if (nowTime > 0.6f) {
			CenterChar3D.self.SetAction (CenterChar3D.CharAction.IN, nowTime);

			if (!voice_) {
				voice_ = true;
				RhythmGameManager.self.PlayVoice (SoundConfig.VOICE_Type.RHYTHMGAME_START);
			}
		}
		if( nowTime > animTime) {
			ThreeBackManager.self.SetCamera (ThreeBackManager.CAMERA.END_MAX);
			CenterChar3D.self.SetAction (CenterChar3D.CharAction.IN_MAX, 0.0f);

			SetAction(ACTION.UI_IN);
		}
	}

	//---------------------------------------
	// Ui_In
	//---------------------------------------
	private void Ui_In () {
		float animTime					= 1.0f;
		float nowTime 					= ThreeBackManager.self.GetNowTime () - moveStartTime;

		// The elapsed time is passed every frame so TensionManager can place its in-animation, and
		// IN_MAX settles it at the end.
		TensionManager.self.SetState (TensionManager.STATE.IN , nowTime);

		if(nowTime > animTime) {
			TensionManager.self.SetState (TensionManager.STATE.IN_MAX , 0.0f);

			SetAction (ACTION.EFFECT_END_WAIT);
			// The effect is told to continue only once the UI is fully in, and Effect_End_Wait
			// then waits on it.
			gameStart_Effe.SetAction (EffectGameStart.ACTION.READY_START);
		}
	}

	//---------------------------------------
	// Effect_End_Wait
	//---------------------------------------
	private void Effect_End_Wait () {
		if (gameStart_Effe.GetAction (EffectGameStart.ACTION.GAME_START) == true) {
			RhythmGameManager.self.GameReady ();
			ThreeBackManager.self.SetCamera (ThreeBackManager.CAMERA.NONE);
			SetAction (ACTION.MAX);
		}
	}

	//---------------------------------------
	// State管理
	//---------------------------------------
	public void SetAction (ACTION action_)
	{
		moveStartTime			= ThreeBackManager.self.GetNowTime();
		action					= action_;
	}
}
