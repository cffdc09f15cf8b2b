/*
 * Runs the alarm settings panel around one Alarm record in data, which is loaded from and written
 * to PlayerPrefs, and a table of voice entries read from a JSON resource. Start loads that state
 * and fills the labels and switches. It then downloads three sound clips into seDic_, and only
 * after that plays the opening voice and attaches the switch change handlers. Switches, sub-panels
 * and AlarmSetDialog edit data through the public properties and save methods. Leaving the panel
 * turns data into scheduled local pushes, each with a randomly chosen voice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PnlAlarmControl : PageBaseControl
{
	[SerializeField]
	private GameObject VoiceSet;

	/// <summary>
	/// Voice entries indexed by [set, entry], with 12 entries per set; AlarmSetVoice builds the
	/// table, and SetAsset and the voice set panel read it.
	/// </summary>
	private AlarmVoiceSet[,] AVS;
	[SerializeField]
	private GameObject TimerSet;

	[SerializeField]
	private UISlider OnOffSwitch;

	[SerializeField]
	private UISlider SnoozeSwitch;

	/// <summary>
	/// ChangeCheck sets this when the slider value moves during a press, so the release handler can
	/// tell a slide from a tap; it is cleared after each release.
	/// </summary>
	private bool slideFlag = false;
	private bool slideFlagSnooze = false;

	[HideInInspector]
	public bool _flag;

	[SerializeField]
	private UIEventListener OnOffUEL;

	private bool onoff = false;
	private bool snooze = false;

	[SerializeField]
	private UILabel VoiceSetName;
	[SerializeField]
	private UILabel TimerLabel;
	[SerializeField]
	private UILabel OnOffLabel;
	[SerializeField]
	private UILabel SnoozeLabel;
	[SerializeField]
	private List<UILabel> SeatLabel;

	//アラームセット
	private string[] AlarmText = {" ＯＮ/ＯＦＦ", " ＯＮ/ＯＦＦ", " スヌーズ(５分)", " スヌーズ(５分)"};

	//セット名
	private string[] SetName = { "おはようセット", "タイマーセット" };
	//スヌーズ
	private string[] Snooze = { "スヌーズなし", "スヌーズあり" };

	/// <summary>
	/// JSON keys of the voice sets, indexed by set number in AlarmSetVoice, so setcount in the JSON
	/// must not exceed these two entries.
	/// </summary>
	private string[] SetType = { "mezamashi", "timer"};

	private string[] assetname = {"medium_g_01" , "medium_g_02"};

	//キャラ名
	[HideInInspector]
	public string[] charname = { "ランダム", "なっちゃん", "まっつん", "恵ちゃん", "つよぽん" };

	[HideInInspector]
	public string[] dname = { "アラームセット", "時間セット","ボイスセット"};

	[HideInInspector]
	public LocalNotify localNotify;

	/// <summary>
	/// Shared scratch date: Dtime, OnClickReturn and OnDestroy overwrite it, and SetAsset and
	/// PopupDialog read whatever was computed last.
	/// </summary>
	[HideInInspector]
	public DateTime time;

	/// <summary>
	/// The properties below read and write this record directly, so a change persists only after
	/// one of the save methods runs.
	/// </summary>
	private Alarm data;

	[SerializeField]
	private List<TweenAlpha> Alpha;
	[SerializeField]
	private List<TweenPosition> Pos;

	[SerializeField]
	private TweenPosition ReturnPos;

	[HideInInspector]
	public SoundManager sm;
	/// <summary>
	/// Clips keyed by sound id; each value stays null until the download in Start finishes.
	/// </summary>
	public Dictionary<string, AudioClip> seDic_;
	/// <summary>
	/// Ids to download, in a fixed order: OK, cancel, then the opening voice at index 2.
	/// </summary>
	private string[] seList_ = new string[3];

	public int Hour {

		set {data.Hour = value;}
		get {return data.Hour;}
	}

	public int Minute {
		
		set {data.Minute = value;}
		get {return data.Minute;}
	}

	public int SelectChera{

		set {data.SelectChera = value;}
		get {return data.SelectChera;}
	}

	public int setType{

		set {data.setType = value;}
		get {return data.setType;}
	}

	private string[] CautionStr = {"マナーモード中はアラームが鳴りません。\n必ずマナーモードを解除してご利用ください。\n\nプッシュ通知のサウンドをONにしてください。\n\nアラームは一度鳴るとOFFになります。\nご利用の際はご注意ください。",
		"マナーモード中はアラームが鳴りません。\n必ずマナーモードを解除してご利用ください。\n\nアラームは一度鳴るとOFFになります。\nご利用の際はご注意ください。"};

	public override void Awake(){

		Debug.Log ("*** PnlAlarmControl.Awake()");

		base.Awake ();

		sm = GameObject.Find("SoundManager").GetComponent<SoundManager>();

		data = new Alarm ();

		InitLabel ();

		InitTweenPos ();

	}
	
	void InitTweenPos(){

		// Pos[4] slides in from 100 units below its placed position, and ReturnPos from 100 units
		// to the left; both lists need these indexes to exist.
		Pos [4].from = Pos [4].transform.localPosition - new Vector3 (0,100,0);
		Pos [4].to = Pos [4].transform.localPosition;

		ReturnPos.from = ReturnPos.transform.localPosition - new Vector3 (100,0,0);
		ReturnPos.to = ReturnPos.transform.localPosition;
	}

	IEnumerator Start()
	{
		Debug.Log ("*** PnlAlarmControl.Start()");
		init();

		// Loads before anything reads data, because the labels and switches below are filled from
		// it.
		AlarmLoad ();

		SetTimeLabel ();

		SetVoiceSetName ();

		// Fills setMax and AVS, which SetMax, SetAsset and the voice set panel depend on.
		AlarmSetVoice ();

		SnoozeSwitch.value = data.Snooze;

		OnOffSwitch.value = data.Flag;

		localNotify = GameObject.Find ("Singleton").GetComponentInChildren<LocalNotify> ();
		
		ScreenTapEffectManager effectManager = this.GetScreenTapEffectManager ();
		effectManager.SetScreenTapEffectParent (this.transform);

		SoundConfig.SetCharID (AppConfig.CardCharID.MAX, false);
		
		seList_[0] = SoundConfig.SE_ID[ SoundConfig.SE_Type.OK ];
		seList_[1] = SoundConfig.SE_ID[ SoundConfig.SE_Type.CANCEL ];
		seList_[2] = SoundConfig.GetVoice(SoundConfig.VOICE_Type.ALARM_MOVE, -1);
		
		seDic_ = new Dictionary<string, AudioClip> () { 
			{ SoundConfig.SE_ID [SoundConfig.SE_Type.OK], null } , 
			{ SoundConfig.SE_ID [SoundConfig.SE_Type.CANCEL], null } , 
			{ seList_ [2], null } 
		};

		DownLoadManager.self.SetResource(seList_, DownLoadManager.SIZE.MAX);
		DownLoadManager.self.LoadStart();
		
		while(DownLoadManager.self.GetLoadEnd() == false){
			yield return null;
		}
		
		for(int i = 0; i < seDic_.Count; i++){
			seDic_[seList_[i]] = DownLoadManager.self.GetAudioClip(seList_[i] , DownLoadManager.SIZE.MAX);
		}


		m_PageBaseMenuControl.OpenTutorial (AppConfig.TUTORIAL_ID.ALARM, null);

		PnlLoading.self.EndLoad ();

		ResetBigin ();

		ReturnPos.enabled = true;
		ReturnPos.ResetToBeginning ();

		sm.PlayVoice (seDic_ [seList_ [2]], -1f, 1f, 2.5f);

		if(OnOffSwitch.value == 1){

			OnOffLabel.text = AlarmText[0];

		} else if(OnOffSwitch.value == 0){

			OnOffLabel.text = AlarmText[1];
		}

		if (SnoozeSwitch.value == 0) {

			SnoozeLabel.text = AlarmText[3];

		} else if(SnoozeSwitch.value == 1){

			SnoozeLabel.text = AlarmText[2];
		}

		// The change handlers are attached only after the saved values were written to the
		// sliders, so those assignments do not register as a slide.
		yield return new WaitForSeconds (1);

		EventDelegate.Set (OnOffSwitch.onChange, ChangeCheck);

		EventDelegate.Set (SnoozeSwitch.onChange, ChangeCheckSnooze);

		yield return null;
	}
		
	void Update () {



	}

	void OnDestroy(){

		Debug.Log ("*** PnlAlarmControl.OnDestroy()");

		// Clears earlier pushes, so an alarm switched off no longer rings and only the newly
		// scheduled ones remain.
		localNotify.cancelALlLocalPush ();

		// Schedules the main push and, with snooze on, a second one five minutes later; each
		// SetAsset call picks its voice independently.
		if (data.Flag == 1) {
			
			time = new DateTime(DateTime.Now.Year,DateTime.Now.Month, DateTime.Now.Day,data.Hour, data.Minute,0);
			
			// Rolls past times to tomorrow: at 14:30, an alarm for 14:29 moves to tomorrow, while
			// one for 14:30 stays today.
			if (data.Hour < DateTime.Now.Hour) {
				
				time = time.AddDays(1);
				
			} else if(data.Hour == DateTime.Now.Hour){
				
				if(data.Minute < DateTime.Now.Minute){
					
					time = time.AddDays(1);
				}
			}
			
			SetAsset();
			
			if (data.Snooze == 1) {
				
				time = time.AddMinutes (5);
				
				SetAsset();
			}
		}

		sm.VoiceStop (1);

		destroy ();
	
	}

	private void AlarmLoad(){
		
		// Keys 00 to 05 hold Flag, Hour, Minute, Snooze, setType and SelectChera, and the save
		// methods use the same keys. Each default is the current field, which is zero for a new
		// record.
		data.Flag = PlayerPrefs.GetInt ("PnlAlarmControl00", data.Flag);
		
		data.Snooze = PlayerPrefs.GetInt ("PnlAlarmControl03", data.Snooze);
		
		data.Hour = PlayerPrefs.GetInt ("PnlAlarmControl01", data.Hour);

		data.Minute = PlayerPrefs.GetInt ("PnlAlarmControl02", data.Minute);
		
		data.setType = PlayerPrefs.GetInt ("PnlAlarmControl04", data.setType);
		
		data.SelectChera = PlayerPrefs.GetInt ("PnlAlarmControl05", data.SelectChera);

	}

	public void AlarmSave(){

		PlayerPrefs.SetInt ("PnlAlarmControl00", data.Flag);

		PlayerPrefs.SetInt ("PnlAlarmControl01", data.Hour);
		
		PlayerPrefs.SetInt ("PnlAlarmControl02", data.Minute);

		PlayerPrefs.SetInt ("PnlAlarmControl03", data.Snooze);

		PlayerPrefs.SetInt ("PnlAlarmControl04", data.setType);

		PlayerPrefs.SetInt ("PnlAlarmControl05", data.SelectChera);

		SetTimeLabel();

	}

	private void AlarmSaveFlag(){
		
		PlayerPrefs.SetInt ("PnlAlarmControl00", data.Flag);

	}
	
	private void AlarmSaveSnooze(){
		
		PlayerPrefs.SetInt ("PnlAlarmControl03", data.Snooze);
		
	}
	public void AlarmSaveSetType(){
		
		PlayerPrefs.SetInt ("PnlAlarmControl04", data.setType);
		
	}
	public void AlarmSaveSelectChera(){
		
		PlayerPrefs.SetInt ("PnlAlarmControl05", data.SelectChera);
		
	}

	private void AlarmSetVoice(){

		// Expects a setcount field and, under each set key, an array of at least 12 objects with
		// message, char_id, asset_name and time.
		string fname = "JsonData/AlarmVoiceData";
		
		TextAsset ta = Resources.Load(fname) as TextAsset;
		
		Debug.Log(ta.text);
		
		var json = LitJson.JsonMapper.ToObject<LitJson.JsonData>(ta.text);

		setMax = (int)json["setcount"];

		AVS = new AlarmVoiceSet[(int)json["setcount"], 12];

		for(int i=0; i<setMax; i++){

			for(int j=0; j<12; j++){

				AVS[i, j] = new AlarmVoiceSet();
				
				AVS[i, j].message = json[SetType[i]][j]["message"].ToString();

				AVS[i, j].char_id = (int)json[SetType[i]][j]["char_id"];
					
				AVS[i, j].asset_name = json[SetType[i]][j]["asset_name"].ToString();

				AVS[i, j].time = float.Parse(json[SetType[i]][j]["time"].ToString());
			}
		}
	}
	
	public void SetTimeLabel(){
		
		Dtime();

		// D2 pads to two digits, so hour 7 and minute 5 show as 07 : 05.
		TimerLabel.text = data.Hour.ToString("D2") + " : " + data.Minute.ToString("D2");
	}

	public void SetVoiceSetName(){

		// SelectChera indexes charname, so it must be in 0 to 4.
		VoiceSetName.text = charname [SelectChera] + "ボイス";
	}

	public void OnClickReturn(){

		//cancle音
		
		sm.PlaySE (seDic_[SoundConfig.SE_ID [SoundConfig.SE_Type.CANCEL]], 1, false);

		//時間のセット
		if (data.Flag == 1) {

			// Same roll-over as OnDestroy. The dialog opens before snooze adds five minutes, so it
			// shows the main alarm time.
			time = new DateTime(DateTime.Now.Year,DateTime.Now.Month, DateTime.Now.Day,data.Hour, data.Minute,0);
			
			if (data.Hour < DateTime.Now.Hour) {

				time = time.AddDays(1);

			} else if(data.Hour == DateTime.Now.Hour){

				if(data.Minute < DateTime.Now.Minute){

					time = time.AddDays(1);
				}
			}

			localNotify.cancelALlLocalPush ();

			SetAsset();

				CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, dname[0], time.Month + "月 " + time.Day + "日  " + time.Hour + "時 " + time.Minute + "分\n" + charname[SelectChera] + "ボイス\n" + Snooze[data.Snooze] + "\nで設定しました。");
				// The dialog's OK leads to OnClickOk, whose Destroy runs OnDestroy, and that
				// cancels and schedules the pushes again from data.
				CommonDialog.self.SetOkBtn(OnClickOk);

			if (data.Snooze == 1) {

				time = time.AddMinutes (5);

				SetAsset();
			}

		} else{
			// With the alarm off, leaves at once without a dialog.
			OnClickOk();
		}
	}
	

	private void PopupDialog(){

		CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, dname[0], time.Month + "月 " + time.Day + "日  " + time.Hour + "時 " + time.Minute + "分\nにアラームを設定しました。");
		CommonDialog.self.SetOkBtn(okbutton);

	}

	public void okbutton(){

		OnOffUEL.enabled = true;
	}
	/// <summary>
	/// Builds today's date at the alarm time and moves it a day ahead unless it is still to come:
	/// at 14:30, alarms for 14:30 or 14:00 land tomorrow, while 15:00 stays today. Returns the date
	/// and time as display text.
	/// </summary>
	public string Dtime(){
		
		time = new DateTime(DateTime.Now.Year,DateTime.Now.Month, DateTime.Now.Day,data.Hour, data.Minute,0);

		if (data.Hour < DateTime.Now.Hour) {
			
			time = time.AddDays(1);
			
		} else if(data.Hour == DateTime.Now.Hour){
			
			if(data.Minute <= DateTime.Now.Minute){
				
				time = time.AddDays(1);
			}
		}
		
		return time.Month + "月 " + time.Day + "日  " + time.Hour + "時 " + time.Minute + "分\nに";
	}

	public void OnClickVoiceSet(){

		sm.PlaySE (seDic_[SoundConfig.SE_ID [SoundConfig.SE_Type.OK]], 1, false);

		//セット画面を召喚

		GameObject obj = Instantiate(VoiceSet);
		obj.GetComponent<PnlAlarmVoiceSet>().SetAlarm(this.GetComponent<PnlAlarmControl>());
		obj.GetComponent<PnlAlarmVoiceSet>().Init(AVS, 12);
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
	}

	public void OnClickTime(){

		sm.PlaySE (seDic_[SoundConfig.SE_ID [SoundConfig.SE_Type.OK]], 1, false);

		GameObject obj = Instantiate(TimerSet);
		obj.GetComponent<PnlAlarmSetControl>().SetAlarm(this.gameObject);
		obj.transform.parent = this.transform.parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Picks a random voice for the selected character and schedules a push at time. index reorders
	/// 0 to 11 so that each choice n from 1 to 4 draws from entries n-1, n+3 and n+7: choice 2
	/// takes i from 3 to 5 and gets entries 1, 5 or 9. Choice 0 draws from all 12 entries, and any
	/// other value uses entry 0.
	/// </summary>
	private void SetAsset(){

		int[] index = {0, 4, 8, 1, 5, 9, 2, 6, 10, 3, 7, 11};

		int i;

		switch(data.SelectChera)
		{
		case 0:

			i = UnityEngine.Random.Range (0, 12);

			break;

		case 1:

			i = UnityEngine.Random.Range (0, 3);

			break;

		case 2:

			i = UnityEngine.Random.Range (3, 6);

			break;

		case 3:

			i = UnityEngine.Random.Range (6, 9);

			break;

		case 4:

			i = UnityEngine.Random.Range (9, 12);

			break;

		default:

			i = 0;

			break;

		}

		// The push title is the nickname for the entry's char_id, and its sound comes from
		// asset_name.
		addLocalPush (time, AVS [data.setType, index [i]].asset_name, AppConfig.nickName [(AppConfig.CardCharID)AVS [data.setType, index [i]].char_id], AVS [data.setType, index [i]].message);

	}

	/// <summary>
	/// A tap, meaning no value change since the press, flips the switch here; a slide keeps the
	/// value the slider reached. Turning the alarm on shows the confirmation dialog, and in every
	/// branch only Flag is saved.
	/// </summary>
	public void OnReleaseOnOffSwitch(){
		
		if (slideFlag == false) {
			
			if (OnOffSwitch.value == 0) {
				
				OnOffSwitch.value = 1;
				
				data.Flag = 1;

				PopupDialog ();
				
				OnOffLabel.text = AlarmText [0];
				
			}else if(OnOffSwitch.value == 1){
				
				OnOffSwitch.value = 0;
				
				data.Flag = 0;
				
				OnOffLabel.text = AlarmText [1];
			}
		} else {

			if(OnOffSwitch.value == 1){
				
				data.Flag = 1;

				PopupDialog ();
				
				OnOffLabel.text = AlarmText [0];
				
			}else if(OnOffSwitch.value == 0){

				data.Flag = 0;

				OnOffLabel.text = AlarmText [1];
			}		
		}
		
		AlarmSaveFlag ();
		
		slideFlag = false;

	}

	/// <summary>
	/// Same tap-or-slide logic as OnReleaseOnOffSwitch, applied to Snooze, and no dialog is shown.
	/// </summary>
	public void OnReleaseSnoozeSwitch(){
		
		if(slideFlagSnooze == false){
			
			if(SnoozeSwitch.value == 0){
				
				SnoozeSwitch.value = 1;
				
				data.Snooze = 1;

				SnoozeLabel.text = AlarmText [2];
				
			}else if(SnoozeSwitch.value == 1){
				
				SnoozeSwitch.value = 0;
				
				data.Snooze = 0;
				
				SnoozeLabel.text = AlarmText [3];
			}
		}
		else
		{
			
			if(SnoozeSwitch.value == 0){
				
				data.Snooze = 0;
				
				SnoozeLabel.text = AlarmText [3];
				
			}else if(SnoozeSwitch.value == 1){
				
				data.Snooze = 1;
				
				SnoozeLabel.text = AlarmText [2];
			}
		}
		
		AlarmSaveSnooze ();
		
		slideFlagSnooze = false;
		
	}

	public void ChangeCheck(){

		slideFlag = true;
	}
	
	public void ChangeCheckSnooze(){
		
		slideFlagSnooze = true;
	}

	/// <summary>
	/// Restarts every fade and slide tween and arranges for setAlpha to run when Alpha[4] finishes.
	/// </summary>
	public void ResetBigin(){

		EventDelegate.Set (Alpha [4].onFinished, setAlpha);

		for (int i=0; i<Alpha.Count; i++) {

			Alpha[i].enabled = true;

			Alpha[i].ResetToBeginning();
		}
		
		for (int i=0; i<Pos.Count; i++) {
			
			Pos[i].enabled = true;

			Pos[i].ResetToBeginning();
		}
	}

	/// <summary>
	/// Clearing onFinished makes this run only once per ResetBigin.
	/// </summary>
	private void setAlpha(){

		Alpha [2].GetComponent<UIButton> ().defaultColor = ColorToRGB(0xffffff);

		Alpha [3].GetComponent<UIButton> ().defaultColor = ColorToRGB(0xffffff);

		Alpha [4].onFinished.Clear ();
	}

	/// <summary>
	/// Unpacks 0xRRGGBB into 0-1 channels with full alpha: 0x336699 gives r 0.2, g 0.4 and b 0.6.
	/// </summary>
	public Color ColorToRGB(int val)
	{
		float coll = 1.0f / 255.0f;
		Color col = new Color();
		col.r = coll * ((val >> 16) & 0xFF);
		col.g = coll * ((val >> 8) & 0xFF);
		col.b = coll * ((val >> 0) & 0xFF);
		col.a = 1.0f;
		return col;
	}
	
	public void OnClickOk(){

		gotoPage("MyPage");

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Number of voice sets, read from setcount; it stays zero until AlarmSetVoice runs in Start.
	/// </summary>
	private int setMax;

	public int SetMax{

		get {return setMax;}
	}

	public string[] setName{

		get {return SetName;}
	}

	/// <summary>
	/// The asset becomes a path, so medium_g_01 is passed as alarm/Android/medium_g_01.mp3.
	/// </summary>
	private void addLocalPush(DateTime time, string sound, string title, string body) {
		string stationId = "alarm/Android/" + sound + ".mp3";
		Debug.Log ("==== OnClickAlarm: " + stationId);
		localNotify.addLocalPush(time, stationId, title, body);
	}

	private void InitLabel(){

		SeatLabel [0].transform.localPosition = new Vector3 (0, 80, 0);

		SeatLabel [1].text = CautionStr [1];
   }
}
