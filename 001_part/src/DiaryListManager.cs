/*
 * Builds and animates a scrolling list of day rows for one month inside an NGUI scroll view. Init
 * must run first: it sizes the clip panel from the window height and stores the start positions of
 * the list and the back button. UpdataListData creates up to 31 rows from a prefab on its first
 * call and reuses them afterwards. It stacks the rows by their heights, hides days past the
 * month's length and records the last visible row. MoveList is driven with elapsed time to scroll
 * to a chosen day and slide the list and back button in, or with -1 to fade everything out.
 */
using UnityEngine;

public class DiaryListManager : MonoBehaviour {
	/// <summary>
	/// Row pool size. Every month reuses all 31 rows, and rows past the month's day count stay
	/// hidden.
	/// </summary>
	private const int day_MAX = 31;
	//スクロールビューのリストの位置決め汎用定数
	private const float listUPSize = 177f;
	private const float headerSize = 115f;

	private PnlDiaryControl diary_Contorl;
	private GameObject[] obj_List = new GameObject[day_MAX];
	[SerializeField]private UIScrollView scrollView;
	private float StartY = 400f;
	private bool enable;
	[SerializeField] private GameObject res_Obj;

	private Vector3 startListPos;
	[SerializeField] private string listManagerDay;	// どの月の一覧か
	//戻るボタン
	[SerializeField] private UIPanel PnlBackButton;	// 戻るボタンパネル
	private float alphaBackButton;	// 戻るボタンの表示
	private Vector3 startBackButton;	// 初期位置
	private Vector3 endBackButton;	// 終了位置

	[SerializeField] private UISprite sprScrollBar;	// 金スクロールバー
	private float allSizeY;	// 全体の大きさ
	private float scrollSizeY;	// スクロールの大きさ
	private float lastLength;
	private int dayCount;

	//------------------------------------
	// イニシャル
	// @param diary_Contorl_		ダイアリーの親スクリプト
	//------------------------------------
	
	public void Init (PnlDiaryControl diary_Contorl_) {
		//ダイアリーの取得
		diary_Contorl = diary_Contorl_;

		//ウィンド幅に合わせてスクロールビューの大きさを調整する
		scrollView.gameObject.GetComponent<UIPanel>().SetRect(0, 0, 640, diary_Contorl.GetWindowSize().y-127-(headerSize)-50);

		//基本データの初期化
		startListPos = gameObject.transform.localPosition;
		enable = false;

		// The back button starts invisible and is faded in only by MoveList.
		PnlBackButton.alpha = 0;

		//スクロール画像の表示
		scrollSizeY = scrollView.gameObject.GetComponent<UIPanel>().height;

		// MoveList lerps the back button from this position to a point 20 units to the right.
		startBackButton = PnlBackButton.transform.localPosition;
		endBackButton = PnlBackButton.transform.localPosition + new Vector3( 20, 0, 0 );
	}
	
	void OnDestroy() {
		Destroy( gameObject );
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float listYPos = Mathf.Abs( scrollView.transform.localPosition.y );
	}

