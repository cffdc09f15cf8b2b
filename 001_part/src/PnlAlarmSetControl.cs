/*
 * Builds scrolling pickers of hour labels 00–23 and minute labels 00–59, scrolls each to the
 * alarm's stored time, and tracks the centered label as the user scrolls. Saving writes the picked
 * time back to the alarm, shows a confirmation dialog, and the dialog's OK button destroys this
 * panel. SetAlarm must run before Start, because building the labels reads the alarm's current
 * time.
 */
using UnityEngine;

/*!
 *@briaf 目覚まし時間を設定するスクリプト
*/
public class PnlAlarmSetControl : MonoBehaviour {

	[SerializeField]
	private UILabel TimeLabel;//!<時間を表示するラベル

	[SerializeField]
	private GameObject Hour;	//!<時

	[SerializeField]
	private GameObject Minute; //!<分

	[SerializeField]
	private TweenPosition Pos;

	GameObject Alarm;//!<Alarmを格納する変数

	LocalNotify localNotify;//!<LocalNotifyスクリプトを格納する変数

	PnlAlarmControl PAC;
		
	int hour; //!<時間を記憶する変数
	
	int minute;//!<分を記憶する変数

	void Start(){

		localNotify = GameObject.Find("Singleton").GetComponentInChildren<LocalNotify>();

		InstantiateTimeLabel();

		// The tween slides the panel up from 200 units below its resting position.
		Pos.from = Pos.transform.localPosition - new Vector3(0f,200f,0f);
		Pos.to = Pos.transform.localPosition;
		Pos.enabled = true;
		Pos.ResetToBeginning();
	}



	//UILabelを生成して一回づつ名前とテキストを入れる関数
	private void InstantiateTimeLabel(){
		//ここから 時部分
		for(int i =0 ;i<24 ;++i){
			UILabel label = Instantiate(TimeLabel);			
			label.transform.parent = Hour.transform;
			label.transform.localScale = Vector3.one;
			// Two-digit text, e.g. 7 becomes "07", is parsed back to an int when the label is
			// centered.
			label.name = label.text = i.ToString("D2");
			label.GetComponent<BoxCollider>().center = new Vector3(-150,0,0);
			label.GetComponent<BoxCollider>().size = new Vector3(400, 80, 0);
		}
       
		Hour.GetComponent<UIGrid>().Reposition();
        UICenterOnChild centerOnChild = Hour.GetComponent<UICenterOnChild>();
		centerOnChild.onCenter = OnHourItemCenter;

		// Alarm is only assigned by SetAlarm, so it must have been called by now.
		hour = Alarm.GetComponent<PnlAlarmControl>().Hour ;
		ScrollSet(Hour,hour);



		//ここから 分部分

		for(int i =0 ;i<60 ;++i){
            UILabel label = Instantiate(TimeLabel);
            label.transform.parent = Minute.transform;
            label.transform.localScale = Vector3.one;
            label.name = label.text = i.ToString("D2");
			label.GetComponent<BoxCollider>().center = new Vector3(150,0,0);
			label.GetComponent<BoxCollider>().size = new Vector3(400, 80, 0);
		}

        Minute.GetComponent<UIGrid>().Reposition();
		// Zero-padded names keep alphabetical order equal to numeric order, so "10" sorts after
		// "09".
		Minute.GetComponent<UIWrapContent>().SortAlphabetically();
		UICenterOnChild centerOnChild2 = Minute.GetComponent<UICenterOnChild>();
		centerOnChild2.onCenter = OnMinuteItemCenter;

		minute = Alarm.GetComponent<PnlAlarmControl>().Minute;
		ScrollSet(Minute,minute);
	}

	/// <summary>
	/// Shifts the panel down two cells, then up target cells, moving clipOffset the opposite way so
	/// the view follows. With cellHeight 80 and target 5, the panel moves up 240 and clipOffset
	/// drops by 240.
	/// </summary>
	private void ScrollSet(GameObject obj ,int target){
		Vector3 offset = Vector3.zero;
		float y;
		y = obj.GetComponent<UIGrid>().cellHeight*2;
		offset.y = y;
		obj.transform.parent.GetComponent<UIPanel>().clipOffset += new Vector2(0f, y);
		obj.transform.parent.localPosition -= offset;

		offset = Vector3.zero;
		y = obj.GetComponent<UIGrid>().cellHeight*target;
		offset.y = y;
		obj.transform.parent.GetComponent<UIPanel>().clipOffset -= new Vector2(0f, y);
		obj.transform.parent.localPosition += offset;
	}
	
	//その結果（中央になったラベル）のゲームオブジェクトを送り、時を格納する
	public void OnHourItemCenter(GameObject go){		
		hour = int.Parse(go.GetComponent<UILabel>().text);	
		Debug.Log (hour);
	}

	//その結果（中央になったラベル）のゲームオブジェクトを送り、分を格納する
	public void OnMinuteItemCenter(GameObject go){			
		minute = int.Parse(go.GetComponent<UILabel>().text);	
		Debug.Log (minute);
	}

	public void SetAlarm(GameObject _alarm){ //!<configシーンからAlarmを保存する

		Alarm = _alarm;
		PAC = Alarm.GetComponent<PnlAlarmControl>();
	}

	public void OnClickSave(){ //!<保存ボタンを押したら

		Alarm.GetComponent<PnlAlarmControl>().sm.PlaySE
			(Alarm.GetComponent<PnlAlarmControl>().seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.OK]],1.0f,false); //　音を流す

		// If a picker was never recentered, the initial stored value is written back unchanged.
		Alarm.GetComponent<PnlAlarmControl>().Hour = hour;  //時分を元の目覚ましの値に入れ直して保存
		Alarm.GetComponent<PnlAlarmControl>().Minute = minute;
		Alarm.GetComponent<PnlAlarmControl>().AlarmSave();

		Alarm.GetComponent<PnlAlarmControl>().SetTimeLabel(); // 時刻表示をセット
		string str = PAC.Dtime();
		str += "時間を設定しました。";
		CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON,PAC.dname[1],str);
		CommonDialog.self.SetOkBtn(OnClickOk);
	}

	public void OnClickOk(){
		PAC.ResetBigin();
		Destroy (this.gameObject); 
	}
}
