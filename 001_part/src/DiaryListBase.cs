using UnityEngine;

/// <summary>
/// One row of the diary's day list (the DiaryListManager.res_Obj prefab); the list holds 31 of
/// them, one per day. A row shows its date and weekday and up to five events of that day, grows
/// with the number of events, and opens an event's link through PnlDiaryControl.SendData.
/// </summary>
public class DiaryListBase : MonoBehaviour {

	//---------------------
	// 定数
	//---------------------
	/// <summary>
	/// PnlDiaryControl.UpdataEventData works on five slots; more would overrun its buffers.
	/// </summary>
	private const int	eventMax		= 5;

	// 曜日 (ツェラーの公式: 0 = 日曜日)
	private readonly string[]	weekName	= new string[] { "日", "月", "火", "水", "木", "金", "土" };

	// 親スクリプト
	private PnlDiaryControl		diary_Control;
	private DiaryListManager	diary_List;

	// 部品
	[SerializeField]
	private UILabel				lblDay;								// 日付
	[SerializeField]
	private UILabel				lblWeek;							// 曜日
	[SerializeField]
	private UISprite			sprBG;								// 背景（高さをイベント数に合わせる）
	[SerializeField]
	private GameObject[]		objEvent		= new GameObject[5];	// イベント行
	[SerializeField]
	private UILabel[]			lblEvent		= new UILabel[5];		// イベントのタイトル
	[SerializeField]
	private UISprite[]			sprEventIcon	= new UISprite[5];		// イベントの種類アイコン
	[SerializeField]
	private GameObject[]		objNoRead		= new GameObject[5];	// 未読マーク
	[SerializeField]
	private UIDragScrollView[]	dragScrollView	= new UIDragScrollView[0];	// リストのスクロールに渡す

	// 大きさ
	[SerializeField]
	private float				baseSizeY		= 100.0f;			// イベントが1件以下の行の高さ
	[SerializeField]
	private float				eventSizeY		= 50.0f;			// 2件目以降のイベント1件分の高さ

	// 日付 (yyyyMMdd)
	[SerializeField]
	private string				listDay;

	// イベント (UpdataEventDataで sort_id 順に埋まる。空きは -1 / null)
	private int[]				type			= new int[5];
	private string[]			title			= new string[5];
	private string[]			url				= new string[5];
	private int[]				id				= new int[5];
	private int[]				is_read			= new int[5];
	private int[]				read_Flag		= new int[5];
	private int					eventCount		= 0;

	//---------------------
	// 初期化
	//---------------------
	/// <summary>
	/// Fills the row from the diary's cached data. Called again to refresh it (after a read
	/// event, or when the list turns to another month).
	/// </summary>
	public void Init(PnlDiaryControl diary_Control_, DiaryListManager diary_List_)
	{
		diary_Control	= diary_Control_;
		diary_List		= diary_List_;

		// Lets a drag on this row scroll the list.
		for (int i = 0; i < dragScrollView.Length; i++) {
			if (dragScrollView[i] != null) {
				dragScrollView[i].scrollView = diary_List.GetScrollView();
			}
		}

		ChangeDay();
		ChangeEvent();
	}

