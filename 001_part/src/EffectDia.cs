/*
 * Animates one diamond bonus icon with a state machine that Update steps each frame. STRAT scales
 * the icon in from 5x and fades it in over 0.5 s. WAIT wobbles it at random intervals while
 * pulsing a blur texture. FLY makes it pop outward, then glide toward a point near the top of the
 * window. END grows and fades it, reports the stored day to DiaryDiaBounus and destroys the
 * object. SetAction stamps the start time that each phase measures from, and Init supplies the
 * owner that STRAT and FLY rely on.
 */
using UnityEngine;

public class EffectDia : EffectBase {
	//UPサイズ
	const float HeaderDiaPos = 38f;
	/// <summary>
	/// No phase moves itself to FLY here; that transition comes only through the public SetAction.
	/// </summary>
	public enum ACTION {
		NONE,	// ナシ
		WAIT,	// 待機
		STRAT,	// 開始
		FLY,	// 飛ばす
		END,	// 終了
	}

	//このスクリプトの大本
	private DiaryDiaBounus diary_DiaBounus;
	[SerializeField] private GameObject obj_DiaHolder;
	[SerializeField] private UISprite spr_Dia;		// 動的テクスチャー
	[SerializeField] private UITexture tex_DiaBlur;	// 動的テクスチャー
	

	//アクション
	private ACTION action;

	//アクションタイム
	private float actionRandomTime;
	/// <summary>
	/// Seconds since the current action began, refreshed in Update before NowAction runs.
	/// </summary>
	private float actionCalcTime;
	private float actionStartTime;

	//最初の位置
	Vector3 obj_firstPos;

	//開始日
	string day;


	// パーティクル
	[SerializeField] private ParticleSystem particle_Normal;
	[SerializeField] private ParticleSystem particle_Fly;

	
	//---------------------
	// スタート
	//---------------------
	void Start () {
		_Start();

		//データの初期化
		obj_DiaHolder.GetComponent<UIWidget>().alpha = 0;

		particle_Normal.gameObject.SetActive(false);
		particle_Fly.gameObject.SetActive(false);
		SetAction( ACTION.NONE );
	}
	
	//---------------------
	// アップデート
	//---------------------
	void Update () {
		_Update();
		//今のアクション
		actionCalcTime = GetNowTime() - actionStartTime;
		NowAction();
	}
	//---------------------
	// イニシャル
	// @param diary_DiaBounus_		このスクリプトの大本
	//---------------------
	public void Init( DiaryDiaBounus diary_DiaBounus_ ) {
		//データ初期化
		diary_DiaBounus = diary_DiaBounus_;
		obj_DiaHolder.GetComponent<UIWidget>().alpha = 0;

		particle_Normal.gameObject.SetActive(false);
		particle_Fly.gameObject.SetActive(false);
		SetAction( ACTION.STRAT );
	}
	//---------------------
	// ノーマルコンテンツ
	//---------------------
	void NowAction () {
		switch (action) {
		case ACTION.NONE:	// ナシ
			break;
		case ACTION.STRAT:	// 開始
			Dia_Start();
			break;
		case ACTION.WAIT:	// 待機
			Dia_Wait();
			break;
		case ACTION.FLY:	// 飛ばす
			Dia_Fly();
			break;
		case ACTION.END:	// 終了
			Dia_End();
			break;
		}
	}
	
	//---------------------
	// ダイアスタート
	//---------------------
	void Dia_Start () {
		//アクションタイム
		float ACTIONTIME = 0.5f;
		// Example: 0.25 s into the phase, time is 0.5, so alpha is 0.5 and scale is 3.
		float time = (GetNowTime() - actionStartTime) / ACTIONTIME;
		
		float alpha_ = Mathf.Lerp( 0, 1, time );
		float size_ = Mathf.Lerp( 5, 1, time );
		
		obj_DiaHolder.GetComponent<UIWidget>().alpha = alpha_;
		
		obj_DiaHolder.transform.localScale = new Vector3(size_, size_, 1);
		
		// 終了
		if( actionStartTime + ACTIONTIME < GetNowTime() ) {
			
			// Snaps to the final values, because the last interpolated frame can stop short of
			// them.
			obj_DiaHolder.GetComponent<UIWidget>().alpha = 1;
			obj_DiaHolder.transform.localScale = new Vector3(1, 1, 1);
			// 次へ
			SetAction( ACTION.WAIT );
			SetRandomTime();
			diary_DiaBounus.SetDiaBounus( -1 );
		}
	}
	
