/*
 * Builds and refreshes a six-week, 42-cell calendar page for the month held in managerDay. Init
 * stores the control and gives only the manager whose number matches GetManagerCenter(0) its
 * starting slide-in pose. CreateCalendar then sets the header sprites, clones one DiaryBlockBase
 * prefab per cell under the six week holders and gives each cell a date. SetManagerDay should run
 * before Init, because every date is derived from managerDay. UpdataManager, UpdataEvent and
 * UpdataBlockBase later reuse the cells kept in Obj_Block, and MoveManager poses the header, grid,
 * label and ribbon for a given time value.
 */
using UnityEngine;


public class DiaryBlockManager : MonoBehaviour
{
    // ボタンの初期位置
	private const float diaryBlock_StartX = 270f;
	private const float diaryBlock_StartY = 290f;
    // ボタンのサイズ
	private const float diaryBlockSize_X = 90;
	private const float diaryBlockSize_Y = 125;
	// 一週間の日数
	private const int dayMax = 7;
	// 最大週数
	private const int weekMax = 6;

	/// <summary>
	/// CalcDayOfTheWeek stores its result here by cast. The formula yields 0 for Sunday through 6
	/// for Saturday, so a Sunday start is held as the plain value 0 and is tested as an int rather
	/// than by member.
	/// </summary>
	private enum WEEK
	{
		MONDAY			= 1,
		TUESDAY,
		WEDNESDAY,
		THURSDAY,
		FRIDAY,
		SATAURDAY,
		SUNDAY,
	};

	/// <summary>
	/// Animation modes for MoveManager: IN slides the header and week grid into place, LIST_UP
	/// moves toward the list layout, and LIST_DOWN moves back from it.
	/// </summary>
	public enum MOVE
	{
		IN,
		LIST_UP,
		LIST_DOWN,
	};
	// Diaryコントロールの参照
	[SerializeField]
	private PnlDiaryControl diary_Control;
	// 月のUIの表示を管理
	[SerializeField]
	private UISprite sprMonth;
	// 年のUIの表示を管理
	[SerializeField]
	private UISprite sprYear;
	// 月のUIの表示を管理(英語)
	[SerializeField]
	private UISprite sprMonth_Eng;
	// リボン
	[SerializeField]
	private UISprite sprRiboon;
	[SerializeField]
	private UIWidget wgtWeekHeader;
	[SerializeField]
	private UIWidget wgtWeekHolder;

/// <summary>
/// Prefab loaded from Resources in CreateCalendar and cloned once per calendar cell.
/// </summary>
private GameObject Obj_BlockBase;
	// 週の情報を格納するワークエリア
	[SerializeField]
	private GameObject[] wgt_WeekHolders = new GameObject[6];
	// カレンダーのボタンを見たす
	private GameObject[] Obj_Block = new GameObject[42];
	// 月の1日目が何曜日から始まるか
	[SerializeField]
	private WEEK month_firstWeek;	
	// UI全体を管理するオブジェクトの元
	[SerializeField]
	private UIScrollView	scrollView;
	
	// UIのフレーム
	[SerializeField]
	private GameObject	wgtRibbon;
	[SerializeField]
	private GameObject	wgtLabel;
	[SerializeField]
	private UISprite	sprWeekLine;

	// 生成番号
	private int	createNum;
	// データ
	private string managerDay;
	// ダイヤボーナス
	private int		diaBounusCount;
	// ダイヤボーナス
	private bool	diaBounusFlag;
	
	//==============================
	// 初期化処理
	//==============================
	public void Init(PnlDiaryControl diary_Control_, int createNum_)
	{
		//　コントロールの反映
		diary_Control = diary_Control_;
		
		// Kept so the manager can compare itself with the centre index; only that manager gets the
		// starting pose below.
		createNum = createNum_;
		// 中心マネージャーだけ完璧に初期化する
		if(createNum == diary_Control.GetManagerCenter(0))
		{
			// The pose matches MoveManager(MOVE.IN) at time 0: the header is shifted 50 right and
			// invisible, and the week holder is pushed down by the full window height, so the
			// first IN frame starts without a jump.
			Vector3 posWeekHeader = new Vector3(50f, 0, 0);
			Vector3 posWeekHolder = new Vector3(0, -diary_Control.GetWindowSize().y, 0);
			wgtWeekHeader.alpha = 0;
			wgtWeekHeader.gameObject.transform.localPosition = posWeekHeader;
			wgtWeekHolder.gameObject.transform.localPosition = posWeekHolder;
		}
		// カレンダーを生成する
		CreateCalendar();
	}
	//==============================
	// とりあえずの確認用関数
	//==============================
	void Start () 
	{
	}

