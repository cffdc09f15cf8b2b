/*
 * Obtains a push registration id through a GCMObject created in Awake and posts it to the server.
 * GetDeviceToken polls each frame until the id is non-empty and stores it in
 * UserConfig.deviceToken. PostDeviceToken waits for that value, then sends it through
 * Connect.Post, with UpdateDeviceToken supplying the query during INIT.
 */
using UnityEngine;
using System.Collections;

public class DeviceToken : MonoBehaviour {
	private GCMObject gcmObject;

	void Awake()
	{
		// Created in Awake so Init runs before any token polling.
		gcmObject = new GameObject("GCMObject").AddComponent<GCMObject>();
		gcmObject.Init();
	}

	public IEnumerator GetDeviceToken()
	{
		bool tokenGet = false;
		// There is no timeout; polling continues until an id arrives.
		while(!tokenGet)
		{
			Debug.Log("GetDeviceToken: ");
			string tokenStr = gcmObject.GetRegistrationId();

			if(!string.IsNullOrEmpty(tokenStr)) {
				Debug.Log("Device Token: " + tokenStr);
				UserConfig.deviceToken = tokenStr;
				tokenGet = true;
			}

			yield return null;
		}

		Debug.Log("GetDeviceToken: " + UserConfig.deviceToken);

		yield return null;
	}

	public IEnumerator PostDeviceToken()
	{
		Connect connectControl = GameObject.Find("Singleton").GetComponentInChildren<Connect>();

		Debug.Log("PostDeviceToken: ");
		while(string.IsNullOrEmpty(UserConfig.deviceToken)) {
			yield return null;
		}

		Debug.Log("PostDeviceToken: " + UserConfig.deviceToken);
		ConnectContainer container =  connectControl.Post(ConnectConfig.ApiType.DeviceToken
			, Connect.ResultType.JSON, true, false, new ConnctCallback(UpdateDeviceToken), null, 10f );
		// Ends the same way whether or not the post failed.
		while(container.isActive) {
			yield return null;
		}
		if(container.errorType != Connect.ErrorTypeID.None) {
			yield break;
		}

		yield return null;
	}

	private void UpdateDeviceToken(ConnectStatus stat, ref ConnectContainer container) {

		string deviceType = "10";
		
		switch(stat) {
		case ConnectStatus.INIT:

			deviceType = "10"; // user server define
			
			// These pairs become an unencoded query string in Connect.ExecPost, for example
			// "?did=<token>&type=10&username=<name>".
			container.param = new System.Collections.Generic.Dictionary<string, string> {
				{"did", UserConfig.deviceToken},
				{"type", deviceType},
				{"username", UserConfig.username},
			};
			break;
		case ConnectStatus.VALIDATE:
			// 通信成功
			break;
		case ConnectStatus.FINISH:
			// データ取得成功
			break;
		case ConnectStatus.ERROR:
			// 結果取得に失敗した。通信が成功していてもレスポンスに異常等ある場合を含む
			break;
		}
	}


}
