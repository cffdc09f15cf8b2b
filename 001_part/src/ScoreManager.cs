/*
 * Displays the score as eight digit sprites that count up toward the real total. AddScore adds to
 * newScore. Each frame, CountUp moves the shown value actionScore toward newScore and ChangeScore
 * writes its digits to the sprites. Small gaps close one point per frame, and larger ones follow a
 * curve timed from the last score change.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {
	/// <summary>
	/// Reassigned by each Awake and cleared in OnDestroy.
	/// </summary>
	public static ScoreManager self;

	public enum Action : int{					// 状態
		NONE = 0,
		NOACTION = 1,							// スコア増減なし
		VIRTICALTURN = 2,						// 縦方向に回転するアクション
		HORIZONTALTURN = 3,						// 横方向に回転するアクション
		BLUR = 4,								// ブラーのアクション
		COUNTUP = 5								// カウントのアクション
	}
	
	public enum SCORE : int{					// スコアの桁
		ONE = 0,								// 1の桁
		TEN,									// 10の桁
		HUNDRED,								// 100の桁
		THOUASND,								// 1000の桁
		TENTHOUSAND,							// 10000の桁
		HUNDREDTHOOUSAND,						// 100000の桁
		ONEMILLION,								// 1000000の桁
		TENMILLION,								// 10000000の桁
		MAX
	}

	private const float 	time 					= 0.2f;			// アクションの時間
	private const float		beatTime 				= (30.0f / 65.0f);
	
	[SerializeField]
	private UISprite sprLblScore;				// ラベルのスプライト
	[SerializeField]
	private UISprite[] sprScore = new UISprite[(int)SCORE.MAX];
	// スコアのスプライト
	
	private float[] actionStartTime 			= new float[(int)SCORE.MAX];	// 各桁が動き出す時間
	
	private float countTime;					// 合わせ用秒
	private float startTime;					// 起動秒(ズレ修正用)
	private float repairTime;					// ズレ修正時間
	private float nowTime;						// 現在起動している秒
	private float initTime;						// 現在の秒(リセット含む)
	
	private int newScore;						// 更新後のスコア
	private int oldScore;						// 更新前のスコア
	
	/// <summary>
	/// actionOldScore is the newScore seen last frame, used to detect a change and restart the
	/// curve timer.
	/// </summary>
	private int	actionScore;					// アクションで表示しているスコア
	private int actionOldScore;					// 直前でアクションしていたスコア
	
	[SerializeField]
	private bool debug_F;						// デバッグフラグ
	
	private float actionStartTime_count;		// カウントのアニメーション開始時間
	
	void Awake(){								// 初期化
		self = this.gameObject.GetComponent< ScoreManager >();
	}

	// Use this for initialization
	void Start () {
		countTime = Time.time;
		startTime = Time.time;
		nowTime = Time.time;
		initTime = Time.time;
		repairTime = 0;
		
		newScore = 0;
		oldScore = 0;
		
		actionScore = 0;
		actionOldScore = 0;

		actionStartTime_count	= 0;
		
		// Lays out seven digit sprites 40 units apart, with 10 extra units after the first and
		// fourth slots. Example: i = 0 places sprScore[6] at x = −70, i = 1 places sprScore[5] at
		// −20, and i = 6 places sprScore[0] at 190.
		float baseX		= 0;
		
		for( int i = 0; i < (int)SCORE.MAX - 1; i++ ){
			if( i == 1 ){
				baseX += 10.0f;
			}
			if( i == 4 ){
				baseX += 10.0f;
			}
			
			actionStartTime[ i ]	= nowTime;
			
			// Index MAX-2-i puts higher digits on the left, so the ones digit ends up rightmost.
			sprScore[ (int)SCORE.MAX - 2 - i ].transform.localPosition = new Vector3( -70f + i * 40.0f + baseX, 0, 0 );
		}
	}
	
	// Update is called once per frame
	void Update () {
		// nowTime is seconds since Start, and the beat clock below carries overshoot in repairTime
		// like the other beat counters.
		nowTime		= Time.time - initTime;
		countTime	= Time.time - startTime + repairTime;
		if( countTime >= beatTime ){
			startTime	= Time.time;
			repairTime	= countTime - beatTime;
			countTime	= Time.time - startTime + repairTime;
		}
		
		if( newScore != oldScore ){								// スコアが更新されたら
			SetScore();
		}
		CountUp();
	}
	
	void OnDestroy(){
		self = null;
		Destroy( this.gameObject );
	}
	
	private void SetScore(){
		// oldScore catches up at once, so this runs once per change of newScore.
		oldScore = newScore;
		
		int co1 = 1;
		for( int i = 0; i < (int)SCORE.MAX; i++ ){
			int newNum = ( newScore / co1 ) % 10;
			int oldNum = ( oldScore / co1 ) % 10;
			
			if( newNum != oldNum ){
				actionStartTime[ i ]	= nowTime;
				actionStartTime_count	= nowTime;
			}
			
			co1 *= 10;
		}
	}
	
	private void CountUp(){												// カウントアクション
		if( newScore != actionOldScore ){								// スコアが変わっていたら
			actionOldScore						= newScore;					// スコアをセットする
			actionStartTime_count				= nowTime;					// 時間をセットする
		}
		
		// Caught up, so the curve timer is cleared.
		if( newScore == actionScore ){									// スコアが等しかったら
			actionStartTime_count	= 0;											// カウントアクション時間をリセットする
		} else {														// 等しくなかったら
			float score_difference	= (float)( newScore - actionScore );
			
			// Gaps under 10 close by one point per frame.
			if( score_difference < 10 ){
				actionScore++;
			} else {
				// The curve starts a quarter of the way from actionScore to newScore and ends at
				// newScore. Because the control point shares the end's x, x reduces to u⁴·start +
				// (1 − u⁴)·newScore. Example: actionScore 0, newScore 100, 0.5 s after the change
				// gives u⁴ = 0.0625 and x ≈ 95.3, ceiling 96. Min keeps the value from passing
				// newScore.
				Vector2 target_value	= CalcCurve( new Vector2( actionScore + ( ( newScore - actionScore ) / 4f ), actionScore + ( ( newScore - actionScore ) / 4f ) ), new Vector2( newScore, newScore ), ( nowTime - actionStartTime_count ) );
				actionScore 			= Mathf.CeilToInt( Mathf.Min( newScore, target_value.x ) );
			}
			
			ChangeScore();
		}
	}
	
	private void ChangeScore(){
		string		scoreStr	= "ui_number_b_";
		
		int co1	= 1;
		int i	= 0;
		
		// Sprite i shows digit i counted from the ones place, so only the lowest eight digits of
		// actionScore appear.
		for( i = 0; i < (int)SCORE.MAX; i++ ){
			int num		= ( actionScore / co1 ) % 10;
			
			sprScore[ i ].spriteName = scoreStr + num;
			
			co1		*= 10;
		}
	}
	
	public void AddScore( int score_ ){								// スコアを増やす
		newScore	+= score_;
	}
	
	public int GetScore(){											// スコアをゲットする
		return newScore;
	}
	
	/// <summary>
	/// Quartic Bézier from firstPos to targetPos with all three inner control points at
	/// (targetPos.x, firstPos.y). time is seconds and is not clamped.
	/// </summary>
	private Vector2 CalcCurve( Vector2 firstPos,Vector3 targetPos,float time){										// 2次元ベクトルのベジエ曲線
		Vector2 controlPoint = new Vector2(targetPos.x,firstPos.y);
		
		float u = 1 - time;
		
		float X = Mathf.Pow(u,4) * firstPos.x + 4 * Mathf.Pow(u,3) * time * controlPoint.x + 6 * Mathf.Pow(u,2) * Mathf.Pow(time,2) * controlPoint.x + 4 * u * Mathf.Pow(time,3) * controlPoint.x + Mathf.Pow(time,4) * targetPos.x;
		
		float Y = Mathf.Pow(u,4) * firstPos.y + 4 * Mathf.Pow(u,3) * time * controlPoint.y + 6 * Mathf.Pow(u,2) * Mathf.Pow(time,2) * controlPoint.y + 4 * u * Mathf.Pow(time,3) * controlPoint.y + Mathf.Pow(time,4) * targetPos.y;
		
		Vector2 C = new Vector2(X,Y);
		
		//四次ベジエ曲線2点指定
		return C;
	}
}
