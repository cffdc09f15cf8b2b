/*
 * Plays a diamond bonus sequence as a state machine that Update steps every frame. Each state is
 * timed from Time.realtimeSinceStartup, so the timing ignores Time.timeScale. Init resets the
 * sprites and counters and leaves the state at NONE. Start_DIA begins BOUNUS_START, which fades in
 * the background and labels. DIA_START then parents every registered EffectDia under the holder,
 * and DIA_DONE waits for diaList to empty before showing a result dialog. Effects are registered
 * by day through SetDia, handed out by GetDia and removed by SetDia with null. BOUNUS_END fades
 * everything out and, once DownLoadManager reports its load finished, opens a dialog and parks in
 * BOUNUS_END_WAIT, which NowAction does not handle.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiaryDiaBounus : MonoBehaviour {

	//==============================
	// 共通項目
	//==============================
	private PnlDiaryControl	diary_Control;
	private UIPanel			pnl_DiaryDiaBounus;
	//==============================
	// オブジェクト
	//==============================
	[SerializeField]
	private UISprite		spr_Bg;
	[SerializeField]
	private UISprite		[] spr_LblBounus = new UISprite[7];
	[SerializeField]
	private GameObject		obj_DiaHolder;
	[SerializeField]
	private UILabel			lbl_Rede;

	/// <summary>
	/// Keyed by day string. A null value marks a diamond that GetDia has handed out but SetDia has
	/// not yet removed. The dictionary must become empty for DIA_DONE to finish.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, EffectDia> diaList = new Dictionary<string, EffectDia>();
	//==============================
	// 変数
	//==============================
	// 状態
	public enum ACTION
	{
		NONE = 0,
		BOUNUS_START,
		DIA_START,
		DIA_DONE,
		BOUNUS_END,
		BOUNUS_END_WAIT,
	};
	[SerializeField]
	private ACTION action;
	/// <summary>
	/// Seconds since the last SetAction, refreshed in Update before the current state runs.
	/// </summary>
	private float actionCalcTime;
	private float actionStartTime;
	// ダイヤの総数
	private int diaBounusMaxCount;
	private int diaBounusCount;
	// ボーナスのアクション
	private bool diaActionFlag;
	private bool diaEndFlag;
	private bool oneActionFlag;
	private int		month;

	//==============================
	void Start () 
	{
	}

	void Update () 
	{
		actionCalcTime = Time.realtimeSinceStartup - actionStartTime;

		NowAction();
	}
	//==============================
	// アクションの種類別に処理を作成
	//==============================
	private void NowAction()
	{
		switch(action)
		{
			case ACTION.BOUNUS_START:
				Bounus_Start();
				break;
			case ACTION.DIA_START:
				Dia_Start();
				break;
			case ACTION.DIA_DONE:
				Dia_Done();
				break;
			case ACTION.BOUNUS_END:
				Bounus_End();
				break;
		}
	}
	//==============================
	// アクション::DIBounus_Start
	//==============================
	private void Bounus_Start()
	{
		// Until the diary reports its load finished, the start time keeps resetting, so the
		// animation clock starts only after loading.
		if(!diary_Control.GetLoadEnd())
		{
			actionStartTime = Time.realtimeSinceStartup;
			return;
		}
		spr_Bg.alpha	= Mathf.Lerp(0, 0.5f, actionCalcTime / 0.1f);
		for(int i = 0 ; i < spr_LblBounus.Length ; i ++)
		{
			// Labels start 1/7 s apart and each eases over 0.5 s from its current value. Label 3
			// starts at about 0.43 s, and the last label starts at about 0.86 s and finishes near
			// 1.36 s, which triggers DIA_START and its sound.
			float timer = i * ( 1f / (float)spr_LblBounus.Length);
			if(actionCalcTime > timer)
			{
				float timeFram = ((actionCalcTime - timer) / 0.5f);
				
				if(i == 3) Debug.Log("Bounus_Start::" + timeFram);
				spr_LblBounus[i].alpha												= Mathf.Lerp(spr_LblBounus[i].alpha, 1, timeFram);
				spr_LblBounus[i].transform.localScale								= Vector3.Lerp(spr_LblBounus[i].transform.localScale , Vector3.one , timeFram);
			}
			if(i == spr_LblBounus.Length -1)
			{
				if(timer + 0.5f < actionCalcTime)
				{
					SetAction(ACTION.DIA_START);
					diary_Control.PlaySe(SoundConfig.SE_Type.CALENDER_DIA_BOUNUS);
				}
			}
		}
	}
	//==============================
	// アクション::DIA_Start
	//==============================
	private void Dia_Start()
	{
		foreach(KeyValuePair<string, EffectDia> obj in diaList)
		{
			// Every stored effect is initialised with this bonus object, so SetDia must have
			// registered non-null effects before this state runs.
			obj.Value.Init(this.GetComponent<DiaryDiaBounus>());
			obj.Value.transform.parent = obj_DiaHolder.transform;
		}
		obj_DiaHolder.SetActive(false);
		obj_DiaHolder.SetActive(true);
		// The count is captured before any diamond is collected and is later shown in the result
		// dialog.
		diaBounusMaxCount								= diaList.Count;
		SetAction(ACTION.DIA_DONE);
	}
	//==============================
	// アクション::DIA_Done
	//==============================
	private void Dia_Done()
	{
		// Moves the label 8 * deltaTime of the remaining distance each frame, an easing whose
		// speed depends on frame rate.
		lbl_Rede.alpha	= Mathf.Lerp(lbl_Rede.alpha, 1, 8 * Time.deltaTime);
		// ダイヤボーナスのsetを監視
		if(diaList.Count == 0)
		{
			SetAction(ACTION.BOUNUS_END);
			// The text joins the month, a fixed caption and the captured diamond count. OkCallBack
			// is registered so that pressing OK sets diaEndFlag.
			string str	= month.ToString() + "月ダイヤボーナス" + "\n虹色ダイヤ×" + diaBounusMaxCount;
			CommonDialog.self.CreateGetItem( str, "d_001" );
			CommonDialog.self.InitItemGetDialog();
			CommonDialog.self.SetOkBtn( OkCallBack );
		}
	}
	//==============================
	// アクション::Bounus_End
	//==============================
	private void Bounus_End()
	{
		// For the first 0.5 s the sprites fade toward 0. After that, the state checks
		// DownLoadManager each frame and then clears diaList and moves on.
		float timeFram = actionCalcTime /0.5f;
		if( actionCalcTime < 0.5f )
		{
			for(int i = 0 ; i < spr_LblBounus.Length ; i ++)
			{
				spr_LblBounus[i].alpha											= Mathf.Lerp(spr_LblBounus[i].alpha, 0, timeFram);
			}
			spr_Bg.alpha 														= Mathf.Lerp(spr_Bg.alpha , 0	, timeFram);
			lbl_Rede.alpha														= Mathf.Lerp(lbl_Rede.alpha, 0	, timeFram);
		}
		else if( DownLoadManager.self.GetLoadEnd() )
		{
			SetAction(ACTION.BOUNUS_END_WAIT);
			diaList.Clear();
			CommonDialog.self.OpenDialog( AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "ダイヤボーナス", "アイテムGet!" );
		}
	}
	//==============================
	private void OkCallBack()			//	OKボタンCALLBAK
	{
		// Read through GetDiaEndFlag. The OK callback is cleared so that it fires only once.
		diaEndFlag							= true;
		CommonDialog.self.SetOkBtn( null );
	}
	//==============================
	// 初期化処理
	//==============================
	public void Init(PnlDiaryControl diary_control_ , int month_)
	{
		diary_Control						= diary_control_;
		diaList.Clear();
		for(int i = 0 ; i < spr_LblBounus.Length ; i ++)
		{
			spr_LblBounus[i].gameObject.SetActive(true);
			spr_LblBounus[i].alpha			= 0f;
			// Labels start invisible at five times their size, so BOUNUS_START shrinks them to 1
			// while fading them in.
			spr_LblBounus[i].transform.localScale	= Vector3.one * 5;
		}
		lbl_Rede.alpha						= 0;
		diaBounusCount						= 0;
		diaActionFlag						= true;
		diaEndFlag							= false;
		oneActionFlag						= true;
		spr_Bg.alpha						= 0;
		month								= month_;
		// NONE keeps Update idle until Start_DIA is called.
		SetAction(ACTION.NONE);
	}
	//==============================
	// アクションの開始
	//==============================
	public void Start_DIA()
	{
		SetAction(ACTION.BOUNUS_START);
	}
	//==============================
	// アクションをセットする
	//==============================
	public void SetAction(ACTION action_)
	{
		// Every state change restarts the clock, so each state measures only its own elapsed time.
		actionStartTime = Time.realtimeSinceStartup;
		action = action_;
	}
	//==============================
	// 目標の数を設定
	//==============================
	public void SetDiaBounus(int itera = 1)
	{
		// Uses the same counting rule as the calendar manager, but drives diaActionFlag; SetDia
		// calls it with 1 for each new day.
		diaBounusCount += itera;
		if(itera > 0)
		{
			diaActionFlag = true;
		}
		else if(diaBounusCount == 0)
		{
			diaActionFlag = false;
		}
	}
	//==============================
	// ダイヤのセット
	//==============================
	public void SetDia(string day_ , EffectDia diaObj_ = null)
	{
		Debug.Log("SetDia::" + day_);
		// An existing key given a non-null effect is ignored. A new day is stored and counted even
		// when the effect is null.
		if(diaList.ContainsKey(day_))
		{
			if(diaObj_ == null)
			{
				diaList.Remove(day_);
			}
		}
		else
		{
			diaList.Add(day_, diaObj_);
			Debug.Log("AddDiaCount::" + diaList.Count);
			SetDiaBounus(1);
		}
	}
	//==============================
	// Diaをゲットする
	//==============================
	public EffectDia GetDia(string day_)
	{
		EffectDia dia = null;

		// Hands out each diamond once: it is sent flying with a sound and tagged with its day, and
		// its slot is set to null. A second call for the same day returns null, and the key stays
		// until SetDia(day, null) removes it.
		if(diaList.ContainsKey(day_) && diaList[day_] != null)
		{
			dia = diaList[day_];
			dia.SetAction(EffectDia.ACTION.FLY);
			diary_Control.PlaySe(SoundConfig.SE_Type.CALENDER_DIA_GET);
			dia.SetDay(day_);
			diaList[day_] = null;
		}
		return dia;
	}
	//==============================
	// ボーナスアクションの終了
	//==============================
	public bool GetDiaActionFlag()
	{
		return diaActionFlag;
	}
	//==============================
	// Diaボーナスの終了
	//==============================
	public bool GetDiaEndFlag()
	{
		return diaEndFlag;
	}
	//==============================
	// アクション一回だけ
	//==============================
	public bool GetOneActionFlag()
	{
		return oneActionFlag;
	}
	//==============================
	// ウィンドウの長さ
	//==============================
	public Vector2 GetWindowSize()
	{
		return diary_Control.GetWindowSize();
	}
}