	// 日付と曜日
	void ChangeDay()
	{
		int month	= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.MONTH, listDay);
		int day		= diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.DAY, listDay);
		// The list's own year (DiaryListManager.GetYear) with this row's month and day.
		int week	= diary_List.GetCalcWeek(month, day);

		Color weekColor = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.LISTWEEKDAY);
		switch (week) {
			case 0:
				weekColor = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.SUNDAY);
				break;
			case 6:
				weekColor = diary_Control.GetBaseColor(PnlDiaryControl.BaseColor.SATURDAY);
				break;
		}

		// "12/5" and "(土)"; the unread mark follows the date like the calendar cell's.
		string strDay = month.ToString() + "/" + day.ToString();
		if (!diary_Control.GetIs_Read(listDay, false)) {
			strDay += " 未";
		}

		if (lblDay != null) {
			lblDay.text		= strDay;
		}
		if (lblWeek != null) {
			lblWeek.text	= "(" + weekName[week] + ")";
			lblWeek.color	= weekColor;
		}
	}

	// その日のイベント
	void ChangeEvent()
	{
		eventCount = Mathf.Min(eventMax, diary_Control.GetEventCountDay(listDay));
		diary_Control.UpdataEventData(type, title, url, id, is_read, read_Flag, listDay, eventCount);

		// An event is unread while it has a link, is_read is 0, read_flag is 1 and its day has
		// not passed (the same test as PnlDiaryControl.GetIs_Read). GetTime is asked only when
		// there are events: the hidden rows past the month's end (e.g. 0230) are no real date.
		bool inTime = (eventCount > 0) && diary_Control.GetTime(listDay);

		for (int i = 0; i < eventMax; i++) {
			bool active = i < eventCount;
			if (i < objEvent.Length && objEvent[i] != null) {
				objEvent[i].SetActive(active);
			}
			if (!active) {
				continue;
			}
			if (i < lblEvent.Length && lblEvent[i] != null) {
				lblEvent[i].text = (title[i] == null) ? string.Empty : title[i];
			}
			if (i < sprEventIcon.Length && sprEventIcon[i] != null) {
				sprEventIcon[i].spriteName = GetIconName(type[i]);
			}
			if (i < objNoRead.Length && objNoRead[i] != null) {
				bool noRead = is_read[i] == 0 && read_Flag[i] == 1 && !string.IsNullOrEmpty(url[i]) && inTime;
				objNoRead[i].SetActive(noRead);
			}
		}

		if (sprBG != null) {
			sprBG.height = (int)GetWgtSize_Y();
		}
	}

	// イベントの種類のアイコン (DiaryBlockBaseと同じ画像)
	string GetIconName(int type_)
	{
		switch (type_) {
			case 1:	return "06_icon00";		// ANIME
			case 3:	return "06_icon01";		// NEWS
			case 4:	return "06_icon02";		// BIRTH_DAY
			case 2:	return "06_icon03";		// COMIC
		}
		return string.Empty;
	}

	//---------------------
	// イベントのタップ
	//---------------------
	/// <summary>
	/// Opens event index (0-4) of this day: PnlDiaryControl.SendData marks an unread, current
	/// event read on the server before the browser opens. Ignored while the diary does not take
	/// taps (GetCollisionF), and for an empty slot or an event without a link.
	/// </summary>
	public void OnClick_Event(int index)
	{
		if (diary_Control == null || !diary_Control.GetCollisionF()) {
			return;
		}
		if (index < 0 || index >= eventCount || string.IsNullOrEmpty(url[index])) {
			return;
		}

		int day = diary_Control.GetConvert_Int(PnlDiaryControl.CALENDAR.DAY, listDay);
		diary_Control.SendData(id[index], is_read[index], url[index], day);
	}

	// NGUIのボタン (onClick) から呼ぶ用
	public void OnClick_Event0() { OnClick_Event(0); }
	public void OnClick_Event1() { OnClick_Event(1); }
	public void OnClick_Event2() { OnClick_Event(2); }
	public void OnClick_Event3() { OnClick_Event(3); }
	public void OnClick_Event4() { OnClick_Event(4); }

	//GET,SET
	/// <summary>
	/// The day of this row, yyyyMMdd.
	/// </summary>
	public void SetListDay(string listDay_) { listDay = listDay_; }

	/// <summary>
	/// The row's height: baseSizeY (100) with up to one event, plus eventSizeY for each further
	/// event. Before Init it is baseSizeY.
	/// </summary>
	public float GetWgtSize_Y()
	{
		return baseSizeY + eventSizeY * Mathf.Max(0, eventCount - 1);
	}
}
