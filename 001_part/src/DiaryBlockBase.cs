/*
 * Represents one day cell in a diary calendar grid. Init stores the parent controller and manager
 * and hooks the cell into the scroll view. InitEvent then picks the background sprite, hides every
 * icon and bonus sprite, and rebuilds them from the day's data in ChangeBounus, ChangeColor and
 * ChangeIcon. blockDay must already hold the cell's date (via SetBlockDay or the serialized field)
 * when Init runs, since every lookup is keyed on it. Update then drives a small timed state
 * machine: LOAD waits 0.5 s, then ChangeEvent either starts the day-bonus pop animation or waits
 * for the shared diamond bonus to end, and both paths clear the controller's action flag.
 */
using UnityEngine;
using LitJson;

public class DiaryBlockBase : MonoBehaviour {

	// アクションの管理
	private enum ACTION
	{
		NONE,
		LOAD,		
		DAY_BOUNUS,
		MONTH_BOUNUS,
	};
	// ボーナス日用大項目
	private enum BOUNUSTYPE
	{
		NONE,
		DAY_BOUNUS,
		DIAMOND_BOUNUS,
	}
	// ボーナス日用小項目
	private enum BOUNUS
	{
		LOGIN	= 1,
		MUSIC	= 2,
		GACHA	= 4,
		QUIZ	= 8,
	}
	// イベント用項目
	private enum ICON
	{
		NONE,
		ANIME,
		COMIC,
		NEWS,
		BIRTH_DAY,
	}

	/// <summary>
	/// Five bonus sprites: indices 0–3 are the login, music, gacha and quiz stars (bits 1, 2, 4, 8
	/// as in BOUNUS), and index 4 is the completion or diamond marker that ChangeBounus and the
	/// animations address directly.
	/// </summary>
	private const int dayBounusMax = 5;
	private const int iconMax = 4;

	// 親スクリプト
	[SerializeField]
	PnlDiaryControl		diary_Control;
	[SerializeField]
	DiaryBlockManager	diary_Manager;
	[SerializeField]
	UIDragScrollView	dragScrollView;

	// 部品
	[SerializeField]
	UILabel	lblDay;
	[SerializeField]
	UISprite	sprBG;
	[SerializeField]
	UISprite	sprBackLine;
	[SerializeField]
	int			thisWeek;

	[SerializeField]
	UISprite[]	sprDayBounus = new UISprite[5];		
	[SerializeField]
	UnityEngine.GameObject		objDayBounus;
	[SerializeField]
	UISprite[]	sprIcon		 = new UISprite[4];
	[SerializeField]
	UnityEngine.GameObject		objIcon;
		
	// アクション制御			
	[SerializeField]
	ACTION	action;
	/// <summary>
	/// Seconds since actionStartTime, refreshed every Update; SetAction resets the start so each
	/// state times from its own entry.
	/// </summary>
	float	actionCalcTime;
	float	actionStartTime;
	
	// 日付
	[SerializeField]
	string	blockDay;
	
	// ボーナス日
	[SerializeField]
	BOUNUSTYPE	bounusType;
	
	// アイコン
	int[]	typeID = new int[4];	
	
	// 初期化
	public void Init(PnlDiaryControl diary_Control_, DiaryBlockManager block_Manager_, UIScrollView view_,int thisWeek_,int i)
	{		
		diary_Control	= diary_Control_;
		diary_Manager	= block_Manager_;
		SetScrollView(view_);
		thisWeek		= thisWeek_;
		
		// Both timers start at zero here; SetAction below resets the start again, so LOAD's 0.5 s
		// wait counts from the end of Init.
		actionStartTime	= Time.realtimeSinceStartup;
		actionCalcTime	= Time.realtimeSinceStartup - actionStartTime;

		// InitEvent runs first so bounusType is already decided when LOAD's timer expires and
		// ChangeEvent reads it.
		InitEvent(i);
		SetAction(ACTION.LOAD);
		
		
	}
	
