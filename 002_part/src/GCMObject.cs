/*
 * Wraps an Android Java plugin object. Init creates it and passes this GameObject's name, and
 * after that the getters fetch the registration id and the pending event, ClearEvent resets the
 * event, and destruction releases the plugin. Before Init, the getters return null and the other
 * calls do nothing.
 */
using UnityEngine;

public class GCMObject : MonoBehaviour {

	private AndroidJavaObject gcm;

	public GCMObject() {
	}

	//初期化
	public void Init() {
		Debug.Log("GCMObject: Init ");
		gcm = new AndroidJavaObject("jp.epics.gcm.GCMPlugin");
		gcm.Call("Init", new object[] { this.name });
	}

	//後始末
	void OnDestroy() {
		if (gcm == null) return;
		gcm.Call("Destroy");
	}

	//Key取得
	public string GetRegistrationId() {
		string regId = null;
		if (gcm == null) return null;
		regId = gcm.Call<string>("GetRegistrationId");
		return regId;
	}

	//受けたイベント(付帯情報なし)
	public string GetEvent()
	{
		string Event = null;
		if (gcm == null) return null;
		Event = gcm.Call<string>("GetEvent");
		return Event;
	}

	//そのイベントクリア
	public void ClearEvent()
	{
		if (gcm == null) return;
		gcm.Call("ClearEvent");
	}

}
