/*
 * Periodically asks the server whether the login session is still valid, and moves to the "Login"
 * scene when that request ends in an error. StartSessionCheck runs a loop coroutine that launches
 * a check every interval. Resuming from pause runs an immediate check and sets isSkip, so the next
 * loop tick does not repeat it. checkLogin keeps checks from overlapping and keeps them from
 * starting during a scene transition.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class SessionCheck : MonoBehaviour {
	
	//チェックの実行間隔（秒）
	private const int interval = 1800;
	
	private	Connect connectControl;
	
	private	bool	isCheck = false;
	private	bool	isSkip	= false;

	///	Check時に他のConnectContainerに割り込まない為のチェック
	[HideInInspector]
	public bool	checkLogin	= false;

	// Use this for initialization
	void Awake () {
		isCheck		= false;
		isSkip		= false;
	}

	void Start() {
		// If no Connect is found, connectControl stays null and CheckLogin sends nothing.
		connectControl = GameObject.Find("Singleton").GetComponentInChildren<Connect>();
	}
	
	void OnDestroy () {
		StopSessionCheck();
	}

	// Update is called once per frame
	void Update () {
	}

	//開始処理
	public void StartSessionCheck() {
		if(isCheck == false) {
			isCheck		= true;
			// The string overload is used so StopCoroutine("CheckInterval") can stop it.
			StartCoroutine("CheckInterval");
		}
	}
	
	//終了処理
	public void StopSessionCheck() {
		if(isCheck == true) {
			isCheck		= false;
			StopCoroutine("CheckInterval");
		}
		// Set even when no loop is running; CheckInterval clears it when it next starts.
		isSkip		= true;
	}
	
	///	ログインチェック
	private	IEnumerator	CheckInterval() {
		isSkip = false;
		while(isCheck == true) {
			if (isSkip == false) {
				//セッションチェック
				StartCoroutine(CheckLogin());
			}
			// A skip suppresses one tick only. With ticks at 0 and 30 minutes and a resume at 10,
			// the resume checks, the 30 tick is skipped and the 60 tick checks.
			isSkip = false;
			yield return new WaitForSeconds(interval);
		}
	}
	
	///	ログイン確認
	///	インタラクションが出ないモードで確認
	private	IEnumerator	CheckLogin() {
		if (this.checkLogin == false && this.connectControl != null && LoadTransition.IsLoadTransition == false) {
			Debug.Log("*** check login");
			this.checkLogin	= true;
			
			ConnectContainer	con;
			con	= connectControl.Post(ConnectConfig.ApiType.SESSION_CHECK, Connect.ResultType.JSON, true, false, this.CheckLoginFunc, null,10f);
			// Polls each frame until the request completes.
			while (con.isActive == true) {
				yield return null;
			}
			
			Debug.Log("*** con errorType= " + con.errorType);

			// Any error type other than None sends the player to Login, not only an expired
			// session.
			if (con.errorType != Connect.ErrorTypeID.None) {
	
				//ログインシーンへ
				while (LoadTransition.IsLoadTransition == true) {
					yield return null;
				}
				
				Debug.Log("*** Session timeout, move to Login Scene.");
				LoadTransition.Load("Login", LoadTransition.FADE_TIME, Color.white, null, null);
			}
		}
		yield return	null;
		this.checkLogin	= false;
	}
	
	private	void	CheckLoginFunc(ConnectStatus stat, ref ConnectContainer container) {
		// Takes no action in any state; CheckLogin reads the result from the container afterwards.
		switch(stat) {
		case ConnectStatus.INIT:
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			break;
		case ConnectStatus.ERROR:
			break;
		}
	}
	
	//ポーズ時
	private void OnApplicationPause(bool status) {
		if(status == true) {
			//PAUSE開始
		} else {
			//PAUSE解除
			if (isCheck == true) {
				isSkip = true;
				StartCoroutine(CheckLogin());
			}
		}
	}
}