	//--------------------------
	// リストデータの更新
	// @param nextWeekly_		次の情報
	// @param bounus_			同じ月でも更新する
	//--------------------------
	public void UpdataListData( string nextWeekly_, bool bounus_ = false ) {
		// Compares the shown month with the requested one. When rows already exist, the months
		// match and bounus_ is false, the method returns without changing anything.
		int now_ = diary_Contorl.GetConvert_Int( PnlDiaryControl.CALENDAR.MONTH, listManagerDay );
		int next_ = diary_Contorl.GetConvert_Int( PnlDiaryControl.CALENDAR.MONTH, nextWeekly_ );

		DiaryListManager diary_List = GetComponent<DiaryListManager>();

		// Rows with index dayMax or higher are hidden, so a 30-day month hides only obj_List[30].
		int dayMax = diary_Contorl.GetMonthDay( nextWeekly_ );
		float listSizeY = 0;
		// Each row sits below the summed heights of the rows above it. With StartY 400 and
		// 100-high rows, day 1 is at y 400, day 2 at 300 and day 3 at 200.
		for( int i = 0; i < day_MAX; ++i ) {
			if( obj_List[i] == null ) {
				obj_List[i] = NGUITools.AddChild( scrollView.gameObject, res_Obj );
				obj_List[i].transform.localPosition = new Vector3( 0, -listSizeY + StartY, 0 );
				obj_List[i].SetActive(true);
				// The row key is the year followed by the month and the day, each padded to two
				// digits.
				string equation = diary_Contorl.GetConvert_Int( PnlDiaryControl.CALENDAR.YEAR, nextWeekly_ ).ToString() + next_.ToString("D2") + (i+1).ToString("D2");
				obj_List[i].GetComponent<DiaryListBase>().SetListDay( equation );

				obj_List[i].GetComponent<DiaryListBase>().Init( diary_Contorl, diary_List );
				listSizeY += obj_List[i].GetComponent<DiaryListBase>().GetWgtSize_Y();
				if( i >= dayMax ) {
					obj_List[i].SetActive(false);
				}
				else {
					// Each visible row overwrites these, so they end up describing the last
					// visible day: its distance below the origin, its height and its index.
					allSizeY = -obj_List[i].transform.localPosition.y;
					lastLength = obj_List[i].GetComponent<DiaryListBase>().GetWgtSize_Y();
					dayCount = i;
				}
			}
			else {
				if( ! bounus_ && (now_ == next_) ) {
					return;
				}
				// listManagerDay is assigned only on this reuse path, and only after the
				// same-month check has passed.
				listManagerDay = nextWeekly_;
				string equation = diary_Contorl.GetConvert_Int( PnlDiaryControl.CALENDAR.YEAR, nextWeekly_ ).ToString() + next_.ToString("D2") + (i+1).ToString("D2");
				obj_List[i].GetComponent<DiaryListBase>().SetListDay( equation );

				obj_List[i].GetComponent<DiaryListBase>().Init( diary_Contorl, diary_List );
				obj_List[i].SetActive(true);
				//継承
				obj_List[i].transform.parent = scrollView.gameObject.transform;
				obj_List[i].transform.localPosition = new Vector3( 0, -listSizeY + StartY, 0 );
				obj_List[i].transform.localScale = Vector3.one;
				listSizeY += obj_List[i].GetComponent<DiaryListBase>().GetWgtSize_Y();
				if( i >= dayMax ) {
					obj_List[i].SetActive(false);
				}
				else {
					allSizeY = -obj_List[i].transform.localPosition.y;
					lastLength = obj_List[i].GetComponent<DiaryListBase>().GetWgtSize_Y();
					dayCount = i;
				}
			}
		}
	}

	/// <summary>
	/// Re-initialises a single row. listBaseDay_ is 1-based, so day 1 refreshes obj_List[0].
	/// </summary>
	public void UpdataListData( int listBaseDay_ ) {
		DiaryListManager diary_List = GetComponent<DiaryListManager>();
		obj_List[listBaseDay_-1].GetComponent<DiaryListBase>().Init( diary_Contorl, diary_List );
	}
	
	
	//--------------------------
	// リスト移動
	// @param day_				移動の対象
	// @param actionTime_		アクション時間
	// @param end_				終了時の処理
	//--------------------------

