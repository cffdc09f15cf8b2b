using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class DispAppVersion : MonoBehaviour {

	Connect connect;
	PlatformUtilObject platformUtil;
	// ビルドバージョン値
	string build_version = string.Empty;
	// ランチ値
	string launch_url = string.Empty;

	[SerializeField]
	Color textColor = Color.white;

	// Use this for initialization
	IEnumerator Start()
	{
		GameObject singleton = null;
		while(singleton == null) {
			singleton = GameObject.Find("Singleton");
			yield return null;
		}
		connect = singleton.GetComponentInChildren<Connect>();
		platformUtil = singleton.GetComponentInChildren<PlatformUtilObject>();

		// デバッグ時のみビルド値を表示
		if(Debug.isDebugBuild) {
			// ビルド値読み込み
			string buildfile = "Text/jenkinsbuild.txt";
			if(connect.isExists(buildfile)) {
				ConnectContainer con = connect.LoadFile(buildfile, false);

				while(con.isActive) {
					yield return null;
				}
				if(! con.isError) {
					// 改行コードを削除
					build_version = Regex.Replace(con.responseString, "\n*", string.Empty) + " / ";
				}
				
				// ランチ値取得
				launch_url = platformUtil.GetLaunchURL();
				if(!string.IsNullOrEmpty(launch_url)) {
					build_version = launch_url + " " + build_version;
				}
			}
		}
		// APPバージョンの値
		build_version += "Ver " + Platform.GetAppVersion();
	}

	// Update is called once per frame
	void Update()
	{
		#if UNITY_IOS && !UNITY_EDITOR
		if(!TouchProcess.isTouch) {
			TouchProcess.OnTouchRelease();
		}
		#endif
	}

	void OnGUI()
	{
		GUI.depth = -100;
		GUIStyle style = new GUIStyle();
		GUIStyleState styleState = new GUIStyleState();
		styleState.textColor = textColor;
		style.alignment = TextAnchor.LowerRight;
		style.normal = styleState;

		// テキストは右寄せで配置（パネル影の関係上）
		GUI.Label(new Rect(0, Screen.height-44, Screen.width-10, 44), build_version, style);
	}

}