	// イベトで何するか
	public void InitEvent(int i)
	{
		// 背景色
		int j = i%2;
		// Cells alternate by index parity, and odd cells from index 35 on get a suffix, e.g. i=36
		// gives "00_bg" and i=37 gives "01_bg_02".
		string tmp_str = j.ToString("D2") + "_bg";
		if ( j == 1 && i >= 35) {
			tmp_str += "_02";
		}
		sprBG.spriteName 		= tmp_str;
		
		// 差分で表示される
		for(int k = 0; k < sprIcon.Length; k++) {
			// Everything starts hidden; the Change methods below re-enable only what the day's
			// data calls for.
			sprIcon[k].gameObject.SetActive(false);
		}
		for(int k = 0; k < sprDayBounus.Length; k++) {
			sprDayBounus[k].gameObject.SetActive(false);
		}
		
		// その日のコンプリート状態
		ChangeBounus();
		
		// 文字とかの色と背景線
		ChangeColor();
				
		// 日付けが何の日か
		ChangeIcon();		
		
	}
	
	// すたーと関数
	void Start () {
				
	}
	
	// Update is called once per frame
	void Update () {
		actionCalcTime	= Time.realtimeSinceStartup - actionStartTime;
		NowAction();
	}
	
	void OnDestroy()
	{
		UnityEngine.Object.Destroy(gameObject);
	}
	
	// アクション制御
	void NowAction()
	{		
		switch(action) {
			case ACTION.NONE:
				None();
				break;
			case ACTION.LOAD:
				Load();
				break;
			case ACTION.DAY_BOUNUS:
				Day_Bounus();
				break;
			case ACTION.MONTH_BOUNUS:
				Month_Bounus();
				break;
		}
	}
	void None()
	{
	}
	void Load()
	{
		// Once 0.5 s has passed, ChangeEvent is called each frame while action stays LOAD; with
		// bounusType NONE it changes nothing.
		if ( actionCalcTime > 0.5f ) {
			ChangeEvent();
		}
	}
	void Day_Bounus()
	{
		// Shrinks the marker from ChangeEvent's scale 5 toward 1 at a rate of 5·deltaTime per
		// frame; after 1 s the cell goes idle and the controller's action flag is cleared so
		// clicks are accepted again.
		sprDayBounus[4].transform.localScale	= Vector3.Lerp(sprDayBounus[4].transform.localScale,Vector3.one,5.0f*Time.deltaTime);		
		if ( actionCalcTime > 1.0f ) {
			SetAction(ACTION.NONE);
			diary_Control.SetAction_Flag(false);
		}
	}
	void Month_Bounus()
	{
		// ボーナスが終わってるかを見る
		if ( diary_Control.GetDiaBounus().GetDiaEndFlag() ) {
			SetAction(ACTION.NONE);
			diary_Control.SetAction_Flag(false);
		}
	}
	
	
	// その日の状態変更
	void ChangeBounus()
	{		
		// 違う日なら
		JsonData	tmp_data	= diary_Control.GetDataJson(blockDay);
		string		nowDay 		= diary_Control.GetNowDay();
		string		eventDay	= diary_Control.GetEventDay();
		// 初期設定
		sprDayBounus[4].color	= diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.COMPLATEDIA);
		objDayBounus.SetActive(false);
		
		// データが無ければはブロック作れないパターン
		if ( tmp_data == null) {
			return;
		}
		
