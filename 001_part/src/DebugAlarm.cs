/*
 * Debug buttons for local alarm notifications. Start finds the LocalNotify component under the
 * Singleton object, and every handler forwards to it, so no handler works before Start has run.
 */
using UnityEngine;

public class DebugAlarm : MonoBehaviour
{
	[SerializeField]
	private int delaySec = 30;

	//----------------------------------------------
	// Inner
	//----------------------------------------------
	LocalNotify localNotify;

	// Use this for initialization
	void Start()
	{
		localNotify = GameObject.Find("Singleton").GetComponentInChildren<LocalNotify>();
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnClickAlarm()
	{
		System.DateTime time = System.DateTime.Now.AddSeconds(30);
		addLocalPush( time, "a_00001_1", "タイトル", "時間だよ");
	}

	public void OnClickAlarmClear()
	{
		localNotify.cancelALlLocalPush();
	}

	public void OnClickAlarmPlay()
	{
		string sound = "a_00001_1";
		sound = "alarm/Android/" + sound + ".mp3";
		localNotify.play(sound);
	}

	public void OnClickAlarmStop()
	{
		localNotify.stop();
	}

	private void addLocalPush(System.DateTime time, string sound, string title, string body)
	{
		// Turns the bare sound key into a path: a_00001_1 becomes alarm/Android/a_00001_1.mp3, the
		// same form OnClickAlarmPlay builds.
		sound = "alarm/Android/" + sound + ".mp3";
		Debug.Log ("==== OnClickAlarm: " + sound);
		localNotify.addLocalPush(time, sound, title, body);
	}

}