	//---------------------
	// ダイア待機
	//---------------------
	void Dia_Wait () {
		float nowTime = GetNowTime();
		
		// ランダム揺れ
		if( nowTime > actionRandomTime ) {
			//アクションタイム
			float ACTIONTIME = 0.3f;
			// Runs one full sine cycle over 0.3 s, tilting the icon by up to 10 degrees each way.
			// It then schedules the next wobble 0.5 to 5 s later.
			float time = 360 * ( GetNowTime() - actionRandomTime ) / ACTIONTIME;
			
			float size__ = Mathf.Sin( time * Mathf.Deg2Rad );
			obj_DiaHolder.transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, size__ * 10 ) );
			// 終了
			if( nowTime > actionRandomTime + ACTIONTIME ) {
				SetRandomTime();
			}
		}
		
		//ブラーアニメ
		//アクションタイム
		float ACTIONTIME_ = 1;
		// Runs 90 degrees per second, ping-ponged within 0 to 45. The blur alpha therefore swings
		// between 1 and about 0.71 on a 1 s cycle.
		float time_ = 90 * actionCalcTime / ACTIONTIME_;
		
		time_ = Mathf.PingPong( time_, 45 );
		
		float alpha__ = Mathf.Cos( time_ * Mathf.Deg2Rad );
		
		tex_DiaBlur.alpha = alpha__;
		
	}
	
	//---------------------
	// ダイア飛ぶ
	//---------------------
	void Dia_Fly () {
		// Eases the blur to full opacity, with no fixed end time.
		tex_DiaBlur.alpha = Mathf.Lerp( tex_DiaBlur.alpha, 1, 10 * Time.deltaTime );
		//前回
		if(actionCalcTime < 0.5f) {
			//アクションタイム
			float ACTIONTIME = 0.5f;
			// During the first 0.5 s the icon moves 25 right and 15 up. Its scale swells to 2x at
			// 0.25 s and returns to 1x.
			float time = actionCalcTime / ACTIONTIME;
			
			float size__ = 180 * actionCalcTime / ACTIONTIME;
			size__ = Mathf.Sin( size__ * Mathf.Deg2Rad );
			
			Vector3 plusScr = obj_firstPos + new Vector3( 25, 15, 0 );
			
			gameObject.transform.localPosition = Vector3.Lerp( obj_firstPos, plusScr, time );
			
			obj_DiaHolder.transform.localScale = Vector3.one + new Vector3( 1, 1, 0 ) * size__;
		}
		//後周り
		if(actionCalcTime > 0.5f) {

			if( !particle_Fly.gameObject.activeSelf ) {
				particle_Fly.gameObject.SetActive( true );
			}
			Vector2 size_ = diary_DiaBounus.GetWindowSize();
			// The goal is x 35, 38 units below the top edge. Each frame covers part of the
			// remaining gap, so END starts once the icon is within 10 units.
			Vector3 GoalPos = new Vector3( 35, size_.y/2 - HeaderDiaPos, 0 );
			
			float kyori = Vector3.Distance( transform.localPosition, GoalPos );
			
			if( kyori < 10 ) {
				SetAction(ACTION.END);
			}
			
			transform.localPosition = Vector3.Lerp( transform.localPosition, GoalPos, 8 * Time.deltaTime );
		}
	}
	
	//---------------------
	// ダイア終了
	//---------------------
	void Dia_End () {
		// Grows toward 5x while fading out. Once alpha drops below 0.05 it passes the day and null
		// to the owner, then destroys itself.
		obj_DiaHolder.transform.localScale = Vector3.Lerp( obj_DiaHolder.transform.localScale, Vector3.one * 5, 10 * Time.deltaTime );
		obj_DiaHolder.GetComponent<UIWidget>().alpha = Mathf.Lerp( obj_DiaHolder.GetComponent<UIWidget>().alpha, 0, 10 * Time.deltaTime );
		
		if(obj_DiaHolder.GetComponent<UIWidget>().alpha < 0.05f) {
			diary_DiaBounus.SetDia( day, null );
			Destroy( gameObject );
		}
	}
	
	
	//GET,SET
	public void SetAction( ACTION action_ ) {
		actionStartTime = GetNowTime();
		action = action_;
		switch (action_) {
		case ACTION.NONE:	// ナシ
			break;
		case ACTION.STRAT:	// 開始
			particle_Normal.gameObject.SetActive(true);
			break;
		case ACTION.FLY:	// 飛ばす
			particle_Normal.gameObject.SetActive(false);
			obj_firstPos = transform.localPosition;
			
			break;
		case ACTION.END:	// 終了
			particle_Fly.gameObject.SetActive(false);
			Vector2 size_ = diary_DiaBounus.GetWindowSize();
			Vector3 GoalPos = new Vector3( 35, size_.y/2 - HeaderDiaPos, 0 );
			
			// On entering END the icon jumps exactly to the goal point and returns to normal
			// scale.
			transform.localPosition = GoalPos;
			obj_DiaHolder.transform.localScale = Vector3.one;
			
			break;
		}
	}

	/// <summary>
	/// Next wobble time, at a random delay between 0.5 and 5 seconds from now.
	/// </summary>
	public void SetRandomTime() { actionRandomTime = GetNowTime() + Random.Range( 0.5f, 5 ); }
	public void SetDay( string day_ ) { day = day_; }
}