		// 月日の切り分け
		int blockM = diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,blockDay);
		// Month numbers come from the controller's parser; a cell outside the manager's displayed
		// month returns before any bonus sprite is shown.
		int managerM = diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,diary_Manager.GetManagerDay());
		int eventM	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,eventDay);
		int eventD	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.DAY,eventDay);
		int nowM	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,diary_Control.GetTrueDay());
		
		// 違う月の場合は処理ない
		if ( blockM != managerM ) {
			return;
		}
		
		// ビット演算しときます
		int tmpInt = (!tmp_data.ContainsKey("comp_flag") || tmp_data["comp_flag"] == null)?0:int.Parse(tmp_data["comp_flag"].ToString());
		if ( tmpInt == 1) {
			tmpInt = 15;
		} else {
			if ( int.Parse(tmp_data["login"].ToString()) == 1) {
				tmpInt += 1;
			}
			if ( int.Parse(tmp_data["music"].ToString()) == 1) {
				tmpInt += 2;
			}
			if ( int.Parse(tmp_data["gacha"].ToString()) == 1) {
				tmpInt += 4;
			}
			if ( int.Parse(tmp_data["quiz"].ToString()) == 1) {
				tmpInt += 8;
			}
		}
		// 日用
		int maxInt = 1;
		
		bounusType = BOUNUSTYPE.NONE;
		
		// 月が同じだったらこの処理
		if ( blockM == managerM) {
			// The loop covers stars 0–3 only; star 4 is the marker.
			int blockD	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.DAY,blockDay);
			// 星の数だけ回す
			for(int i = 0; i < dayBounusMax-1; i++) {
				// コンプリート状態なら全部とるんだよ
				if ( tmpInt == 15) {
					// コンプリートブロックだよ
					sprDayBounus[4].gameObject.SetActive(true);
					sprDayBounus[4].color = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.COMPLATEDIA);
					// On a complete day the stars are hidden and marker 4 shows. Event day 0 in
					// the block's month marks a diamond bonus. A later event month shows the
					// marker in the already-collected GETDIA colour. Otherwise the days are
					// compared: with event day 10, the 12th becomes a DAY_BOUNUS and the 8th a
					// plain marker.
					if ( eventD == 0 ) {
						// 同じ月ならmusicだったらdiaにするよ
						if ( eventM == blockM ) {
							sprDayBounus[i].gameObject.SetActive(false);
							sprDayBounus[4].gameObject.SetActive(true);
							bounusType	= BOUNUSTYPE.DIAMOND_BOUNUS;
						}
					} else if ( eventM > blockM ) {
						// 過ぎたmusic
						sprDayBounus[i].gameObject.SetActive(false);
						sprDayBounus[4].gameObject.SetActive(true);
						sprDayBounus[4].color = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.GETDIA);
					}else if ( blockD > eventD ) {
						sprDayBounus[i].gameObject.SetActive(false);
						bounusType	= BOUNUSTYPE.DAY_BOUNUS;
					}else if ( blockD <= eventD ) {
						sprDayBounus[i].gameObject.SetActive(false);
						sprDayBounus[4].gameObject.SetActive(true);
					} 
				} else {
					// On an incomplete day the marker takes the not-complete colour and each star
					// shows only if its bit is set, e.g. 9 lights stars 0 and 3.
					sprDayBounus[4].gameObject.SetActive(true);
					sprDayBounus[4].color = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.NOCOMPLATEDIA);
					
					if ((tmpInt&maxInt) != 0 ) {
						sprDayBounus[i].gameObject.SetActive(true);
					}
					
					maxInt*= 2;
				}
			}
		}
		
		switch(bounusType) {
			case BOUNUSTYPE.DAY_BOUNUS:
				// A day-bonus marker starts at scale zero, so it stays invisible until ChangeEvent
				// pops it to 5 and Day_Bounus eases it back to 1.
				sprDayBounus[4].transform.localScale	= Vector3.zero;
				break;
			case BOUNUSTYPE.DIAMOND_BOUNUS:
				sprDayBounus[4].transform.localScale	= Vector3.one;
				// Adds one pending diamond to the manager, which OnHoverOver takes back on
				// collection. It then parents an EffectDia instance at the marker's origin and
				// registers it under this day with the controller's bonus object that Month_Bounus
				// polls.
				diary_Manager.SetDiaBounus(1);
				
				UnityEngine.GameObject tmp	= (UnityEngine.GameObject)Instantiate( diary_Control.GetRes_ObjDia() );
				tmp.transform.parent	= sprDayBounus[4].transform;
				tmp.transform.localPosition	= Vector3.zero;
				tmp.transform.localScale	= Vector3.one;
				diary_Control.GetDiaBounus().SetDia(blockDay,tmp.GetComponent<EffectDia>());
				break;
		}
	}
	
	// すげーイベントっちまうんだよなー
	void ChangeIcon()
	{
		// With no event data for the day, all icons stay hidden from InitEvent.
		JsonData tmp_data			= diary_Control.GetEventJson(blockDay);
		
		// データ無いかの見
		if ( tmp_data == null) {
			return;
		}

		// イベントの種類次第で表示する画像が違う
		int picType	= int.Parse(tmp_data["type"].ToString());
		// ビット演算しとく
		int maxInt	= 1;
		int countInt= 0;
		
		int mMonth	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,blockDay);		
		int nMonth	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,diary_Manager.GetManagerDay());		
		
		// とりあえず作る今日が入ってる月を知りたい・・・・・
		int dayCount = diary_Control.GetEventCountDay(blockDay);
		diary_Control.UpdataEventData(typeID,blockDay,dayCount);
		for (int i = 0; i < sprIcon.Length; i++ ) {
			// その月じゃなければ表示しない
			if ( mMonth != nMonth ) {
				sprIcon[i].gameObject.SetActive(false);
				continue;
			}
						
			// 表示するか否か
			int tmpID	= (int)typeID[i];
			
			sprIcon[i].gameObject.SetActive(true);
			switch( (ICON)tmpID ) {
				case ICON.ANIME:
					sprIcon[i].spriteName	= "06_icon00";
					break;
				case ICON.NEWS:
					sprIcon[i].spriteName	= "06_icon01";
					break;
				case ICON.BIRTH_DAY:
					sprIcon[i].spriteName	= "06_icon02";
					break;
				case ICON.COMIC:
					sprIcon[i].spriteName	= "06_icon03";
					break;
				default:
					sprIcon[i].gameObject.SetActive(false);
					break;
			}
		}
	}
	
	// 色変更
	void ChangeColor()
	{
		// 切り分け
		string nowDay		= diary_Control.GetTrueDay();
		string managerDay	= diary_Manager.GetManagerDay();
		int		tmpDay 		= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.DAY,blockDay);
		int blockM	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,blockDay);
		int managerM= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,managerDay);
		
		
		// スプライトマスク適応値
		int sprId = 2;
		// 切り分け
		int firstNum = tmpDay/10;
		// Splits the day into tens and units, so the label reads "7" for day 7 and "17" for day 17
		// with no leading zero.
		int lastNum = tmpDay%10;
		
		// ボーダーの設定
		sprBackLine.gameObject.SetActive(false);
		
		// ラベルのポジション
		float labelFloat = -25.0f;
		float labelUp	 = 40.0f;
		Vector3 labelUpV		= new Vector3(0.0f,labelUp,0.0f);
		
		Color	labelColor		= diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.WEEKDAY);
		Color	borderColor		= diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.WEEKDAY);
		// Outside the manager's month the label uses NOMONTH and gets no weekday colour, today
		// line or unread marker. Inside it, thisWeek 6 gives the Saturday colour and 0 the Sunday
		// colour, other values keep WEEKDAY, and today's cell gets a white label with its back
		// line shown.
		if ( blockM != managerM)			{			
			labelColor	= diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.NOMONTH);					
		} else {
			// 月が同じなら、とりあえず曜日の決め
			switch(thisWeek) {
				case 6:
					labelColor		= diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.SATURDAY);					
					borderColor		= labelColor;
					sprId 			= 3;
					break;
				case 0:
					labelColor		= diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.SUNDAY);					
					borderColor		= labelColor;
					sprId 			= 1;
					break;
			}
			
			// 今日だったら色だよ
			if ( nowDay == blockDay ) {
				labelColor		= Color.white;
				sprBackLine.gameObject.SetActive(true);
			}
		}
		
		// 月日だけだよ
		string strLabel = (firstNum == 0 ) ? lastNum.ToString() : firstNum.ToString() + lastNum.ToString();
		// ノー副生中
		string noRead	= "未";
		// The marker is left-padded to 6 characters after single-digit days and to 4 after
		// two-digit days. It is appended only when GetIs_Read reports the day unread and the block
		// is in the manager's month.
		noRead		= ( firstNum == 0 ) ? noRead.PadLeft(6,' ') : noRead.PadLeft(4,' ');
		if ( !diary_Control.GetIs_Read(blockDay,false) && blockM == managerM ) {
			strLabel += noRead;
		}
		
		// 色とか入れるよ
		lblDay.transform.localPosition	= labelUpV;
		lblDay.color					= labelColor;
		lblDay.text						= strLabel;
		sprBackLine.color				= borderColor;
		
	}
	
	void ChangeEvent()
	{
		switch(bounusType) {					
			case BOUNUSTYPE.NONE:
				break;
			case BOUNUSTYPE.DAY_BOUNUS:					
				sprDayBounus[4].transform.localScale	= Vector3.one*5.0f;
				SetAction(ACTION.DAY_BOUNUS);
				break;
			case BOUNUSTYPE.DIAMOND_BOUNUS:
				sprDayBounus[4].transform.localScale	= Vector3.one*1.0f;
				SetAction(ACTION.MONTH_BOUNUS);
				break;			
		}
		
	}
	
	public void OnClick_Diary()
	{
		Debug.Log ("OnClick_Diary_0");
		// Clicks are ignored while the controller's action flag or the global button lock is set.
		// The lock is held only around SetList, which runs only for cells in the manager's month.
		if ( diary_Control.GetAction_Flag() ) {
			return;
		}
		
		Debug.Log ("OnClick_Diary_1");
		// ボタンフラグによって押せる押せないを管理
		if ( BtnManager.self.GetUsedBtn() ) {
			return;
		}
		
		Debug.Log ("OnClick_Diary_2");
				
		// 同じ月だったら
		BtnManager.self.SetUsedBtn(true);
		
		string	managerDay	= diary_Manager.GetManagerDay();
				
		int blockM	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,blockDay);
		int managerM= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH,managerDay);
		if ( blockM == managerM ) {
			// 必殺	Listを見ての判定
			diary_Control.SetList(blockDay);
		}
		BtnManager.self.SetUsedBtn(false);
	}
	
	// ボーナス日限定
	public void OnHoverOver()
	{
		// Acts only while this cell waits in MONTH_BOUNUS and the bonus object's action flag is
		// false. It collects the diamond by taking one back from the manager, recolouring the
		// marker to GETDIA and starting the collect animation for this day.
		if ( action == ACTION.MONTH_BOUNUS ) {
			Debug.Log ("OnHoverOver");
			// フラグが最終折り返しだったら if ( 状態)
			if ( !diary_Control.GetDiaBounus().GetDiaActionFlag() ) {
				diary_Manager.SetDiaBounus(-1);
				
				// 色だけ変える
				sprDayBounus[4].color	= diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.GETDIA);
				// ダイヤアニメ追加
				diary_Control.GetDiaBounus().GetDia(blockDay);
			}
		}
	}
	
	// アクションセット
	void SetAction(ACTION action_)
	{
		// Restarts the timer so the new state's thresholds (0.5 s, 1 s) count from now.
		actionStartTime = Time.realtimeSinceStartup;
		action = action_;
	}
	
	// ブロックの日付セット
	public void SetBlockDay(string blockDay_)
	{
		blockDay = blockDay_;
	}
	// スクロールビューセット
	public void SetScrollView(UIScrollView view_)
	{
		// Lets drags that start on this cell scroll the given view.
		dragScrollView.scrollView = view_;
	}
	

}