	public void MoveList( int day_ = -1, float actionTime_ = 0, bool end_ = false ) {
		//アクションタイム
		float TIME = 0.5f;
		float time = actionTime_ / TIME;

		float plusPos = listUPSize;
		float backScreenSize = diary_Contorl.GetWindowSize().y;
		float matchBoxY = scrollView.panel.GetViewSize().y;

		// Lifts the list by listUPSize, less half the gap between the window and the scroll view.
		// With a 1136 window and a 700 view this is 177 - 218 = -41, so the list ends at y 41.
		plusPos = listUPSize - (backScreenSize-matchBoxY)/2;

		Vector3 startListPos__ = new Vector3( 0, -plusPos, 0 );

		Vector3 endBackButton_ = endBackButton;

		
		float alpha_ = 1;
		float alphaBack_ = 1;

		switch (day_) {
		case -1:
			float ENDTIME_ = 0.1f;
			// Fades the list and the back button to zero over 0.1 s. On the end_ call it also
			// resets the drag, clears enable and deactivates the list.
			float time_ = Mathf.Max( 0, (actionTime_)/ENDTIME_ );
			alpha_ = Mathf.Lerp( 1, 0, time_ );
			alphaBack_ = Mathf.Lerp( 1, 0, time_ );
			if( end_ ) {
				scrollView.SetDragAmount( 0.5f, 0, false );
				enable = false;
				gameObject.SetActive( false );
			}
			break;
		default:
			enable = true;
			// Converts the 1-based day to an index, sending 0 and negative values to the first
			// row.
			day_ = (day_-1) < 0 ? 0 : (day_-1);
			float plusListPosY = obj_List[day_].transform.localPosition.y - StartY;
			// Clamps the scroll so it cannot pass the last visible day. With allSizeY 2800, a view
			// height of 700 and a last row height of 100, the limit is -(2800 - 350 + 50) = -2500.
			if( plusListPosY < -( Mathf.Abs( allSizeY )-scrollSizeY/2+lastLength/2 ) ) {
				plusListPosY = -( Mathf.Abs( allSizeY )-scrollSizeY/2+lastLength/2 );
			}
			Vector2 plus_2 = new Vector2( 0, plusListPosY );
			Vector3 plus_3 = new Vector3( 0, -plusListPosY, 0 );
			// Sets the clip offset and the view position to opposite values, so the clipping
			// window stays in place while the content shifts.
			scrollView.GetComponent<UIPanel>().clipOffset = plus_2;
			scrollView.transform.localPosition = plus_3;

			// リスト
			float nowActionTime = Mathf.Max( 0, actionTime_ / 0.3f );
			// The list slides in over the first 0.3 s. The back button slides and fades in over
			// the next 0.2 s. Lerp clamps its input, so every value holds its endpoint once 0.5 s
			// has passed.
			float nowActionTime2 = Mathf.Max( 0, (actionTime_-0.3f) / 0.2f );
			startListPos__ = Vector3.Lerp( startListPos, startListPos__, nowActionTime );

			// 戻るボタン
			endBackButton_ = Vector3.Lerp( startBackButton, endBackButton_, nowActionTime2 );

			alphaBack_ = Mathf.Lerp( 0, 1, nowActionTime2 );

			break;
		}

		// These are applied on every call, and on the -1 path the positions are the fixed end
		// values.
		transform.localPosition = startListPos__;
		GetComponent<UIPanel>().alpha = alpha_;
		PnlBackButton.transform.localPosition = endBackButton_;
		PnlBackButton.alpha = alphaBack_;
	}

	//-----------------------
	// 閉じるボタン
	//-----------------------

	public void OnClick_BackButton() {
		Debug.Log("OnClick_Diary_0");
		//ボタン使用中
		if( diary_Contorl.GetAction_Flag() ) {
			return;
		}
		

		Debug.Log("OnClick_Diary_1");
		if( BtnManager.self.GetUsedBtn() ) {
			return;
		}
		Debug.Log("OnClick_Diary_2");


		BtnManager.self.SetUsedBtn( true );
		
		diary_Contorl.SetList( null );

		BtnManager.self.SetUsedBtn( false );
	}


	//GET,SET
	public void SetLitManagerDay( string listManagerDay_ ) { listManagerDay = listManagerDay_; }
	//カレンダー計算
	public int GetCalcWeek( int month_, int day_ ) { return diary_Contorl.GetCalcDayOfTheWeek( GetYear(), month_, day_ ); }
	//年
	public int GetYear() {
		return diary_Contorl.GetConvert_Int( PnlDiaryControl.CALENDAR.YEAR, listManagerDay );
	}
	//日
	public int GetDay() {
		return diary_Contorl.GetConvert_Int( PnlDiaryControl.CALENDAR.DAY, listManagerDay );
	}
	//月
	public int GetMonth() {
		return diary_Contorl.GetConvert_Int( PnlDiaryControl.CALENDAR.MONTH, listManagerDay );	
	}

	public UIScrollView GetScrollView() { return scrollView; }

	/// <summary>
	/// Becomes true once MoveList targets a day, and false after the closing call.
	/// </summary>
	public bool GetListEnable() { return enable; }
}
