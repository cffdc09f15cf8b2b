/*
 * Lets the user pick one of the character indexes 0 to 4 for the alarm voice. Init marks the
 * starting index, and each item button moves the single visible check marker. OK hands the chosen
 * index to the voice list panel, and Cancel closes without passing it on.
 */
using UnityEngine;

public class AlarmCharcterDialog : MonoBehaviour {

	[SerializeField]
	private GameObject[] Check = new GameObject[5];
	private PnlAlarmVoiceSet VoiceList;

	private int target;
	
	public void Init(int _target, PnlAlarmVoiceSet _voicelist){

		target = _target;

		VoiceList = _voicelist;

		CheckUpdate(target);

	}

	/// <summary>
	/// Hides every marker, then shows only the one at num, so num must be a valid index into Check.
	/// </summary>
	private void CheckUpdate(int num){

		for(int i=0; i<Check.Length; i++){
			
			Check[i].SetActive(false);
		}
		
		Check[num].SetActive(true);
	}

	public void OnClickItem00(){
		
		target = 0;
		
		CheckUpdate(target);
	}
	
	public void OnClickItem01(){
		
		target = 1;
		
		CheckUpdate(target);
	}
	
	public void OnClickItem02(){
		
		target = 2;
		
		CheckUpdate(target);
	}
	
	public void OnClickItem03(){
		
		target = 3;
		
		CheckUpdate(target);
	}
	
	public void OnClickItem04(){
		
		target = 4;
		
		CheckUpdate(target);
	}

	public void OnClickOk(){

		VoiceList.Alarm.sm.PlaySE(VoiceList.Alarm.seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.OK]], 1f, false);

		VoiceList.ChengeVoiceList(target, true);

		Destroy(this.gameObject);
		
	}

	public void OnClickCancel(){

		VoiceList.Alarm.sm.PlaySE(VoiceList.Alarm.seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.CANCEL]], 1f, false);

		Destroy(this.gameObject);
		
	}
}
