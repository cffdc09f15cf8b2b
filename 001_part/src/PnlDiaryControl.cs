/*
 * Runs a month-by-month calendar panel. Month data is fetched from the server, cached as JSON, and
 * shown through three recycled DiaryBlockManager blocks in an NGUI scroll view, plus a
 * DiaryListManager for one day's details. LoadJson loads the current, previous and next months,
 * indexes their day and event entries, and then calls Init to build the blocks. Update drives a
 * state machine on ACTION, and each state is timed by actionCalcTime, the seconds since the last
 * accepted SetAction. While loadColoutine is non-null, GetLoadEnd is false and most movement and
 * input wait. Dates travel as yyyyMMdd strings split by substring position.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Pnl用クラス PnlDiaryControl.
/// </summary>
public class PnlDiaryControl : PageBaseControl
{
	//-----------------------------------------------------------------
	// var
	//-----------------------------------------------------------------

	private enum ACTION
	{
		/// <summary>
		/// Declaration order is a priority. SetAction ignores a request whose value is lower than
		/// the current action unless the request is NONE. For example, LEFT (2) cannot interrupt
		/// MONTH_BOUNUS (5), while any state may fall back to NONE.
		/// </summary>
		NONE,
		IN,
		LEFT,
		RIGHT,
		DAY_BOUNUS,
		MONTH_BOUNUS,
		LIST_UP,
		LIST_DOWN,
		LOAD,
		
		MAX,
	}
	
	/// <summary>
	/// Selects which part of a yyyyMMdd string GetConvert_Int and GetConvert_Str cut out: YEAR is
	/// characters 0-3, MONTH 4-5 and DAY 6-7. MAX matches no case and yields -1.
	/// </summary>
	public enum CALENDAR
	{
		YEAR,
		MONTH,
		DAY,
		
		MAX,
	}

	/// <summary>
	/// Keys for GetBaseColor, which maps each entry to a fixed RGBA value.
	/// </summary>
	public enum BaseColor
	{
		TODAY,
		WEEKDAY,
		SUNDAY,
		SATURDAY,
		LISTWEEKDAY,
		NOMONTH,
		COMPLATEDIA,
		NOCOMPLATEDIA,
		GETDIA,
	}
	
	//--月データ--
	private enum MONTH
	{
		/// <summary>
		/// Zero-based month index into Monthday; callers turn a 1-12 month into it by subtracting
		/// one.
		/// </summary>
		Jan,
		Feb,
		Mar,
		Apr,
		May,
		Jun,
		Jul,
		Aug,
		Sep,
		Oct,
		Nov,
		Dec
	}

	//--パネル--
	private UIPanel	pnl_Diary;

	//--コンポーネント用GameObject--
	[SerializeField]
	private GameObject obj_scroolView;
	/// <summary>
	/// Its enabled flag is switched off to freeze dragging during the list and month-bonus states,
	/// and switched back on when they end.
	/// </summary>
	[SerializeField]
	private UIScrollView scroolView;

	//--オブジェクト間用GameObject--
	private float between; //ビュー境界値

	//--インスタンス用GameObject--
	private GameObject obj_Manager;
	/// <summary>
	/// Holds the instantiated DiaryListManager clone, not the prefab, because CreateListManager
	/// overwrites the loaded prefab reference with the instance.
	/// </summary>
	private GameObject obj_listManager;

	//--コンポーネント--
	[SerializeField]
	private UICenterOnChild center_ScrollView;

	/// <summary>
	/// Current state run by NowAction each frame. Every change to it goes through SetAction, which
	/// also restarts actionStartTime.
	/// </summary>
	[SerializeField]
	private ACTION action; //現在のアクション処理
	/// <summary>
	/// Recomputed every Update as realtimeSinceStartup minus actionStartTime; the IN and list
	/// animations end once it passes 0.5 seconds.
	/// </summary>
	[SerializeField]
	private float actionCalcTime; //リアルタイム計算用
	/// <summary>
	/// Set while a bonus or list sequence is pending. Day_Bounus and Month_Bounus stay in their
	/// state until it is cleared through SetAction_Flag(false).
	/// </summary>
	[SerializeField]
	private bool actionFlag; //

	/// <summary>
	/// Stamped by SetAction from the unscaled real-time clock, so state timing is unaffected by
	/// Time.timeScale.
	/// </summary>
	private float actionStartTime;

	/// <summary>
	/// Day number passed from SetList to DiaryListManager.MoveList while LIST_UP runs.
	/// </summary>
	private int moveDay; //指定時間まで移動

	/// <summary>
	/// Raw user_data.ndate from the latest DIARY_DATA response. GetTrueDay strips its dashes, and
	/// GetTime parses it as a DateTime.
	/// </summary>
	private string trueDay; //スマホの本当の時間
	/// <summary>
	/// client_day of the first month loaded, and the base year for all JsonDic keys. It stays empty
	/// until the first response, which is how CB_DIARY_DATA knows not to send a day; once set it is
	/// not reassigned.
	/// </summary>
	private string nowDay; //読み込み時の日にち
	/// <summary>
	/// Month (day 01) requested by the next DIARY_DATA post. It is set before each post in
	/// LoadJson, UpdataData, ReLoadDia and Set_Read.
	/// </summary>
	private string managerDay; //読み込み時の日にち
	private string centerDay; //センター日にち

	/// <summary>
	/// Index 0-2 into obj_DiaryManager of the block in the middle of the view. LoadJson starts it
	/// at 1, and UpdataCenter moves it one step with wraparound.
	/// </summary>
	[SerializeField]
	private int center_DiaryManager; //センター判定

	/// <summary>
	/// Ring slot that ReLoadJson fills once a missing month arrives; UpdataData records it before
	/// starting that coroutine.
	/// </summary>
	private int afterDay; //読み込み後の更新リソース

	/// <summary>
	/// Last day the bonus check ran, read from PlayerPrefs, or yyyyMM00 once a month bonus is
	/// found. A day part of 00 makes Month_Bounus start ReLoadDia.
	/// </summary>
	private string eventDay; //DiaBounus日付

	//--日記オブジェクト--
	private GameObject[] obj_DiaryManager = new GameObject[3];

	//--接続用クラス--
	private ConnectContainer con;
	/// <summary>
	/// Most recent full response from any of the three connection callbacks, passed to
	/// UpdateUserStatus.
	/// </summary>
	private JsonData UserJson;
	//--通信--
	private Coroutine loadColoutine;

	//--Json--
	private Dictionary<int, JsonData> JsonDic = new Dictionary<int, JsonData>();

	//--マネージャーJson--
	private Dictionary<string, JsonData> DataDic = new Dictionary<string, JsonData>();

	//--イベントJson--
	private Dictionary<string, JsonData> EventDic = new Dictionary<string, JsonData>();

	//--エフェクト用ゲームオブジェクト--
	private GameObject res_objDia;

	//--DaiBounus用ゲームオブジェクト--
	[SerializeField]
	private GameObject obj_pnlDiaBounus;
	/// <summary>
	/// Component on obj_pnlDiaBounus. Its GetOneActionFlag switches which month CheckEvent
	/// inspects.
	/// </summary>
	private DiaryDiaBounus pnlDiaBounus;

	//--算比較値--
	private int oldDia;
	/// <summary>
	/// Diamond count from the latest DIARY_ITEM response, while oldDia holds the one from
	/// DIARY_DATA.
	/// </summary>
	private int newDia;

	/// <summary>
	/// Index 0 is the left arrow toward earlier months and index 1 the right one, as UpdataArrow
	/// applies the month limits to them.
	/// </summary>
	[SerializeField]
	private UISprite[] sprArrow = new UISprite[2];

	//--更新用--
	private int id; //データ送信時のid
	private int is_Read; //データ送信時の__read
	private int listBaseDay; //ListManagerの更新時のデータ日にち
	/// <summary>
	/// Kept in a field together with id and is_Read because Set_Read and CB_SET_READ run later
	/// without parameters. It is opened by Set_Read after the read flag is posted, or directly by
	/// SendData.
	/// </summary>
	private string Url; //遷移先のURL
	/// <summary>
	/// Set by Set_Read just before the browser opens. OnApplicationPause(false) consumes it to
	/// refresh the list, the center block and user status once the app resumes.
	/// </summary>
	private bool openURL; //URLを開いたとき

	/// <summary>
	/// Turned on in the IN, LEFT, RIGHT, DAY_BOUNUS and list states, and off in NONE and
	/// MONTH_BOUNUS.
	/// </summary>
	[SerializeField]
	private GameObject obj_collider;

	/// <summary>
	/// Clip names fetched by DownLoadManager in LoadJson, then reused as the seDic_ keys.
	/// </summary>
	private string[] seList_;

	//--SEキャッシュ用マップ--
	private Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>();

	//--採用月データディクショナリ--
	private Dictionary<MONTH, int> Monthday = new Dictionary<MONTH, int>()
	{
		{ MONTH.Jan, 31 },
		{ MONTH.Feb, 28 },
		{ MONTH.Mar, 31 },
		{ MONTH.Apr, 30 },
		{ MONTH.May, 31 },
		{ MONTH.Jun, 30 },
		{ MONTH.Jul, 31 },
		{ MONTH.Aug, 31 },
		{ MONTH.Sep, 30 },
		{ MONTH.Oct, 31 },
		{ MONTH.Nov, 30 },
		{ MONTH.Dec, 31 },
	};

	private static Dictionary<string, int> kh;
	
	//-----------------------------------------------------------------
	// func
	//-----------------------------------------------------------------

	//--起動時に呼び出される--
	public override void Awake()
	{
		Debug.Log("*** PnlDiaryControl.Awake()");

		base.Awake();
	}

	//--初期化開始--
	IEnumerator Start()
	{
		Debug.Log("*** PnlDiaryControl.Start()");
		
		init();
		
		ScreenTapEffectManager screenTapEffectManager = this.GetScreenTapEffectManager();
		screenTapEffectManager.SetScreenTapEffectParent(this.transform);
		
		// LoadJson runs only if no load coroutine has been started yet. The fields are cleared
		// first because CB_DIARY_DATA treats an empty nowDay as the first request.
		if(loadColoutine == null)
		{
			trueDay = string.Empty;
			nowDay = string.Empty;
			openURL = false;
			
			// Effect prefab handed out by GetRes_ObjDia.
			res_objDia = Resources.Load("Prefabs/SceneMenu/Diary/EffectDia") as GameObject;
			
			// Started by name; the returned handle doubles as the busy flag read by GetLoadEnd.
			loadColoutine = StartCoroutine("LoadJson");
		}
		
		yield return null;
	}

	//--初期化--
	private void Init()
	{
		pnl_Diary = gameObject.GetComponent<UIPanel>();
		// The bonus panel starts hidden; CheckEvent may show it again through CreateDiaBounus.
		obj_pnlDiaBounus.SetActive(false);
		pnlDiaBounus = obj_pnlDiaBounus.GetComponent<DiaryDiaBounus>();

		//--初期アクションを設定--
		SetAction((int)ACTION.IN);
		
		// CheckEvent(true) reads nowDay's month because the blocks do not exist yet.
		// CreateListManager comes last because it reads the center block's day.
		CheckEvent(true);
		CreateManager();
		CreateListManager();
	}
	
	//--Managerを作成--
	private void CreateManager()
	{
		obj_Manager = Resources.Load("Prefabs/SceneMenu/Diary/DiaryBlockManager") as GameObject;

		int year_ = GetConvert_Int(CALENDAR.YEAR, nowDay);
		int month_ = GetConvert_Int(CALENDAR.MONTH, nowDay);
		
		int day_ = 1;
		int itera_ = 0;
		
		// Gap between blocks: the wider of 104 units and the window width beyond 640. At a
		// 720-wide window the gap is 104; at 900 it is 260.
		between = Mathf.Max(104 , pnl_Diary.GetWindowSize().x - 640);

		// Builds the three-slot ring: slot 0 shows the month before nowDay, slot 1 nowDay's month
		// and slot 2 the month after, each one window width plus the gap apart. At 720 wide with a
		// gap of 104 they sit at x -824, 0 and 824.
		for(int i = 0 ; i < obj_DiaryManager.Length ; i++)
		{
			itera_ = month_ + (i - 1);
			
			GameObject obj = (GameObject)Instantiate(obj_Manager);
			DiaryBlockManager manager = obj.GetComponent<DiaryBlockManager>();
			Vector3 pos = new Vector3(pnl_Diary.GetWindowSize().x * (i - 1) + (i - 1) * between, 0, 0);
			
			obj.name = "DiaryBlockManager" + itera_;
	
			obj.transform.parent = center_ScrollView.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = pos;

			//--参照--

			string day = GetManagerDay(i - 1 ,nowDay);
	
			manager.SetManagerDay(day);
			manager.Init(GetComponent<PnlDiaryControl>() , i);
			
			obj_DiaryManager[i] = obj;
		}
	}
	
	//--PnlDiaryControl破棄時に呼び出される--
	private void OnDestroy()
	{     
		// Clears the shared button lock, which LoadJson and the reload coroutines hold while they
		// run.
		seDic_.Clear ();
		BtnManager.self.SetUsedBtn (false);

		Debug.Log("*** PnlDiaryControl.OnDestroy()");
		
		destroy();
		
		Destroy(gameObject);
	}

	//--ポーズ処理--
	private void OnApplicationPause(bool pauseStatus)
	{
		// Only resuming does work. After returning from the browser opened by Set_Read, the list,
		// the center block's events and user status are refreshed from the data Set_Read already
		// reloaded.
		if(pauseStatus)
		{
		}
		else
		{
			//--URLからブラウザを戻った時--
			if(openURL)
			{
				//--更新--
				DiaryListManager diaryListManager = obj_listManager.GetComponent<DiaryListManager>();
				DiaryBlockManager diaryBlockManager = obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>();

				diaryListManager.UpdataListData(diaryBlockManager.GetManagerDay() , true);
				diaryBlockManager.UpdataEvent();
				UpdateUserStatus(UserJson);

				openURL = false;
			}

			// The short loading indicator is closed on every resume.
			PnlLoadingShort.self.LoadEnd();
		}
	}
	
	//--更新--
	private void Update()
	{
		//--リアルタイム--
		actionCalcTime = Time.realtimeSinceStartup - actionStartTime;
		
		// Runs after actionCalcTime is refreshed, so each state sees this frame's elapsed time.
		NowAction();
	}
	
	//--毎フレーム毎のアクション処理--
	private void NowAction()
	{
		// LOAD has no case here, so no per-frame work runs for it.
		switch(action)
		{
		case ACTION.NONE :
			None();
			break;
		case ACTION.IN :
			In();
			break;
		case ACTION.LEFT :
			Left();
			break;
		case ACTION.RIGHT :
			Right();
			break;
		case ACTION.DAY_BOUNUS :
			Day_Bounus();
			break;
		case ACTION.MONTH_BOUNUS :
			Month_Bounus();
			break;
		case ACTION.LIST_UP :
			List_Up();
			break;
		case ACTION.LIST_DOWN :
			List_Down();
			break;
		}
	}
	
	//--無--
	private void None()
	{
		// Idle state; nothing moves while a load coroutine is running.
		if(!GetLoadEnd())
		{
			return;
		}
		
		// A visible bonus panel means CheckEvent found a month bonus, so the center block is
		// refreshed and the month-bonus state takes over.
		if(obj_pnlDiaBounus.activeSelf)
		{
			obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().UpdataManager();
			SetAction((int)ACTION.MONTH_BOUNUS);
			
			return;
		}
		
		// The scroll view moves opposite to its content, so its negated x is the content position
		// now in view. Comparing it with the center block's x gives the drag offset.
		float scrollPos = -1 * obj_scroolView.transform.localPosition.x;
		float centerPos = obj_DiaryManager[GetManagerCenter()].transform.localPosition.x;
		
		obj_collider.SetActive(false);
		
		// An offset over 100 units becomes a page turn once the finger is lifted. A positive
		// offset goes to the previous month and a negative one to the next. Example: center block
		// at 0 and scroll view at x 150 give scrollPos -150 and offset 150, so LEFT.
		if(Mathf.Abs(centerPos - scrollPos) > 100)
		{
			if(!Input.GetMouseButton(0))
			{
				if(centerPos - scrollPos > 0)
				{
					SetAction((int)ACTION.LEFT);
					UpdataCenter(-1);
				}
				
				if(centerPos - scrollPos < 0)
				{
					SetAction((int)ACTION.RIGHT);
					UpdataCenter(1);
				}
			}
		
			// While dragging, the neighbor on the side being revealed is activated and its events
			// refreshed before release, and the arrows fade out.
			if(centerPos - scrollPos > 0)
			{
				obj_DiaryManager[GetManagerCenter(-1)].SetActive(true);
				obj_DiaryManager[GetManagerCenter(-1)].GetComponent<DiaryBlockManager>().UpdataEvent();
				UpdataArrow(-1);
			}
			else if(centerPos - scrollPos < 0)
			{
				obj_DiaryManager[GetManagerCenter(1)].SetActive(true);
				obj_DiaryManager[GetManagerCenter(1)].GetComponent<DiaryBlockManager>().UpdataEvent();
				UpdataArrow(-1);
			}
		}
		
		//--移動の斜面--
		else if(Mathf.Abs(centerPos - scrollPos) < 5)
		{
			// Within 5 units of rest only the center block stays active, and the arrows fade back
			// in.
			obj_DiaryManager[GetManagerCenter(-1)].SetActive(false);
			obj_DiaryManager[GetManagerCenter(1)].SetActive(false);
			
			UpdataArrow(0);
		}
		else
		{
			// Between 5 and 100 units the arrows keep fading out without a page turn.
			UpdataArrow(-1);
		}
	}
	
	//--開始--
	private void In()
	{
		obj_collider.SetActive(true);
		
		// Re-requesting IN while either loader is busy restarts actionStartTime each frame. The
		// 0.5 second entry animation therefore starts counting only once both have finished.
		if(!GetLoadEnd() || !PnlLoading.self.GetLoadEnd())
		{
			SetAction((int)ACTION.IN);
			
			return;
		}
		
		// The last argument is false while animating and true on the single closing call after 0.5
		// seconds.
		obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().MoveManager(DiaryBlockManager.MOVE.IN ,actionCalcTime , false);

		//--アクションを終了--
		if(actionCalcTime > 0.5f)
		{
			SetAction((int)ACTION.NONE);
			
			obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().MoveManager(DiaryBlockManager.MOVE.IN ,actionCalcTime , true);
		}
	}
	
	//--左--
	private void Left()
	{
		obj_collider.SetActive(true);
		
		// UpdataCenter has already moved center_DiaryManager, so GetManagerCenter() is the
		// destination block. The ring neighbor at -1 is hidden and the destination shown.
		obj_DiaryManager[GetManagerCenter(-1)].SetActive(false);
		obj_DiaryManager[GetManagerCenter()].SetActive(true);

		// CenterOn is reissued every frame until the view comes within 3 units of the destination.
		center_ScrollView.CenterOn(obj_DiaryManager[center_DiaryManager].transform);
		
		float scrollPos = -1 * obj_scroolView.transform.localPosition.x;
		float centerPos = obj_DiaryManager[center_DiaryManager].transform.localPosition.x;
		
		UpdataArrow(-1);
		
		// Arrival also waits for loads. Then the other neighbor is hidden, the ring is recycled
		// toward the new side, the bonus check reruns for the new center month, and the state
		// returns to NONE.
		if(Mathf.Abs(centerPos - scrollPos) < 3 && GetLoadEnd())
		{
			obj_DiaryManager[GetManagerCenter(1)].SetActive(false);
			
			UpdataData(-1);
			CheckEvent();
			
			SetAction((int)ACTION.NONE);
		}
	}
	
	//--右--
	private void Right()
	{
		obj_collider.SetActive(true);
		
		// Mirror of Left with the ring directions swapped.
		obj_DiaryManager[GetManagerCenter(1)].SetActive(false);
		obj_DiaryManager[GetManagerCenter()].SetActive(true);
		
		center_ScrollView.CenterOn(obj_DiaryManager[center_DiaryManager].transform);
		
		float scrollPos = -1 * obj_scroolView.transform.localPosition.x;
		float centerPos = obj_DiaryManager[center_DiaryManager].transform.localPosition.x;

		UpdataArrow(-1);
		
		if(Mathf.Abs(centerPos - scrollPos) < 3 && GetLoadEnd())
		{
			obj_DiaryManager[GetManagerCenter(-1)].SetActive(false);
			
			UpdataData(1);
			CheckEvent();
			
			SetAction((int)ACTION.NONE);
		}
	}
	
	//--日付ボーナスイベント--
	private void Day_Bounus()
	{
		obj_collider.SetActive(true);

		// Waits until the bonus flow clears actionFlag through SetAction_Flag(false), then
		// re-enables scrolling and returns to NONE.
		if(!GetAction_Flag())
		{
			scroolView.enabled = true;

			SetAction((int)ACTION.NONE);
		}
	}
	
	//--月ボーナスイベント--
	private void Month_Bounus()
	{
		// Scrolling and the transition collider stay off while the bonus panel runs.
		scroolView.enabled = false;
		obj_collider.SetActive(false);

		// When the flag is cleared the panel is hidden and user status refreshed from UserJson,
		// which ReLoadDia's DIARY_ITEM response may have replaced.
		if(!GetAction_Flag())
		{
			scroolView.enabled = true;
			obj_pnlDiaBounus.SetActive(false);
			SetAction((int)ACTION.NONE);

			UpdateUserStatus(UserJson);

			return;
		}

		//--日付ボーナスを獲得済み--
		if(GetConvert_Int(CALENDAR.DAY, GetEventDay()) == 0 && GetLoadEnd())
		{
			// Day part 00 is the month-bonus marker set by CheckEvent. ReLoadDia rewrites eventDay
			// to day 01, so it starts once, and GetLoadEnd blocks a second start while it runs.
			loadColoutine = StartCoroutine("ReLoadDia");
		}
	}
	
	//--リスト移動（上）--
	private void List_Up()
	{
		obj_collider.SetActive(true);
		
		//--スクロールを止める--
		scroolView.enabled = false;
		
		// The list and the center block animate together over 0.5 seconds using the same elapsed
		// time.
		obj_listManager.GetComponent<DiaryListManager>().MoveList(moveDay , actionCalcTime , false);
		obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().MoveManager(DiaryBlockManager.MOVE.LIST_UP , actionCalcTime , false);

		UpdataArrow(-1);
		
		// At the end scrolling returns, actionFlag is cleared, and the arrows are set without
		// easing. Both animations also get a closing call with true.
		if(actionCalcTime > 0.5f)
		{
			scroolView.enabled = true;
			
			SetAction_Flag(false);
			SetAction((int)ACTION.NONE);

			UpdataArrow(-1 , true);

			obj_listManager.GetComponent<DiaryListManager>().MoveList(moveDay , actionCalcTime , true);
			obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().MoveManager(DiaryBlockManager.MOVE.LIST_UP , actionCalcTime , true);
		}
	}
	
	//--リスト移動（下）--
	private void List_Down()
	{
		obj_collider.SetActive(true);
		
		// The center block is reactivated before it animates back in.
		obj_DiaryManager[GetManagerCenter()].SetActive(true);
		
		obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().MoveManager(DiaryBlockManager.MOVE.LIST_DOWN , actionCalcTime , false);
		// -1 is passed where List_Up passes moveDay.
		obj_listManager.GetComponent<DiaryListManager>().MoveList(-1 , actionCalcTime , false);

		UpdataArrow(-1);

		if(actionCalcTime > 0.5f)
		{
			scroolView.enabled = true;
			
			SetAction_Flag(false);
			SetAction((int)ACTION.NONE);
			
			UpdataArrow(-1 ,true);

			obj_listManager.GetComponent<DiaryListManager>().MoveList(-1 , actionCalcTime , true);
			obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().MoveManager(DiaryBlockManager.MOVE.LIST_DOWN , actionCalcTime , true);
		}
	}

	//--リスト用プレハブからインスタンスを生成--
	private void CreateListManager()
	{
		obj_listManager = Resources.Load("Prefabs/SceneMenu/Diary/DiaryListManager") as GameObject;
		obj_listManager = (GameObject)Instantiate(obj_listManager);
		
		//--リストマネージャーをペアレント--
		obj_listManager.transform.parent = transform;
		obj_listManager.transform.localScale = Vector3.one;
		
		// Parked two screen heights below the panel and deactivated until SetList opens it.
		obj_listManager.transform.localPosition = new Vector3(0 , -NGUITools.screenSize.y * 2 , 0);

		//--参照データ--
		DiaryListManager listManager = obj_listManager.GetComponent<DiaryListManager>();

		// Needs the blocks from CreateManager, because the list is primed with the center block's
		// month.
		listManager.SetLitManagerDay(obj_DiaryManager[center_DiaryManager].GetComponent<DiaryBlockManager>().GetManagerDay());
		listManager.Init(GetComponent<PnlDiaryControl>());
		listManager.UpdataListData(obj_DiaryManager[center_DiaryManager].GetComponent<DiaryBlockManager>().GetManagerDay() , false);

		//--リストは非アクティブ--
		obj_listManager.SetActive(false);
	}
	
	//--受チェック--
	private void CheckEvent(bool init_ = false)
	{
		// Decides which bonus, if any, to present for the center month. The flag is cleared first
		// and set again only if a bonus is found.
		SetAction_Flag(false);

		string day = GetTrueDay();
		// The stored value is the true day of the previous check. On a first run it defaults to
		// today, which leaves the day scan empty.
		string reDay = PlayerPrefs.GetString("PnlDiaryControl" , day);

		eventDay = reDay;
		
		// On the opening call the blocks are not built yet, so nowDay's month is used.
		string centerDay = init_ ? nowDay : obj_DiaryManager[center_DiaryManager].GetComponent<DiaryBlockManager>().GetManagerDay();
		
		//--一回だけ押下した時にローカルからデータを持ってくる--
		if(pnlDiaBounus.GetOneActionFlag())
		{
			centerDay = obj_DiaryManager[center_DiaryManager].GetComponent<DiaryBlockManager>().GetManagerDay();
		}
		
		JsonData json = GetJsonData(centerDay);
		// Needs the month's JSON to be cached; is_get_item 1 selects the month bonus.
		int is_get_item = int.Parse(json["data"]["is_get_item"].ToString());

		//--月受け取り--
		if(is_get_item == 1)
		{
			string str = centerDay;
			int year_ = GetConvert_Int(CALENDAR.YEAR, str);
			int month_ = GetConvert_Int(CALENDAR.MONTH, str);
			int day_ = 0;

			// The day part becomes 00, so 201603 gives 20160300, which Month_Bounus reads as its
			// marker.
			eventDay = year_.ToString() + month_.ToString("D2") + day_.ToString("D2");
			
			SetAction_Flag(true);
			
			CreateDiaBounus();
		}
		//--日賞品--
		else 
		{
			int year_ = GetConvert_Int(CALENDAR.YEAR, centerDay);
			int month_ = GetConvert_Int(CALENDAR.MONTH, centerDay);
			
			// Scans from the true day's number down to, but not including, the last checked day,
			// inside the center month. With the last check at 20160308 and today 20160310, days 10
			// and 9 are tested; a repeat check the same day tests nothing.
			int loopRange = GetConvert_Int(CALENDAR.DAY, GetEventDay());
			int loopMaxRange = GetConvert_Int(CALENDAR.DAY, GetTrueDay());

			for(int i = loopMaxRange ; i > loopRange ; i--)
			{
				string day_ = year_.ToString() + month_.ToString("D2") + i.ToString("D2");
				JsonData dataJson = GetDataJson(day_);
				
				if(dataJson != null)
				{
					int login = int.Parse(dataJson["login"].ToString());
					int music = int.Parse(dataJson["music"].ToString());
					int gacha = int.Parse(dataJson["gacha"].ToString());
					int quiz = int.Parse(dataJson["quiz"].ToString());

					//--Jsonに"comp_flag"が存在するなら--
					int comp_flag = !dataJson.ContainsKey("comp_flag") || dataJson["comp_flag"] == null ? 0 : int.Parse(dataJson["comp_flag"].ToString());
					
					// A missing or null comp_flag counts as 0. A day qualifies when login, music,
					// gacha and quiz sum to exactly 4 or comp_flag is non-zero, and the first
					// match from the newest day wins.
					int comp = comp_flag == 0 ? login + music + gacha + quiz : 4;

					//--当日比較--
					if(comp == 4)
					{
						SetAction_Flag(true);
						SetAction((int)ACTION.DAY_BOUNUS);
						
						break;
					}
				}
			}
		}

		// Today's true day is stored even when no bonus fired, so the next check starts from here.
		PlayerPrefs.SetString("PnlDiaryControl" , day);
	}

	//--矢印の更新--
	private void UpdataArrow(int on_ = 0 ,bool end = false)
	{
		// Target alpha is 1 only for on_ 0; any other value fades the arrows out.
		float arrowLeft_ = on_ == 0 ? 1 : 0;
		float arrowRight_ = on_ == 0 ? 1 : 0;
		
		sprArrow[0].enabled = true;
		sprArrow[1].enabled = true;
		
		DiaryBlockManager blockManager = obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>();
		string mameger = blockManager.GetManagerDay();
		
		// Check 1 hides the left arrow on December 2015. Check 2 hides the right arrow once the
		// shown month is two or more past the true month.
		if(!GetLimitDay(mameger , 1))
		{
			sprArrow[0].enabled = false;
		}
		
		if(!GetLimitDay(mameger , 2))
		{
			sprArrow[1].enabled = false;
		}
		
		if(obj_listManager.GetComponent<DiaryListManager>().GetListEnable())
		{
			arrowLeft_ = 0;
			arrowRight_ = 0;
			
			//--リストが開いている時は矢印を消す--
			sprArrow[0].enabled = false;
			sprArrow[1].enabled = false;
		}
		
		// Eases toward the target by 15 times the frame time, about a quarter of the gap per frame
		// at 60 fps; end skips the easing.
		sprArrow[0].alpha = Mathf.Lerp(sprArrow[0].alpha , arrowLeft_ , 15 * Time.deltaTime);
		sprArrow[1].alpha = Mathf.Lerp(sprArrow[1].alpha , arrowRight_ , 15 * Time.deltaTime);
		
		if(end)
		{
			sprArrow[0].alpha =  arrowLeft_;
			sprArrow[1].alpha =  arrowRight_;
		}
	}
	
	//--センターの変更--
	private void UpdataCenter(int itera_)
	{
		string centerDay = obj_DiaryManager[center_DiaryManager].GetComponent<DiaryBlockManager>().GetManagerDay();
		// The move is refused, leaving the center unchanged, when the target month fails
		// GetLimitDay. The LEFT or RIGHT state then just re-centers the current block.
		string next_centerDay = GetManagerDay(itera_ , centerDay);

		Debug.Log("next_centerDay_" + next_centerDay);

		//--横限界値を超えていれば--
		if(!GetLimitDay(next_centerDay))
		{
			return;
		}

		//--問題無ければ取得--
		center_DiaryManager = GetManagerCenter(itera_);
	}

	//--移動後にデータを更新--
	private void UpdataData(int itera_)
	{
		// Called once the view has settled on the new center. over is the ring slot beyond the new
		// center on the side moved to, and it is recycled to show nextDay, the next month in that
		// direction.
		int over = GetManagerCenter(itera_);
		
		afterDay = over;

		string nowDay = obj_DiaryManager[center_DiaryManager].GetComponent<DiaryBlockManager>().GetManagerDay();
		string overDay = obj_DiaryManager[over].GetComponent<DiaryBlockManager>().GetManagerDay();
		// overAfterDay is the month two steps back from the center. If it or nextDay fails
		// GetLimitDay, the ring is left unchanged.
		string overAfterDay = GetManagerDay(itera_ * -2 , nowDay);
		string nextDay = GetManagerDay(itera_ ,nowDay);
		string nextAfterDay = GetManagerDay(itera_ ,nextDay);

		int x = 0;
		float _X = 0;
		float _Y = 0;
		float _Z = 0;

		//--最大日数限界値を過ぎていれば----
		if(!GetLimitDay(nextDay))
		{
			return;
		}
		if(!GetLimitDay(overAfterDay))
		{
			return;
		}

		//--更新起動--
		if(itera_ > 0)
		{
			// Moving right: the scan starts from the view position. It ends with x at the leftmost
			// block left of the view and min at the largest block x, and that block is placed one
			// window width plus the gap beyond it. At 720 wide with a gap of 104, blocks at -824,
			// 0 and 824 send the -824 block to 1648.
			float max = obj_scroolView.transform.localPosition.x * -1;
			float min = obj_scroolView.transform.localPosition.x * -1;
			
			for(int i = 0 ; i < obj_DiaryManager.Length ; i++)
			{
				if(max > obj_DiaryManager[i].transform.localPosition.x)
				{
					x = i;
					max = obj_DiaryManager[i].transform.localPosition.x;
				}
				
				if(min < obj_DiaryManager[i].transform.localPosition.x)
				{
					min = obj_DiaryManager[i].transform.localPosition.x;
				}
			}
			
			_X = min + pnl_Diary.GetWindowSize().x + between;
		}
		
		else if(itera_ < 0)
		{
			// Moving left mirrors this: x becomes the rightmost block, and it is placed one width
			// plus the gap before the smallest x.
			float max = obj_scroolView.transform.localPosition.x * -1;
			float min = obj_scroolView.transform.localPosition.x * -1;
			
			for(int i = 0 ; i < obj_DiaryManager.Length ; i++)
			{
				if(max > obj_DiaryManager[i].transform.localPosition.x)
				{
					max = obj_DiaryManager[i].transform.localPosition.x;
				}
				
				if(min < obj_DiaryManager[i].transform.localPosition.x)
				{
					x = i;
					min = obj_DiaryManager[i].transform.localPosition.x;
				}
			}
			
			_X = max + pnl_Diary.GetWindowSize().x * -1  - between;
		}
		
		// If the recycled slot already shows nextDay, only its position changes. Otherwise it is
		// refilled from the cache, or the month is fetched by ReLoadJson into slot afterDay.
		obj_DiaryManager[x].transform.localPosition = new Vector3(_X , _Y , _Z);
		
		//--データを取り込むマネージャーと見る部分のマネージャーが同類なら--
		if(overDay == nextDay)
		{
			return;
		}

		//--データを取り込むマネージャーは含まれているJsonあり--
		if(GetJsonData(nextDay) != null)
		{
			obj_DiaryManager[over].GetComponent<DiaryBlockManager>().SetManagerDay(nextDay);
			obj_DiaryManager[over].GetComponent<DiaryBlockManager>().UpdataManager();
		}

		else if(GetJsonData(nextDay) == null)
		{
			managerDay = nextDay;
		
			loadColoutine = StartCoroutine("ReLoadJson");
		}
	}

	//--日記ボーナスを生成--
	private void CreateDiaBounus()
	{
		obj_pnlDiaBounus.SetActive(true);

		//--現在の日にちからイベントを生成--
		string day = GetEventDay();
		// The panel is set up for eventDay's month, which CheckEvent has just set to yyyyMM00.
		int month = GetConvert_Int(CALENDAR.MONTH, day);

		pnlDiaBounus.Init(GetComponent<PnlDiaryControl>() , month);
	}

	//--受信フラグ登録--
	public void SendData(int id_ , int is_Read_ , string Url_ , int listBaseDay_)
	{
		GetSoundManager ().PlaySE (SoundManager.SE.BTN_OK, 1.0f, false);

		// Ignored while any load coroutine runs. The date is the center month with listBaseDay_ as
		// its day, so center 20160301 and day 7 give 20160307.
		if(loadColoutine == null)
		{
    		id = id_;
    		is_Read = is_Read_;
    		Url = Url_;

			string _day = obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().GetManagerDay();

			int _year = GetConvert_Int (CALENDAR.YEAR, _day);
			int _month = GetConvert_Int (CALENDAR.MONTH, _day);

			_day = _year.ToString () + _month.ToString ("D2") + listBaseDay_.ToString ("D2");

	    	//--ドキュメントを一回も見たことがなければ--
			if(is_Read_ == 0 && GetTime(_day))
			{
				// If the event is unread and its day is not past, Set_Read records the read,
				// reloads the month and then opens Url; otherwise the browser opens at once.
				Debug.Log("Url_::" + Url_);
				listBaseDay = listBaseDay_;

    			loadColoutine = StartCoroutine(Set_Read());
			}
			else
			{
				Platform.OpenBrowser(Url);
			}
		}
	}

	//--矢印ボタンイベント--
	public void OnClick_Arrow()
	{
		if(!GetLoadEnd())
		{
			return;
		}
		
		// Acts only in NONE, the zero value. The shared button lock is taken and released within
		// this call to block overlapping presses.
		if(action != 0)
		{
			return;
		}

		if( BtnManager.self.GetUsedBtn() )
			return;

		BtnManager.self.SetUsedBtn(true);
		string name = UIButton.current.name;

		Debug.Log("OnClick_Arrow::" + name);

		// The pressed button's name picks the direction. The neighbor's events are refreshed
		// before the slide, and UpdataCenter may still refuse the move.
		switch(name)
		{
		case "sprArrowLeft" :
			SetAction((int)ACTION.LEFT);
			obj_DiaryManager[GetManagerCenter(-1)].GetComponent<DiaryBlockManager>().UpdataEvent();
			UpdataCenter(-1);
			break;
		case "sprArrowRight" :
			SetAction((int)ACTION.RIGHT);
			obj_DiaryManager[GetManagerCenter(1)].GetComponent<DiaryBlockManager>().UpdataEvent();
			UpdataCenter(1);
			break;
		}

		BtnManager.self.SetUsedBtn(false);
	}

	//--SE再生--
	public void PlaySe(SoundConfig.SE_Type se_)
	{
		// Needs the clip cached by LoadJson; the Dictionary indexer throws KeyNotFoundException
		// for any other key or before loading ends.
		GetSoundManager().PlaySE(seDic_[SoundConfig.SE_ID[se_]]);
	}

	//--ボイス再生--
	public void PlayVoice(SoundConfig.VOICE_Type voice_)
	{
		SoundManager manager = GetSoundManager();
		// Stops the current voice before playing the cached clip.
		manager.VoiceStop(0f);
		manager.PlayVoice(seDic_[SoundConfig.GetVoice(voice_)], -1f, 1f, 2.5f);
	}

	//--SetJsonDic--
	public void SetJsonDic(string weekly_ , JsonData json_)
	{
		// Keys each month's response by its month number offset by 12 per year from nowDay's year.
		// With nowDay in 2016, 20151201 maps to 0 and 20170101 to 13, and a second response for
		// the same month replaces the first.
		int nowYear = GetConvert_Int(CALENDAR.YEAR, nowDay);
		int weeklyYear = GetConvert_Int(CALENDAR.YEAR, weekly_);
		int weeklyMonth = GetConvert_Int(CALENDAR.MONTH, weekly_);

		//--数比較--
		if(nowYear == weeklyYear)
		{
			weeklyMonth = weeklyMonth + 0;
		}
		else
		{
			weeklyMonth = weeklyMonth + (weeklyYear - nowYear) * 12;
		}

		//--weeklyMonthのKeyで登録--
		if(JsonDic.ContainsKey(weeklyMonth))
		{
			JsonDic[weeklyMonth] = json_;
		}
		else
		{
			JsonDic.Add(weeklyMonth, json_);
		}
	}

	//--アクション変更--
	public void SetAction(int action_)
	{
		ACTION action = (ACTION)action_;

		//--アクション優先度チェック--
		if(this.action > (ACTION)action_ && action != ACTION.NONE)
		{
			return;
		}

		// Each accepted request restarts the action clock, including a re-request of the current
		// state.
		actionStartTime = Time.realtimeSinceStartup;

		//--アクション代入--
		this.action = action;
		
		switch(this.action)
		{
		// Entering MONTH_BOUNUS starts the bonus panel's sequence.
		case ACTION.MONTH_BOUNUS :
			//--アクション開始前に必要な処理--
			pnlDiaBounus.Start_DIA();
			break;
		case ACTION.DAY_BOUNUS :
			//--アクション開始前に必要な処理--
			// On opening, CheckEvent runs before CreateManager; the blocks are then built with this state.
			if(obj_DiaryManager[GetManagerCenter()] != null) obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().UpdataManager();
			break;
		}
	}

	//--アクションフラグ変更--
	public void SetAction_Flag(bool flag_)
	{
		Debug.Log("OK");

		this.actionFlag = flag_;
	}

	//--リスト動作--
	public void SetList(string blockDay_ = null)
	{
		// A null or day-00 argument closes the list with LIST_DOWN. Any other day switches to
		// LIST_UP for that day, activates the list and refreshes it with the center month.
		int day_ = 0;

		if(blockDay_ != null)
		{
			day_ = GetConvert_Int(CALENDAR.DAY, blockDay_);
		}
		
		// Set before SetAction; List_Up and List_Down clear it when their animation ends.
		SetAction_Flag(true);
		
		switch(day_)
		{
		case 0 :
			GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL, 1.0f, false);
			SetAction((int)ACTION.LIST_DOWN);
			break;
		default :
			moveDay = day_;
			SetAction((int)ACTION.LIST_UP);
			obj_listManager.SetActive(true);
			obj_listManager.GetComponent<DiaryListManager>().UpdataListData(obj_DiaryManager[center_DiaryManager].GetComponent<DiaryBlockManager>().GetManagerDay() , false);
			break;
		}
	}

	//--SetDataList--
	public void SetDataList(string weekly_)
	{
		// A null month clears the day index instead of adding to it.
		if(weekly_ == null)
		{
			DataDic.Clear();

			return;
		}

		//--Jsonデータを取得--
		JsonData json = GetJsonData(weekly_);
		//--指定Jsonの登録数を取得--
		int dataCount = GetDataCount(weekly_);

		//--ListのjsonからDictionaryに登録を行う--
		for(int i = 0 ; i < dataCount ; i++)
		{
			// Entries are keyed by calendar_date, so several months share one dictionary and
			// reloaded days overwrite old ones. GetDataCount returns -1 for an uncached month,
			// which leaves this loop empty.
			JsonData _json = json["data"]["data_list"][i];
			string key = json["data"]["data_list"][i]["calendar_date"].ToString();

			if(DataDic.ContainsKey(key))
			{
				DataDic[key] = _json;
			}
			else
			{
				DataDic.Add(key , _json);
			}
		}

		//--デバッグ処理--
		foreach(KeyValuePair<string, JsonData> data in DataDic)
		{
			Debug.Log("SetDataList::" + data.Key);
		}
	}

	//--SetEventList--
	public void SetEventList(string weekly_)
	{
		// divDic counts repeats of each date within this call only.
		Dictionary<string, int> divDic = new Dictionary<string, int>();

		//--指定日にちがnullならリストを削除して終わる--
		if(weekly_ == null)
		{
			EventDic.Clear();

			return;
		}

		//--Jsonデータを取得--
		JsonData json = GetJsonData(weekly_);
		//--指定Jsonの登録数を取得--
		int dataCount = GetEventCount(weekly_);

		int _count = 0;
		//--ListのjsonからDictionaryに登録を行う--
		for(int i = 0 ; i < dataCount ; i++)
		{
			JsonData _json = json["data"]["event_list"][i];
			string calendar = json["data"]["event_list"][i]["calendar_date"].ToString();

			//--Keyの一致数で、同日にちが見つかるとカウント値が上がる--
			if(divDic.ContainsKey(calendar))
			{
				int divCount = divDic[calendar];
				divDic[calendar] = divCount + 1;
			}
			//--見つからない時はカウントを基礎値で定める--
			else
			{
				// The first time a date appears its count is 0.
				divDic.Add(calendar , 0);
			}

			//--Eventは同フレーム複数存在する可能性があるので、被るときは末尾に(_02)などを付け解決--
			if(EventDic.ContainsKey(calendar))
			{
				// Names follow order in event_list, so three events on 20160310 are stored as
				// 20160310, 20160310_01 and 20160310_02. On a reload the same names recur and
				// replace the old entries.
				int divCount = divDic[calendar];
				
				string _calendar = divCount == 0 ? calendar : calendar + "_" + divCount.ToString("D2");

				if(EventDic.ContainsKey(_calendar))
				{
					EventDic[_calendar] = _json;
				}
				else
				{
					EventDic.Add(_calendar , _json);
				}
			}
			else
			{
				Debug.Log("SetEventList::" + calendar);
				
				EventDic.Add(calendar , _json);
			}
		}

		//--デバック処理--
		foreach(KeyValuePair<string, JsonData> data in EventDic)
		{
			Debug.Log("SetEventList::" + data.Key);
		}

		divDic.Clear();
	}
	
	//--通信が終了された時点--
	public bool GetLoadEnd()
    {
		// loadColoutine is the busy flag. Each load coroutine clears it on success; a failed
		// request returns without clearing it, and the connection's ERROR callback loads the Error
		// scene.
		return loadColoutine == null;
	}

	//--クリック有効フラグ--
	public bool GetCollisionF()
	{
		// True only when no load runs and the state is NONE, a bonus or a list move; IN, LEFT,
		// RIGHT and LOAD give false.
		bool flag = false;

		//--アクションが読み込み以外の場合のみ取得--
		if(GetLoadEnd())
		{
			switch(action)
			{
			case ACTION.NONE :
			case ACTION.DAY_BOUNUS :
			case ACTION.MONTH_BOUNUS :
			case ACTION.LIST_UP :
			case ACTION.LIST_DOWN :
				flag = true;
				break;
			}
		}

		return flag;
	}

	//--アクションフラグを取得--
	public bool GetAction_Flag()
	{
		return actionFlag;
	}
	
	//--日記ボーナスをオープンさせる日にちを取得--
	public string GetEventDay()
	{
		return eventDay;
	}
	
	//--一日のDayを取得--
	public string GetNowDay()
	{
		return nowDay;
	}

	//--現在日をJsonから取得する--
	public string GetTrueTime()
	{
		return trueDay;
	}

	//--現在日をJsonから取得する--
	public string GetTrueDay()
	{
		// Strips dashes and keeps the first eight characters, so a value starting 2016-03-10
		// yields 20160310.
		string true_ = trueDay;
		true_ = trueDay.Replace("-" , string.Empty);
		true_ = true_.Substring(0,8);

		return true_;
	}

	//--flash--
	public GameObject GetRes_ObjDia()
	{
		return res_objDia;
	}

	//--DateTime型で指定日にちを超えていたか--
	public bool GetTime(string thanTime_)
	{
		// True while the given yyyyMMdd day is today or later. 20160310 is parsed as 2016/03/10,
		// and the check is whether trueDay falls before midnight starting the next day. With
		// trueDay 2016-03-10 15:00 it is true; from 2016-03-11 it is false.
		string trunTime_ = GetTrueTime();
		string time_ = thanTime_;

		time_ = time_.Insert(4 ,"/");
		time_ = time_.Insert(7 ,"/");
		
		DateTime true_ = DateTime.Parse(trunTime_);
		DateTime time = DateTime.Parse(time_);
		
		time = time.AddDays(1);
		
		return true_ < time;
	}
	
	//--日付が最大月日を超えていたか--
	public bool GetMaxMonth(string managerDay_ , bool min_ = true)
	{
		// Months are counted from 2015, adding 12 per year after it. min_ true asks whether the
		// given month is January of the true year. false asks whether it is exactly two months
		// after the true month: with true 201603 at 15, 201605 at 17 passes.
		bool check_ = false;

		int trueMonth = GetConvert_Int(CALENDAR.MONTH,GetTrueDay());
		int trueYear = GetConvert_Int(CALENDAR.YEAR,GetTrueDay());
		int monMonth = GetConvert_Int(CALENDAR.MONTH,managerDay_);
		int monYear = GetConvert_Int(CALENDAR.YEAR,managerDay_);
		
		int mon = monMonth + (monYear - 2015) * 12;
		int now = trueMonth + (trueYear - 2015) * 12;

		if(min_)
		{
			check_ = mon == (trueYear - 2015) * 12 + 1;
		}
		else
		{
			check_ = now + 2 == mon;
		}

		return check_;
	}

	//--月の日数を出す--
	public int GetMonthDay(string managerDay_)
	{
		// Looks up Monthday and adds a day to February in any year divisible by 4, so 20160201
		// gives 29.
		int loopDay = -1;
		
		int oldMonth = GetConvert_Int(CALENDAR.MONTH, managerDay_);
		int oldYear = GetConvert_Int(CALENDAR.YEAR, managerDay_);
		
		loopDay = (int)Monthday[(MONTH)oldMonth - 1];
		
		if(oldMonth == 2 && oldYear % 4 == 0)
		{
			loopDay = loopDay + 1;
		}

		return loopDay;
	}
	
	//--現在のマネージャーの1ヶ月以前の日数を求める--
	public int GetAfterMonthDay(string managerDay_)
	{
		// Days in the month before the given one; January rolls back to December of the previous
		// year, so 20160101 gives 31.
		int month = GetConvert_Int(CALENDAR.MONTH , managerDay_) - 1;
		int year = GetConvert_Int(CALENDAR.YEAR , managerDay_);
		int loopDay = -1;

		if(month < 1)
		{
			year--;
			month = 12;
		}

		loopDay = (int)Monthday[(MONTH)month - 1];

		if(month == 2 && year % 4 == 0)
		{
			loopDay = loopDay + 1;
		}
		
		return loopDay;
	}
	
	//--日付が最大月日を超えていたか--
	public bool GetLimitDay(string nextDay_ , int i = 0)
	{
		//--スクロール制限を越えていない場合true--
		
		int YEAR_ = GetConvert_Int(CALENDAR.YEAR , GetTrueDay());
		// i 0 checks a scroll target. Any 2015 month except December is refused, and after a
		// single ±12 year adjustment, a month more than two past the true month is refused: with
		// true 20160315, 20160501 passes and 20160601 fails. i 1 refuses December 2015, and i 2
		// refuses two or more past the true month.
		int nextYEAR_ = GetConvert_Int(CALENDAR.YEAR , nextDay_);
		
		int MONTH_ = GetConvert_Int(CALENDAR.MONTH , GetTrueDay());
		int nextMONTH = GetConvert_Int(CALENDAR.MONTH , nextDay_);
		
		//--日付チェック(左側の判定)--
		if(i == 0)
		{
			//--スクロールした中で最大値が2015年_1月--
			if(nextYEAR_ == 2015 && nextMONTH != 12)
			{
				return false;
			}

			if(YEAR_ < nextYEAR_)
			{
				nextMONTH += 12;
			}
			else if(YEAR_ > nextYEAR_)
			{
				nextMONTH -= 12;
			}
			
			if(nextMONTH - MONTH_ > 2)
			{
				return false;
			}
		}
		//--日付チェック(右側の判定)--	強制 
		else if(i == 1)
		{
			//--2015年_12月サーバー開始日にゲートを突破できない様に--
			if(nextYEAR_ == 2015 && nextMONTH == 12)
			{
				return false;
			}
		}
		else if(i == 2)
		{
			if(YEAR_ < nextYEAR_)
			{
				nextMONTH += 12;
			}
			else if(YEAR_ > nextYEAR_)
			{
				nextMONTH -= 12;
			}
			
			if(nextMONTH - MONTH_ >= 2)
			{
				return false;
			}
		}
		
		return true;
	}
	
	//--センター判定を取得--
	public int GetManagerCenter(int itera_ = 0)
	{
		// Offsets the center slot by itera_ and wraps one step around the three slots: center 2
		// with +1 gives 0, and center 0 with -1 gives 2.
		int centerDiaryManager = center_DiaryManager + itera_;
		
		if(centerDiaryManager > obj_DiaryManager.Length - 1)
		{
			centerDiaryManager = 0;
		}
		
		else if(centerDiaryManager < 0)
		{
			centerDiaryManager = obj_DiaryManager.Length - 1;
		}
		
		return centerDiaryManager;
	}
	/// <summary>
	/// Returns the yyyyMM01 month itera_ months from nowDay_, moving the year at most once:
	/// 20161201 with +1 gives 20170101, and 20160101 with -2 gives 20151101. An empty nowDay_
	/// returns nowDay as stored, without the offset or day reset.
	/// </summary>
	public string GetManagerDay(int itera_ = 0 , string nowDay_ = "")
	{
		string day = string.Empty;

		if(nowDay_ == string.Empty)
		{
			nowDay_ = nowDay;
			day = nowDay;
		}

		int year = GetConvert_Int(CALENDAR.YEAR, nowDay_);
		int month = GetConvert_Int(CALENDAR.MONTH, nowDay_);
		int _day = 1;
		int itera_Year = 0;
		
		month = month + itera_;
		
		if(month > 12)
		{
			month = month - 12;
			itera_Year = 1;
		}

		else if(month < 1)
		{
			month = 12 + month;
			itera_Year = -1;
		}
		
		year = year + itera_Year;

		if(day == string.Empty)
		{
			day = year.ToString() + month.ToString("D2") + _day.ToString("D2");
		}
		
		return day;
	}
	/// <summary>
	/// Finds the cached month response using the same key rule as SetJsonDic; null when that month
	/// has not been loaded.
	/// </summary>
	public JsonData GetJsonData(string weekly_)
	{
		//--現在日(一番最初にDiaryManagerが読み込んだ当月のデータ)--
		string nowDay = this.nowDay;

		int nowYear = GetConvert_Int(CALENDAR.YEAR, nowDay);
		int weeklyYear = GetConvert_Int(CALENDAR.YEAR, weekly_);
		int weeklyMonth = GetConvert_Int(CALENDAR.MONTH, weekly_);

		JsonData json = null;

		//--数比較--
		if(nowYear != weeklyYear)
		{
			weeklyMonth = weeklyMonth + (weeklyYear - nowYear) * 12;
		}
				
		//--weeklyMonthのKeyでdicから探し返す--
		if(JsonDic.ContainsKey(weeklyMonth))
		{
			json = (JsonData)JsonDic[weeklyMonth];
		}

		return json;
	}
	/// <summary>
	/// event_count from the cached month, or 0 when the month is not cached.
	/// </summary>
	public int GetEventCount(string weekly_)
	{
		int eventCount = 0;

		//--現在日(一番最初にDiaryManagerが読み込んだ当月のデータ)--
		int nowYear = GetConvert_Int(CALENDAR.YEAR, nowDay);
		int weeklyYear = GetConvert_Int(CALENDAR.YEAR, weekly_);
		int weeklyMonth = GetConvert_Int(CALENDAR.MONTH, weekly_);
		
		//--数比較--
		if(nowYear == weeklyYear)
		{
			weeklyMonth = weeklyMonth + 0;
		}
		else
		{
			weeklyMonth = weeklyMonth + (weeklyYear - nowYear) * 12;
		}
		
		//--Json中に大本_monthがkeyにあり返って来た値を返す(無ければ0を返す)--
		if(JsonDic.ContainsKey(weeklyMonth))
		{
			JsonData json = GetJsonData(weekly_);
			
			int int_ = int.Parse(json["data"]["event_count"].ToString());
			
			eventCount = int_;
		}
		
		return eventCount;
	}

	//--Eventの数を行くつかの種類を見つけて返す--
	public int GetEventCountDay(string weekly_)
	{
		// Counts events stored under a date by probing date, date_01, date_02 and so on in
		// EventDic, stopping at the first gap or after 10.
		int eventCount = 0;
		
		string day_ = weekly_;
		
		for(int i = 0 ; i < 10 ; i++)
		{
			if(EventDic.ContainsKey(day_))
			{
				eventCount++;
				day_ = weekly_ + "_" + eventCount.ToString("D2");
			}
			else
			{
				return eventCount;
			}		
		}
		
		return eventCount;
	}
	
	//--Jsonデータの登録数をKeyの年と月で調べ返す--
	public int GetDataCount(string weekly_)
	{
		// data_count from the cached month, or -1 when the month is not cached.
		int loadSumCount = -1;
		
		//--現在日(一番最初にDiaryManagerが読み込んだ当月のデータ)--
		int nowYear = GetConvert_Int(CALENDAR.YEAR, nowDay);
		int weeklyYear = GetConvert_Int(CALENDAR.YEAR , weekly_);
		int weeklyMonth = GetConvert_Int(CALENDAR.MONTH , weekly_);
		
		//--数比較--
		if(nowYear == weeklyYear)
		{
			weeklyMonth = weeklyMonth;
		}
		else
		{
			weeklyMonth = weeklyMonth + (weeklyYear - nowYear) * 12;
		}
		
		//--Json中に大本_monthがkeyにあり返って来た値を返す(無ければ-1を返す)--
		if(JsonDic.ContainsKey(weeklyMonth))
		{
			JsonData json = JsonDic[weeklyMonth];
			
			int int_ = int.Parse(json["data"]["data_count"].ToString());
			
			loadSumCount = int_;
		}
		
		return loadSumCount;
	}
	
	//--年月日を文字列型で取得--
	public string GetConvert_Str(CALENDAR data_ , string weekly_)
	{
		// The string must be at least as long as the part asked for, or Substring throws.
		string getData = "-1";
		
		switch(data_)
		{
		case CALENDAR.YEAR :
			getData = weekly_.Substring(0,4);
			break;
		case CALENDAR.MONTH :
			getData = weekly_.Substring(4,2);
			break;
		case CALENDAR.DAY :
			getData = weekly_.Substring(6,2);
			break;
		}
		
		return getData;
	}

	//--年月日を整数型で取得--
	public int GetConvert_Int(CALENDAR data_ , string weekly_)
	{
		// Same cut as GetConvert_Str, parsed with int.Parse, so 20160307 with DAY gives 7; MAX
		// parses the default -1.
		int getData = 0;
		string int_ = "-1";
		
		switch(data_)
		{
		case CALENDAR.YEAR :
			int_ = weekly_.Substring(0,4);
			break;
		case CALENDAR.MONTH :
			int_ = weekly_.Substring(4,2);
			break;
		case CALENDAR.DAY :
			int_ = weekly_.Substring(6,2);
			break;
		}
		
		getData = int.Parse(int_);
		
		return getData;
	}

	/// <summary>
	/// Day entry indexed by SetDataList under its calendar_date, or null.
	/// </summary>
	public JsonData GetDataJson(string weekly_)
	{
		JsonData json = null;

		//--weeklyDayのKeyでdicから探し返す--
		if(DataDic.ContainsKey(weekly_))
		{
			json = (JsonData)DataDic[weekly_];
		}

		return json;
	}

	/// <summary>
	/// Event entry by its EventDic name, including suffixed names such as 20160310_01, or null.
	/// </summary>
	public JsonData GetEventJson(string weekly_)
	{
		JsonData json = null;
		
		//--weeklyDayのKeyでdicから探し返す--
		if(EventDic.ContainsKey(weekly_))
		{
			json = (JsonData)EventDic[weekly_];
		}
		
		return json;
	}
	
	//--DiaBounus--
	public DiaryDiaBounus GetDiaBounus()
	{
		return pnlDiaBounus;
	}

	//--イベントデータの更新--
	public void UpdataEventData(int[] type_ , string strDay_ , int eventCount_)
	{
		// Fills type_ with the distinct event types of one day, ordered by sort_id and padded with
		// -1. All of type_ is reset first.
		int[] type = new int[eventCount_];
		int[] sortId = new int[eventCount_];
		
		List<int> arrType_ = new List<int>();
		string listDay = strDay_;
		
		for(int i = 0 ; i < type.Length ; i++)
		{
			type[i] = -1;
			sortId[i] = -1;
			
			if(i < type_.Length)
			{
				type_[i] = -1;
			}
		}

		if(eventCount_ != 0)
		{
			int color = 5;
			
			//--Event数分初期配列に登録--
			for(int i = 0 ; i < eventCount_ ; i++)
			{
				if(i != 0)
				{
					strDay_ = listDay + "_" + i.ToString("D2");
				}
				
				// Event i is read from the plain date for i 0 and from date_01, date_02 and so on
				// after, matching SetEventList's naming.
				JsonData json = GetEventJson(strDay_);
				
				type[i] = int.Parse(json["type"].ToString());
				sortId[i] = int.Parse(json["sort_id"].ToString());
			}

			//--タイプ別にソート--
			for(int i = 0 ; i < eventCount_ - 1 ; i++)
			{
				// Bubble sort ascending by sort_id, moving each type along with its id.
				for(int j = eventCount_ - 1 ; j > i ; j--)
				{
					if(sortId[j - 1] > sortId[j] && sortId[j - 1] != -1)
					{
						
						int div = type[j];
						
						type[j] = type[j - 1];
						type[j - 1] = div;
						
						div = sortId[j];
						
						sortId[j] = sortId[j - 1];
						sortId[j - 1] = div;
					}
				}
			}
			
			// Types 3, 1, 3 with sort ids 2, 1, 3 sort to 1, 3, 3, and a three-slot type_ receives
			// 1, 3, -1.
			int _i = 0;
			//--被った場合はListに登録しない--
			for(int i = 0 ; i < type_.Length ; i++)
			{
				//--要素があれば--
				if(i < eventCount_)
				{
					//--Listに含まれていなかったなら--
					if(!arrType_.Contains(type[i]))
					{
						arrType_.Add(type[i]);
						
						type_[_i] = type[i];
						_i++;
					}
					else
					{
						continue;
					}
				}
				//--最大配列数以下終了時--
				else
				{
					type_[_i] = -1;
					_i++;
				}
			}
		}
	}

	//--イベントデータの更新--
	public void UpdataEventData(int[] type_ , string[] title_ , string[] url_ , int[] id_ , int[] is_read_ , int[] read_Flag_, string strDay_ , int eventCount_)
	{
		// Works like the first overload but keeps duplicates and keeps title, link URL, id,
		// is_read and read_flag aligned with each type through the sort. Its buffers hold five
		// entries, so it expects at most five events and output arrays of at most five, each at
		// least as long as type_.
		string[] title = new string[5];
		string[] url = new string[5];
		int[] type = new int[5];
		int[] sortId = new int[5];
		
		int[] id = new int[5];
		int[] is_read = new int[5];
		int[] read_Flag = new int[5];
		
		string listDay = strDay_;
		
		for(int i = 0 ; i < title.Length ; i++)
		{
			title[i] = null;
			url[i] = null;
			type[i] = -1;
			sortId[i] = -1;
			
			id[i] = -1;
			is_read[i] =  -1;
			read_Flag[i] = -1;
			
			if(i < type_.Length)
			{
				type_[i] = -1;
				title_[i] = null;
				url_[i] = null;
				id_[i] = -1;
				is_read_[i] = - 1;
				read_Flag_[i] = -1;
			}
		}
		
		if(eventCount_ != 0)
		{
			int maxCount = 5;
			
			//--Event数分初期配列に登録--
			for(int i = 0 ; i < eventCount_ ; i++)
			{
				if(i != 0)
				{
					strDay_ = listDay + "_" + i.ToString("D2");
				}
				
				JsonData json = GetEventJson(strDay_);
				
				type[i] = int.Parse(json["type"].ToString());
				sortId[i] = int.Parse(json["sort_id"].ToString());
				
				id[i] = int.Parse(json["id"].ToString());
				is_read[i] = int.Parse(json["is_read"].ToString());
				read_Flag[i] = int.Parse(json["read_flag"].ToString());
				
				//--見つからなかった場合--
				if(json.ContainsKey("title") && json["title"] != null)
				{
					// A missing or null title or link_url becomes an empty string.
					title[i] = json["title"].ToString();
				}
				else
				{
					title[i] = string.Empty;
				}
				
				//--見つからなかった場合--
				if(json.ContainsKey("link_url") && json["link_url"] != null)
				{
					url[i] = json["link_url"].ToString();
				}
				else
				{
					url[i] = string.Empty;
				}
			}
			
			//--タイプ別にソート--
			for(int i = 0 ; i < eventCount_ - 1 ; i++)
			{
				for(int j = eventCount_ - 1 ; j > i ; j--)
				{
					if(sortId[j - 1] > sortId[j] && sortId[j - 1] != -1)
					{
						int div = type[j];
						
						type[j] = type[j - 1];
						type[j - 1] = div;
						
						div = sortId[j];
						
						sortId[j] = sortId[j - 1];
						sortId[j - 1] = div;
						
						string div_ = url[j];
						
						url[j] = url[j - 1];
						url[j - 1] = div_;
						
						div_ = title[j];
						
						title[j] = title[j - 1];
						title[j - 1] = div_;
						
						div = id[j];
						
						id[j] = id[j - 1];
						id[j - 1] = div;
						
						div = is_read[j];
						
						is_read[j] = is_read[j - 1];
						is_read[j - 1] = div;
						
						div = read_Flag[j];
						
						read_Flag[j] = read_Flag[j - 1];
						read_Flag[j - 1] = div;
					}
				}
			}

			// Copies the sorted entries out; slots past eventCount_ keep the -1 or null reset
			// values.
			for(int k = 0 ; k < type_.Length ; k++)
			{
				type_[k] = type[k];
				title_[k] = title[k];
				url_[k] = url[k];
				id_[k] = id[k];
				is_read_[k] = is_read[k];
				read_Flag_[k] = read_Flag[k];
			}
		}
	}
	
	//--ツェラーの公式--
	public int GetCalcDayOfTheWeek()
	{
		// Day of the week of the true day by Zeller's congruence, 0 for Sunday through 6 for
		// Saturday, with January and February as months 13 and 14 of the previous year. Example:
		// 20160310 gives 2016 + 504 - 20 + 5 + 9 + 10 = 2524, and 2524 % 7 is 4, Thursday.
		int year_ = GetConvert_Int(CALENDAR.YEAR , GetTrueDay());
		int month_ = GetConvert_Int(CALENDAR.MONTH , GetTrueDay());
		int day_ = GetConvert_Int(CALENDAR.DAY , GetTrueDay());
		
		if(month_ > 2)
		{
			
		}
		else
		{
			year_--;
			month_ += 12;
		}

		//--ツェラーの公式--
		int sfz = year_ + year_ / 4 - year_ / 100 + year_ / 400 + (13 * month_ + 8) / 5 + day_;
		int dayOfTheWeek = sfz % 7;

		return dayOfTheWeek;
	}
	
	//--指定日にちでツェラーの公式--
	public int GetCalcDayOfTheWeek(int year_ , int month_ , int day_)
	{
		// Same formula for a given date. For 2016-01-01 it uses month 13 of 2015: 2015 + 503 - 20
		// + 5 + 35 + 1 = 2539, and 2539 % 7 is 5, Friday.
		if(month_ > 2)
		{
			
		}
		else
		{
			year_--;
			month_ += 12;
		}
		
		//--ツェラーの公式--
		int sfz = year_ + year_ / 4 - year_ / 100 + year_ / 400 + (13 * month_ + 8) / 5 + day_;
		int dayOfTheWeek = sfz % 7;
		
		return dayOfTheWeek;
	}
	
	//--基盤色を取得--
	public Color GetBaseColor(BaseColor baseColor_)
	{
		Color color;

		color = new Color();

		switch(baseColor_)
		{
		case BaseColor.TODAY :
			color = new Color(1, 1, 1, 1);
			break;
		case BaseColor.WEEKDAY :
			color = new Color(109f / 255f , 109f / 255f , 109f / 255f , 1);
			break;
		case BaseColor.SUNDAY :
			color = new Color(238f / 255f, 96f / 255f, 88f / 255f , 1);
			break;
		case BaseColor.SATURDAY :
			color = new Color(111f / 255f, 150f / 255f, 222f / 255f , 1);
			break;
		case BaseColor.LISTWEEKDAY :
			color = new Color(232f / 255f, 231f / 255f, 225f / 255f , 1);
			break;
		case BaseColor.NOMONTH :
			color = new Color(179f / 255f, 179f / 255f, 179f / 255f , 1);
			break;
		case BaseColor.COMPLATEDIA :
			color = new Color(1f, 1f, 1f, 1.0f);
			break;
		case BaseColor.NOCOMPLATEDIA :
			color = new Color(0f, 0f, 0f, 0.3f);
			break;
		case BaseColor.GETDIA :
			color = new Color(0.5f, 0.5f, 0.5f, 1f);
			break;
		}
		
		return color;
	}
	
	//--pnlDiaryWindowSize--
	public Vector2 GetWindowSize()
	{
		return pnl_Diary.GetWindowSize();
	}
	
	//--受けとり済みかチェック--
	public bool GetIs_Read(string weekly_Day ,bool priority_ = false)
	{
		// Scans the day's events in stored order and stops at the first whose result equals
		// priority_. An event yields false only when is_read is 0, read_flag is 1, it has a link
		// and its day is not past; missing fields count as 0 or no link. A day without events
		// returns !priority_.
		int eccount = GetEventCountDay(weekly_Day);
		bool out_ = !priority_;
		string _day = weekly_Day;
		
		//--イベントが何も登録されて無かったら早期リターン--
		if(eccount == 0)
		{
			return out_;
		}
		
		for(int i = 0 ; i < eccount ; i++)
		{
			//--Event取得--
			JsonData listJson = GetEventJson(_day);
			
			//--帰る値がnullの場合終了--
			if(listJson == null)
			{
				break;
			}
			
			//--"is_read"と"read_Flag"取得--
			int is_read = 0;
			int read_Flag = 0;
			string link_url = null;
			
			//--見つからなかった場合--
			if(listJson.ContainsKey("is_read") && listJson["is_read"] != null)
			{
				is_read = int.Parse(listJson["is_read"].ToString());
			}
			else
			{
				is_read = 0;
			}
			
			if(listJson.ContainsKey("read_flag") && listJson["read_flag"] != null)
			{
				read_Flag = int.Parse(listJson["read_flag"].ToString());
			}
			else
			{
				read_Flag = 0;
			}
			
			if(listJson.ContainsKey("link_url") && listJson["link_url"] != null)
			{
				link_url = listJson["link_url"].ToString();
			}
			else
			{
				link_url = string.Empty;
			}
			
			//--ドキュメントが一度も開けられて居なかったら指定信号をtrueから変更--
			out_ = is_read == 0 && read_Flag == 1 ? false : true;
			
			//--URLが無い場合は無条件でtrue--
			if(link_url == string.Empty)
			{
				out_ = true;
			}
			
			//--日にちが期間内か確認--
			if(!GetTime(weekly_Day))
			{
				out_ = true;
			}
			
			//--見つかり次第、終了させる--
			if(out_ == priority_)
			{
				break;
			}

			int drow = i + 1;
			_day = weekly_Day + "_" + drow.ToString("D2");
		}
		
		return out_;
	}


	//-----------------------------------------------------------------
	// coroutine
	//-----------------------------------------------------------------

	//--Json,通信読み込み--
	IEnumerator LoadJson()
	{
		string jsonPath = Application.dataPath + "/Resources/JsonData/CalandarData/Calendar.json";

		TextAsset jsonText = Resources.Load ("JsonData/CalendarData") as TextAsset;
		
		// Holds the shared button lock for the whole load.
		BtnManager.self.SetUsedBtn(true);
		
		// nowDay is still empty, so the first post sends no day, and its FINISH sets nowDay from
		// client_day.
		managerDay = string.Empty;
		
		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_DATA, Connect.ResultType.JSON, true, false, CB_DIARY_DATA);
		while (con.isActive)
			yield return null;
		
		// On error the coroutine stops without clearing loadColoutine, and CB_DIARY_DATA has
		// already started the move to the Error scene.
		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}

		// Each month is indexed right after its response, because CheckEvent in Init reads these
		// dictionaries.
		SetDataList(nowDay); //Dataをリスト化
		SetEventList(nowDay); //Eventをリスト化
		
		// The previous month and then the next one are fetched, so all three ring slots have
		// cached data before Init.
		managerDay = GetManagerDay(-1 ,nowDay);
		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_DATA, Connect.ResultType.JSON, true, false, CB_DIARY_DATA);
		while (con.isActive)
			yield return null;

		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}

		SetDataList(managerDay);
		SetEventList(managerDay);
		
		managerDay = GetManagerDay(1 ,nowDay);
		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_DATA, Connect.ResultType.JSON, true, false, CB_DIARY_DATA);
		while (con.isActive)
			yield return null;
		
		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}
		
		SetDataList(managerDay);
		SetEventList(managerDay);

		// The middle slot is the center when the blocks are built.
		center_DiaryManager = 1;
		
		Init();

		SoundConfig.SetCharID (AppConfig.CardCharID.MAX, false);

		seList_ = new string[]
		{
			SoundConfig.SE_ID[SoundConfig.SE_Type.CALENDER_DIA_GET],
			SoundConfig.SE_ID[SoundConfig.SE_Type.CALENDER_DIA_BOUNUS],
			SoundConfig.GetVoice(SoundConfig.VOICE_Type.CALENDER_MOVE)
		};

		// The two effects and the voice are downloaded and cached in seDic_ before PlaySe and
		// PlayVoice can be used.
		DownLoadManager.self.SetResource(seList_ , DownLoadManager.SIZE.MAX);
		DownLoadManager.self.LoadStart();

		while(!DownLoadManager.self.GetLoadEnd())
		{
			yield return null;
		}

		for(int s = 0 ; s < seList_.Length ; s++)
		{
			AudioClip audio_ = DownLoadManager.self.GetAudioClip(seList_[s] , DownLoadManager.SIZE.MAX);
			seDic_.Add(seList_[s] , audio_);
		}

		//--システム音--
		PlayVoice (SoundConfig.VOICE_Type.CALENDER_MOVE);

		//--状態を更新--
		UpdateUserStatus (UserJson);
		
		m_PageBaseMenuControl.OpenTutorial( AppConfig.TUTORIAL_ID.CARENDER , null);

		PnlLoading.self.EndLoad();
		
		BtnManager.self.SetUsedBtn(false);

		// Clearing the handle last marks loading done; None, In and the arrows respond from here
		// on.
		loadColoutine = null;
		
		yield break;
    }
	
	//--Json再読み込み--
	IEnumerator ReLoadJson()
	{
		PnlLoadingShort.self.LoadStart();

		BtnManager.self.SetUsedBtn(true);

		// Posts managerDay, the month UpdataData found uncached, and places the result in slot
		// afterDay before indexing it.
		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_DATA, Connect.ResultType.JSON, true, false, CB_DIARY_DATA);
		while (con.isActive)
			yield return null;
		
		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}

		obj_DiaryManager[afterDay].GetComponent<DiaryBlockManager>().SetManagerDay(managerDay);
		obj_DiaryManager[afterDay].GetComponent<DiaryBlockManager>().UpdataManager();

		SetDataList(managerDay);
		SetEventList(managerDay);

		UpdateUserStatus(UserJson);
		
		BtnManager.self.SetUsedBtn(false);

		loadColoutine = null;

		PnlLoadingShort.self.LoadEnd();
		
		yield return null;
    }

	//--DiaBounusが立った時の再読み込み--
	IEnumerator ReLoadDia()
	{
		PnlLoadingShort.self.LoadStart();
		
		BtnManager.self.SetUsedBtn(true);
		
		// Posts DIARY_ITEM for eventDay's month, after CB_DIARY_ITEM moves its day to 01, then
		// reloads that month with DIARY_DATA.
		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_ITEM, Connect.ResultType.JSON, true, false, CB_DIARY_ITEM);
		while (con.isActive)
			yield return null;
		
		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}
		
		int year_ = GetConvert_Int(CALENDAR.YEAR, eventDay);
		int month_ = GetConvert_Int(CALENDAR.MONTH, eventDay);
		int day_ = 1;

		//--最初やイベント日を更新--
		eventDay = year_.ToString() + month_.ToString("D2") + day_.ToString("D2");
		// Day 01 also removes the 00 marker that makes Month_Bounus start this coroutine.
		managerDay = eventDay;
		
		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_DATA, Connect.ResultType.JSON, true, false, CB_DIARY_DATA);
		while (con.isActive)
			yield return null;
		
		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}

		BtnManager.self.SetUsedBtn(false);

		loadColoutine = null;

		PnlLoadingShort.self.LoadEnd();
		
		yield return null;
	}

	//--URLの読み込み--
	IEnumerator Set_Read()
	{
		PnlLoadingShort.self.LoadStart();

		BtnManager.self.SetUsedBtn(true);
		
		// Posts the read flag for id, reloads the center month, sets openURL and only then opens
		// the browser.
		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_SET_READ, Connect.ResultType.JSON, true, false, CB_SET_READ);
		while (con.isActive)
			yield return null;
		
		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}
		
		string day_ = obj_DiaryManager[GetManagerCenter()].GetComponent<DiaryBlockManager>().GetManagerDay();
		int year_ = GetConvert_Int(CALENDAR.YEAR, day_);
		int month_ = GetConvert_Int(CALENDAR.MONTH, day_);
		int day = 1;
		
		day_ = year_.ToString() + month_.ToString("D2") + day.ToString("D2");
		managerDay = day_;

		con = GetConnect().Post(ConnectConfig.ApiType.DIARY_DATA, Connect.ResultType.JSON, true, false, CB_DIARY_DATA);
		while (con.isActive)
			yield return null;
		
		if(con.errorType != Connect.ErrorTypeID.None)
		{
			yield break;
		}

		SetDataList(managerDay);
		SetEventList(managerDay);
		
		//--URLが開かれた--
		openURL = true;

		BtnManager.self.SetUsedBtn(false);

		Platform.OpenBrowser(Url);

		loadColoutine = null;
		
		yield return null;
	}

	//-----------------------------------------------------------------
	// connect
	//-----------------------------------------------------------------
	
	//--通信日記Data--
	public void CB_DIARY_DATA(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
		case ConnectStatus.INIT:
			// The day field is sent only once nowDay is known, so the very first request lets the
			// server choose the month.
			if(nowDay != string.Empty)
			{
				container.post.Add("day" , managerDay);
            }

		    break;
				
		case ConnectStatus.VALIDATE:
		    break;

		case ConnectStatus.FINISH:
			string www = container.www.text;
			JsonData json = JsonMapper.ToObject(www);

			Debug.Log(www);

			//--nullが原因のDay参照--
			if(nowDay == string.Empty)
			{
				//--server日付--
				nowDay = json["data"]["client_day"].ToString();
				
				// The first response's client_day becomes nowDay, the base year of every JsonDic
				// key.
				SetJsonDic(nowDay, json);
			}
			else
			{
				string key_ = json["data"]["client_day"].ToString();
				
				SetJsonDic(key_, json);
			}
			
			// Every response refreshes trueDay and UserJson, so GetTrueDay follows the latest
			// reply.
			trueDay = json["user_data"]["ndate"].ToString();
			UserJson = json;

			oldDia = int.Parse(json["user_data"]["diamond"].ToString());

			break;

		case ConnectStatus.ERROR:
			LoadTransition.Load ("Error", LoadTransition.FADE_TIME, Color.white);
			break;
		}
    }


	//--通信日記Item--
	public void CB_DIARY_ITEM(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
		case ConnectStatus.INIT:
			//--イベント日を月初めに揃える--
			string day = GetEventDay();
			// Normalizes eventDay to the first of its month before sending it as day.
			int year_ = GetConvert_Int(CALENDAR.YEAR, day);
			int month_ = GetConvert_Int(CALENDAR.MONTH, day);
			int day_ = 1;

			eventDay = year_.ToString() + month_.ToString("D2") + day_.ToString("D2");
			con.post.Add("day" , eventDay);
			break;
				
		case ConnectStatus.VALIDATE:
		    break;

		case ConnectStatus.FINISH:
			string www = container.www.text;
			JsonData json = JsonMapper.ToObject(www);

			UserJson = json;

			Debug.Log(www);

			// Diamond count after the item request; oldDia keeps the value from DIARY_DATA.
			newDia = int.Parse(json["user_data"]["diamond"].ToString());
			break;

		case ConnectStatus.ERROR:
			LoadTransition.Load ("Error", LoadTransition.FADE_TIME, Color.white);
			break;
		}
    }

	//--URL使用フラグ--
	public void CB_SET_READ(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat)
		{
		case ConnectStatus.INIT:
			// Sends the id stored by SendData.
			container.post.Add("id" , id.ToString());
			break;

		case ConnectStatus.VALIDATE:
		    break;
		    
		case ConnectStatus.FINISH:
			string www = container.www.text;
			JsonData json = JsonMapper.ToObject(www);

			UserJson = json;

			Debug.Log(www);

			break;

		case ConnectStatus.ERROR:
			LoadTransition.Load ("Error", LoadTransition.FADE_TIME, Color.white);
			break;
		}
    }
}
