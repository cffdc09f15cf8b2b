/*
 * Shows a scrollable list of the alarm's voice sets and lets the user choose one. Init builds one
 * item per set, and each item registers its check marker here so ResetCheck can clear them all. An
 * item click stores its index in setType. Only OK copies that choice to PnlAlarmControl, saves it
 * and refreshes the voice list panel; Cancel discards it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlarmSetDialog : MonoBehaviour {

	[SerializeField]
	private UIScrollView ScrollView;
	[SerializeField]
	private UIGrid GridItem;
	[SerializeField]
	private GameObject SetItem;

	private PnlAlarmControl Alarm;
	private PnlAlarmVoiceSet PAV;

	private int setType;

	private List<GameObject> Check;

	public int SetType{

		set {setType = value;}
	}

	void Awake(){

		// Created in Awake because each item calls SetCheck while Init is still building the list.
		Check = new List<GameObject> ();
	}
	
	public void Init(PnlAlarmControl _alarm, PnlAlarmVoiceSet _pav) {

		this.Alarm = _alarm;
		PAV = _pav;

		for(int i=0; i<Alarm.SetMax; i++){

			InstantiateSetItem(i);
			
		}

		setType = Alarm.setType;
	}

	private void InstantiateSetItem (int num) {

		GameObject obj = Instantiate(SetItem);
		// The name carries the set index, which AlarmSetDialogItem parses back into SetType on
		// click.
		obj.name = num.ToString();
		obj.transform.parent = GridItem.transform;
		obj.transform.localScale = Vector3.one;

		obj.GetComponent<UIDragScrollView> ().scrollView = ScrollView;
		
		obj.GetComponent<AlarmSetDialogItem>().Init(Alarm.setName[num], this.GetComponent<AlarmSetDialog>());

		if (num == Alarm.setType){
			
			obj.GetComponent<AlarmSetDialogItem>().CheckActive();
		}
		
		GridItem.Reposition ();
		ScrollView.ResetPosition ();

	}

	public void SetCheck(GameObject _check){

		Check.Add (_check);
	}

	public void ClearCheck(){

		Check.Clear ();
	}

	public void ResetCheck(){

		for (int i=0; i<Check.Count; i++) {
			
			Check [i].SetActive (false);
		}
	}
	
	public void OnClickOk(){

		// When the chosen set is unchanged, nothing is saved or rebuilt.
		if (Alarm.setType != setType) {
			
			Alarm.setType = setType;
			Alarm.AlarmSaveSetType ();
			Debug.Log(Alarm.setType);
			PAV.InitList();
			PAV.ChengeVoiceList(Alarm.SelectChera, false);
			PAV.SetVoiceSetName();
			
		}

		Alarm.sm.PlaySE (Alarm.seDic_[SoundConfig.SE_ID [SoundConfig.SE_Type.OK]], 1, false);
		
		Destroy (this.gameObject);
		
	}
	
	public void OnClickCancel(){

		Alarm.sm.PlaySE (Alarm.seDic_[SoundConfig.SE_ID [SoundConfig.SE_Type.CANCEL]], 1, false);
		
		Destroy (this.gameObject);
		
	}
}
