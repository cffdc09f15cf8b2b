/*
 * Base for tap effects: it stores the judge and lane of a hit, tracks the time and beats since the
 * effect started, and computes positions on a quadratic Bézier curve. Subclasses call _Start once
 * and _Update each frame, and GetNowTime and GetBeatCount expose the results. SetTargetPos has to
 * come before CalcCurve because the curve ends at targetPos.
 */
using UnityEngine;

public class EffectBase : MonoBehaviour {
	
	protected enum Judge : int{			//判定
		TAP_PERFECT = 0,
		TAP_GOOD = 1,
		TAP_BAD = 2,
		TAP_MISS = 3,
	}
	
	protected enum Lane : int{			// レーン判定
		TAP_TOP = 0,
		TAP_CENTER = 1,
		TAP_DOWN = 2,
	}
	
	[SerializeField]
	protected UITexture				texTapEffect;
	[SerializeField]
	protected UILabel				lblTapEffect;
	
	[SerializeField]
	protected const float			destroyTime		= 1f;			// 演出を削除する時間
	
	private const float				beatTime		= ( 30.0f / 65.0f );
	
	private Vector3					firstPos;						// はじめの座標
	private Vector3					targetPos;						// 移動する座標
	
	private float					startTime;
	private float					initTime;
	private float					repairTime;						// ズレ修正時間
	
	private float					nowTime;						// アクションごとの時間
	
	private float 					countTime;						// 合わせ用秒
	
	private int 					judge;							// 判定情報
	private int						lane;							// レーン判定
	private bool					fever;							// フィーバー中か
	
	private int						beat;
	
	// Use this for initialization
	
	public void _Init( int judge_ = 0, int lane_ = 0, bool fever_ = false ){
		// judge_ and lane_ are stored as ints matching the Judge and Lane enums.
		judge	= judge_;
		lane	= lane_;
	}
	
	/// <summary>
	/// Resets the clocks and remembers the starting local position, then runs one _Update so the
	/// time values are current on the first frame.
	/// </summary>
	protected void _Start () {
		startTime	= Time.time;
		initTime	= Time.time;
		nowTime		= Time.time;
		repairTime	= 0;
		countTime	= 0.0f;
		beat		= 0;
		
		firstPos	= gameObject.transform.localPosition;
		_Update();
	}
	
	/// <summary>
	/// nowTime is seconds since _Start. beat counts how many 30/65 s beats have passed, with
	/// overshoot carried in repairTime so the beats do not drift.
	/// </summary>
	protected void _Update(){
		nowTime	= Time.time - initTime;
		countTime	= Time.time - startTime + repairTime;
		if( countTime >= GetBeatTime() ){
			startTime	= Time.time;
			repairTime	= countTime - GetBeatTime();
			countTime	= Time.time - startTime + repairTime;
			beat++;
		}
	}
	
	/// <summary>
	/// Evaluates (1−t)²·P0 + 2(1−t)t·P1 + t²·P2 with P0 at the origin, P1 = endPos as the control
	/// point and P2 = targetPos. Example: t = 0.5 gives 0.25·P0 + 0.5·endPos + 0.25·targetPos. time
	/// is not clamped.
	/// </summary>
	protected Vector2 CalcCurve(Vector2 endPos,float time){									// 2次元ベクトルの二次の定率ベジエ曲線
		Vector3 startPos = Vector3.zero;
		
		float X = ( 1 - time ) * ( 1 - time ) * startPos.x + 2 * ( 1 - time ) * time * endPos.x + time * time * targetPos.x;
		float Y = ( 1 - time ) * ( 1 - time ) * startPos.y + 2 * ( 1 - time ) * time * endPos.y + time * time * targetPos.y;
		
		Vector2 C = new Vector2(X,Y);
		
		return C;
	}
	
	/// <summary>
	/// Same curve, but with startPos as P0 instead of the origin.
	/// </summary>
	protected Vector2 CalcCurve(Vector2 startPos,Vector2 endPos,float time){									// 2次元ベクトルの二次の定率ベジエ曲線
		Vector3 controlPoint = new Vector3(startPos.x,startPos.y,0f);
		
		float X = ( 1 - time ) * ( 1 - time ) * controlPoint.x + 2 * ( 1 - time ) * time * endPos.x + time * time * targetPos.x;
		float Y = ( 1 - time ) * ( 1 - time ) * controlPoint.y + 2 * ( 1 - time ) * time * endPos.y + time * time * targetPos.y;
		
		Vector2 C = new Vector2(X,Y);
		
		return C;
	}
	
	public void SetTargetPos( Vector3 target ){												//　移動先座標をセットする
		targetPos = target;
	}
	
	public int GetJudge(){
		return judge;
	}
	
	public int GetLane(){
		return lane;
	}
	
	public float GetNowTime(){
		return nowTime;
	}
	
	public float GetBeatTime(){
		return beatTime;
	}
	
	public int GetBeatCount(){
		return beat;
	}
	
	public Vector3 GetStartPos(){
		return firstPos;
	}
}
