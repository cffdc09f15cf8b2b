/*
 * One voice entry, filled from JSON rows by PnlAlarmControl's AlarmSetVoice.
 */
using UnityEngine;

public class AlarmVoiceSet : MonoBehaviour {

	public string message;
	public int  char_id;
	public float time;
	public string asset_name;

}