	void Update () 
	{
	}
	//==============================
	// 破棄してきに呼ばれる
	//==============================
	void OnDestroy()
	{
		Destroy(this.gameObject);
	}
	//==============================
	// カレンダーを作る
	//==============================
	private void CreateCalendar()
	{
		// 月の一日目の曜日を解析
		CalcDayOfTheWeek();
		// 表示を月に合わせて設定
		ChangeSprite();
		// The scroll view is taken from the parent object, so the manager must already sit under
		// an object carrying UIScrollView when Init runs; every cell receives this reference.
		Obj_BlockBase = Resources.Load("Prefabs/SceneMenu/Diary/DiaryBlockBase") as GameObject;
		scrollView = this.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>();

		// 6週分のオブジェクトを出す
		const int createDayNum = dayMax * weekMax;

		// The neighbouring months come from GetManagerDay with -1 and +1. Their year and month are
		// kept so the leading and trailing cells can roll into them, including across a year
		// boundary.
		string day_m	= diary_Control.GetManagerDay(-1, managerDay);
		string day_p	= diary_Control.GetManagerDay(1, managerDay);
		string day_org	= managerDay;

		int year_m	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR, day_m);
		int year_p	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR, day_p);
		int year_o	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR, day_org);

		int month_m	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, day_m);
		int month_p	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, day_p);
		int month_o	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, day_org);

		int year_temp = 0;
		int month_temp = 0;
		int day_temp = 0;

		// 月の一日目が日曜でないなら前月を作る必要がある
		if( (int)month_firstWeek != 0 )
		{
			year_temp	= year_m;
			month_temp	= month_m;
			// Leading cells count back from the end of the previous month. Example: with first
			// weekday 3 and GetAfterMonthDay returning 31, day_temp starts at 29, so cells 0 to 2
			// get 29, 30 and 31, and cell 3 gets day 1.
			day_temp	= diary_Control.GetAfterMonthDay(managerDay) - (int)month_firstWeek + 1; // 前月の最後にこれが存在していることを知っている
		}
		else
		{
			year_temp	= year_o;
			month_temp	= month_o;
			day_temp	= 1;
		}
		// Each index maps to column i % 7 and row i / 7. For i = 9 that is column 2, row 1, which
		// gives x = -270 + 90*2 = -90 and y = 290 - 125 = 165.
		for( int i = 0 ; i < createDayNum ; i ++ )
		{
			string day							= string.Empty;
			// 曜日の列と週の行
			int day_of_the_month				= i % dayMax;
			int week_num						= i / dayMax;
			float x								= diaryBlock_StartX * -1 + diaryBlockSize_X * day_of_the_month;
			float y								= diaryBlock_StartY - diaryBlockSize_Y * week_num;

			Vector3 posWeek						= new Vector3(0 , y , 0);
			Vector3 pos							= new Vector3(x , 0 , 0);

			GameObject newDia					= Instantiate(Obj_BlockBase) as GameObject;
			newDia.gameObject.transform.parent	= wgt_WeekHolders[week_num].transform;
			newDia.gameObject.transform.localScale	= Vector3.one;
			newDia.gameObject.transform.localPosition	= pos;
			newDia.name							= "week_" + week_num + "::day_" + day_of_the_month;
			// The row height is applied to the week holder, not the cell. It is rewritten with the
			// same value on each of that row's seven iterations.
			wgt_WeekHolders[week_num].transform.localPosition = posWeek;

			// Weekday of the date being written; it is passed to the cell's Init together with the
			// cell index.
			int dayBukuro						= diary_Control.GetCalcDayOfTheWeek(year_temp,month_temp,day_temp);
			// Dates are encoded as the year followed by a two-digit month and day, so 2024, 3, 5
			// becomes "20240305".
			day  = year_temp.ToString()+ month_temp.ToString("D2") + day_temp.ToString("D2");

			// 日付の設定
			newDia.GetComponent<DiaryBlockBase>().SetBlockDay (day);
			newDia.GetComponent<DiaryBlockBase>().Init(diary_Control, this.GetComponent<DiaryBlockManager>(), scrollView, dayBukuro, i);

			// Rollover compares only month numbers. Once day_temp passes the previous month's
			// length, it jumps to day 1 of the managed month; past the managed month's length, it
			// jumps to day 1 of the next month. Next-month days then keep counting up until all 42
			// cells are filled.
			day_temp ++;
			if(month_temp == month_m)
			{
				if(diary_Control.GetAfterMonthDay(managerDay) < day_temp)
				{
					year_temp	= year_o;
					month_temp	= month_o;
					day_temp	= 1;
				}
			}
			else if(month_temp == month_o)
			{
				if(diary_Control.GetMonthDay(managerDay) < day_temp)
				{
					year_temp	= year_p;
					month_temp	= month_p;
					day_temp	= 1;
				}
			}		
			// Cells are kept by index so later refreshes reuse them instead of instantiating
			// again.
			Obj_Block[i] = newDia;
		}
	}
	//==============================
	// 表示を月に合わせて切り替える
	//==============================
	private void ChangeSprite()
	{
		// 年月の切り替え
		sprYear.spriteName		= "02_Yea_" + diary_Control.GetConvert_Str(PnlDiaryControl.CALENDAR.YEAR , managerDay);
		sprMonth_Eng.spriteName	= "03_months" + diary_Control.GetConvert_Str(PnlDiaryControl.CALENDAR.MONTH , managerDay);
		sprMonth.spriteName		= "04_monthly_number" + diary_Control.GetConvert_Str(PnlDiaryControl.CALENDAR.MONTH , managerDay);

		// The ribbon frame cycles through four sprites by month. Month 5 gives 5 % 4 + 1 = 2, so
		// "05_Ribbon02" is chosen at the end of this method.
		int fram		= (diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH , managerDay) % 4) + 1;
		int nowMonth	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH , diary_Control.GetTrueDay());
		int managerMonth = diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH , managerDay);
		
		// The weekday line shows only when today's month, read from GetTrueDay, equals the managed
		// month; the years are not compared.
		if(nowMonth == managerMonth)
		{
			sprWeekLine.gameObject.SetActive(true);

			float lineY		= 355;	// 2週分ずれた座標
			float lineX		= 273;
			float lineFram	= 91;	// 曜日ごとのずれ

			int dayOfWeek	= diary_Control.GetCalcDayOfTheWeek() ;
			// The line sits over today's weekday column: x = dayOfWeek * 91 - 273, so Sunday (0)
			// lands at -273 and Saturday (6) at 273.
			Vector3 pos		= new Vector3(dayOfWeek * lineFram - lineX , lineY, 0);

			Color baseColor_ = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.WEEKDAY);
			// Day 6 takes the Saturday colour and day 0 the Sunday colour; every other day keeps
			// the weekday colour.
			switch(dayOfWeek)
			{
				case 6:
					baseColor_ = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.SATURDAY);
					break;
				case 0:
					baseColor_ = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.SUNDAY);
					break;
			}
			sprWeekLine.color = baseColor_;
			sprWeekLine.transform.localPosition = pos;
		}
		else
		{
			sprWeekLine.gameObject.SetActive(false);
		}

		sprRiboon.spriteName	= "05_Ribbon" + fram.ToString("D2");
	}

	//==============================
	// 月の一日目が何曜日か計算
	//==============================
	private int CalcDayOfTheWeek()
	{
		// Reads the year, month and day from managerDay. The result is the month's first weekday
		// only when managerDay holds day 1.
		int calcMonth   = diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH , managerDay);
		int calcYear    = diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR , managerDay);
		int calcDay     = diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.DAY , managerDay);
		// January and February count as months 13 and 14 of the previous year, as the formula
		// below requires.
		if( calcMonth <= 2)
		{
			calcYear--; 
			calcMonth += 12; 
		}
		// Gives 0 for Sunday up to 6 for Saturday. Example for 2024-01-01: year 2023 and month 13
		// give 2023 + 505 - 20 + 5 + 35 + 1 = 2549, and 2549 % 7 = 1, which is Monday.
		int total_num	= calcYear + calcYear / 4 - calcYear / 100 + calcYear / 400 + (13 * calcMonth + 8) / 5 + calcDay; 
		int weekOfDay	= total_num % 7;
		month_firstWeek = (WEEK)weekOfDay;
		return	weekOfDay;
	}
	//==============================
	// カレンダーのデータを更新する
	//==============================
	public void UpdataManager()
	{
		// 月の一日目の曜日を解析
		CalcDayOfTheWeek();
		// 表示を月に合わせて設定
		ChangeSprite();

		// Follows the same date walk as CreateCalendar but writes into the existing cells from
		// Obj_Block, so CreateCalendar must have run first. It also refreshes the header and
		// scroll view for the current managerDay.
		scrollView = this.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>();

		// 6週分のオブジェクトを出す
		const int createDayNum = dayMax * weekMax;

		string day_m	= diary_Control.GetManagerDay(-1, managerDay);
		string day_p	= diary_Control.GetManagerDay(1, managerDay);
		string day_org	= managerDay;

		int year_m	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR, day_m);
		int year_p	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR, day_p);
		int year_o	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR, day_org);

		int month_m	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, day_m);
		int month_p	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, day_p);
		int month_o	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, day_org);

		int year_temp = 0;
		int month_temp = 0;
		int day_temp = 0;

		// 月の一日目が日曜でないなら前月を作る必要がある
		if( (int)month_firstWeek != 0 )
		{
			year_temp	= year_m;
			month_temp	= month_m;
			day_temp	= diary_Control.GetAfterMonthDay(managerDay) - (int)month_firstWeek + 1; // 前月の最後にこれが存在していることを知っている
		}
		else
		{
			year_temp	= year_o;
			month_temp	= month_o;
			day_temp	= 1;
		}
		for( int i = 0 ; i < createDayNum ; i ++ )
		{
			string day							= string.Empty;
			// 曜日の列と週の行
			int day_of_the_month				= i % dayMax;
			int week_num						= i / dayMax;
			float x								= diaryBlock_StartX * -1 + diaryBlockSize_X * day_of_the_month;
			float y								= diaryBlock_StartY - diaryBlockSize_Y * week_num;

			Vector3 posWeek						= new Vector3(0 , y , 0);
			Vector3 pos							= new Vector3(x , 0 , 0);

			GameObject newDia					= Obj_Block[i];

			int dayBukuro						= diary_Control.GetCalcDayOfTheWeek(year_temp,month_temp,day_temp);
			day  = year_temp.ToString()+ month_temp.ToString("D2") + day_temp.ToString("D2");

			// 日付の設定
			newDia.GetComponent<DiaryBlockBase>().SetBlockDay (day);
			newDia.GetComponent<DiaryBlockBase>().Init(diary_Control, this.GetComponent<DiaryBlockManager>(), scrollView, dayBukuro, i);

			day_temp ++;
			if(month_temp == month_m)
			{
				if(diary_Control.GetAfterMonthDay(managerDay) < day_temp)
				{
					year_temp	= year_o;
					month_temp	= month_o;
					day_temp	= 1;
				}
			}
			else if(month_temp == month_o)
			{
				if(diary_Control.GetMonthDay(managerDay) < day_temp)
				{
					year_temp	= year_p;
					month_temp	= month_p;
					day_temp	= 1;
				}
			}		
		}
	}

	public void UpdataEvent()
	{
		const int createDayNum = dayMax * weekMax;
		// Re-runs each cell's event setup with its index, which needs all 42 cells to exist
		// already.
		for( int i = 0 ; i < createDayNum ; i ++ )
		{
			GameObject baseObj					= Obj_Block[i];
			baseObj.GetComponent<DiaryBlockBase>().InitEvent(i);
		}
	}
	//==============================
	// UIの移動と表示の管理(の一部)
	//==============================
	public void MoveManager(MOVE move_, float time_, bool endF = false)
	{
		float baseTime = 0.5f;
		// The input is scaled so that 0.5 s of time_ spans the whole move. For time_ 0.25 every
		// Lerp sits halfway, and because Unity's Lerp clamps, the end pose holds beyond 0.5 s.
		float time = time_ / baseTime;

		Vector3 pos_Week		= Vector3.zero;
		Vector3 pos_Week_Holder	= Vector3.zero;
		Vector3 lblPos			= Vector3.zero;

		// Defaults apply wherever a mode leaves a value unset: both alphas 1, ribbon fill 1, and
		// the label at the origin.
		float week_alpha	= 1f;
		float holder_alpha	= 1f;
		float timeFram		= 1f;

		switch(move_)
		{
			case MOVE.IN:
				pos_Week		= Vector3.Lerp(new Vector3(50f , 0	,0), new Vector3(0	, 0		,0), time);
				pos_Week_Holder	= Vector3.Lerp(new Vector3(0					, -diary_Control.GetWindowSize().y 	,0), new Vector3(0		, 0		,0) , time);
				week_alpha		= Mathf.Lerp(0, 1, time);
				break;

			case MOVE.LIST_UP:
				pos_Week		= Vector3.Lerp(new Vector3(0	, 0		,0), new Vector3(250f , 0	, 0), time);
				pos_Week_Holder	= Vector3.Lerp(new Vector3(0	, -diary_Control.GetWindowSize().y 	,0), new Vector3(0, 0, 0) , time);
				lblPos			= Vector3.Lerp(new Vector3(0	, 0		,0), new Vector3(-(diaryBlockSize_X * 1.5f) , 0 , 0), time);
				// Only LIST_UP fades the week grid; under LIST_DOWN, holder_alpha stays 1 from its
				// first frame. The ribbon fill shrinks to 0.6 on the way up and grows back on the
				// way down.
				holder_alpha	= Mathf.Lerp(1, 0, time);
				timeFram		= Mathf.Lerp(1, 0.6f, time);
				break;

			case MOVE.LIST_DOWN:
				pos_Week		= Vector3.Lerp(new Vector3(250f , 0	,0), new Vector3(0	, 0		, 0), time);
				pos_Week_Holder	= Vector3.Lerp(new Vector3(0	, -diary_Control.GetWindowSize().y	,0), new Vector3(0	, 0		, 0) , time);
				lblPos			= Vector3.Lerp(new Vector3(-(diaryBlockSize_X * 1.5f) , 0 , 0), new Vector3(0 , 0 , 0), time);
				timeFram		= Mathf.Lerp(0.6f, 1, time);
				break;
		}
		// Every call writes all six values, so the widgets depend only on the last mode and time
		// passed in.
		wgtWeekHeader.transform.localPosition	= pos_Week;
		wgtWeekHolder.transform.localPosition	= pos_Week_Holder;
		wgtLabel.transform.localPosition		= lblPos;
		wgtWeekHeader.alpha						= week_alpha;
		wgtWeekHolder.alpha						= holder_alpha;
		sprRiboon.fillAmount					= timeFram;
	}

	/// <summary>
	/// listBaseDay_ is 1-based. It writes day N of the managed month into cell N-1, offset by the
	/// leading previous-month cells.
	/// </summary>
	public void UpdataBlockBase(int listBaseDay_)
	{
		int year		= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.YEAR, GetManagerDay());
		int month		= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, GetManagerDay());
		int weekOfDay	= diary_Control.GetCalcDayOfTheWeek(year, month, 1);

		// Example: in a month starting on weekday 3, day 10 goes to cell 10 - 1 + 3 = 12, the same
		// cell CreateCalendar gave that date.
		GameObject gameObj_ = Obj_Block[listBaseDay_ - 1 + weekOfDay];
		int dayBukuro	= diary_Control.GetCalcDayOfTheWeek( year , month, listBaseDay_);

		string day      = year.ToString()+ month.ToString("D2") + listBaseDay_.ToString("D2");

		gameObj_.GetComponent<DiaryBlockBase>().SetBlockDay (day);
		gameObj_.GetComponent<DiaryBlockBase>().Init(diary_Control, this.GetComponent<DiaryBlockManager>(), scrollView, dayBukuro, listBaseDay_ - 1 + weekOfDay);
	}

	//==============================
	// 管理している月を切り替えます
	//==============================
	public void SetManagerDay(string data_)
	{
		managerDay = data_;
	}
	//==============================
	// ダイヤボーナス設定
	//==============================
	public void SetDiaBounus(int itera = 1)
	{
		// Counts additions and removals. Any positive step sets the flag, while a non-positive
		// step clears it only when the count lands exactly on zero, so the calls +1, +1, -1, -1
		// clear it on the last call.
		diaBounusCount += itera;
		if(itera > 0)
		{
			diaBounusFlag = true;
		}
		else if(diaBounusCount == 0)
		{
			diaBounusFlag = false;
		}
	}
	//==============================
	// 管理している月を返す
	//==============================
	public string GetManagerDay()
	{
		return managerDay;
	}
}
