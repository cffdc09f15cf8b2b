/*
 * Runs HTTP POSTs and file loads as Unity coroutines, each tracked by a ConnectContainer that
 * callers poll until its isActive flag clears. Post builds the container and starts ExecPost.
 * ExecPost waits on a WWWmutex keyed by m_name, so only one request or file load runs at a time.
 * It then lets the caller's callback adjust the URL, query and body during INIT, and repeats
 * ExecPostCore until it succeeds, hits a session timeout or runs out of retries. ExecPostCore
 * classifies the response by scanning its text, handles maintenance, and reports through VALIDATE,
 * FINISH, ERROR or TIMEOUT callbacks. Error logs go into a queue, and each send takes one entry
 * during its INIT callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Connect : MonoBehaviour {
	/// <summary>
	/// Mutex key shared by ExecPost and ExecLoadFile, so posts and file loads also wait for each
	/// other.
	/// </summary>
	private const string m_name = "Connect";

	// エラーログ送信用キューのタグ情報とメッセージ情報
	public struct ErrLog
	{
		public string tag;
		public string message;
	}

	public enum RESPONSE_CODE {
		NG = 0,
		OK = 1,
		MAINTENANCE = 900,
		SESSION_TIMEOUT = 901,
		ACCOUNT_BAN = 902,
		CLIENT_VERSION_UP = 903,
		JAVASCRIPT_VERSION_UP = 904,
	}

	/// <summary>
	/// Maps the error type settled by ExecPostCore to the code stored in
	/// ConnectConfig.m_ResponseCode. Every ErrorTypeID member has an entry, so that lookup cannot
	/// miss.
	/// </summary>
	public static readonly Dictionary<ErrorTypeID,RESPONSE_CODE> responseCode = new Dictionary<ErrorTypeID, RESPONSE_CODE> {
		{ErrorTypeID.None, RESPONSE_CODE.OK},
		{ErrorTypeID.Other, RESPONSE_CODE.NG},
		{ErrorTypeID.SessionTimeOut, RESPONSE_CODE.SESSION_TIMEOUT},
		{ErrorTypeID.Maintenance, RESPONSE_CODE.MAINTENANCE},
		{ErrorTypeID.Ban, RESPONSE_CODE.ACCOUNT_BAN},
		{ErrorTypeID.ClientVerUp, RESPONSE_CODE.CLIENT_VERSION_UP},
		{ErrorTypeID.JSVerUp, RESPONSE_CODE.JAVASCRIPT_VERSION_UP},
	};

	// 通信を行う関数
	// 通常（問題なし）ならwww.text／www.bytesからレスポンスが取り出せます
	// エラー時はコールバック内で解析してください
	public ConnectContainer Post(ConnectConfig.ApiType at, ResultType rt, bool retry = true, bool dialog = true, ConnctCallback callback = null, object obj = null, float timeout = 10.0f) {
		Debug.LogWarning("Post : " + rt + " - " + ConnectConfig.apiUrl[at]);
		// The container constructor takes obj by ref, so a null argument is replaced with a fresh
		// object first.
		if (obj == null) {
			obj = new object();
		}
		ConnectContainer con =  new ConnectContainer(at, rt, retry, dialog, callback, ref obj, timeout);
		// The coroutine first waits for the mutex, so the returned container is not filled yet;
		// wait on its isActive flag before reading results.
		StartCoroutine(ExecPost(con));
		return con;
	}
	// ファイルの存在確認
	public bool isExists (string fileName) {
		string filePath = "jar:file://" + Application.dataPath + "/!/assets/" + fileName;
		return System.IO.File.Exists(filePath);
	}

	// ファイルの読み込み
	public ConnectContainer LoadFile (string fileName, bool dialog = true) {
		string filePath = "jar:file://" + Application.dataPath + "/!/assets/" + fileName;
		// File loads use a fixed 10-second total timeout, measured in ExecLoadFile.
		ConnectContainer con =  new ConnectContainer(filePath, dialog, 10.0f);
		StartCoroutine(ExecLoadFile(con));
		return con;
	}
	// URLのファイルを読み込み
	public ConnectContainer LoadUrlFile (string url, bool dialog = true) {
		ConnectContainer con =  new ConnectContainer(url, dialog, 10.0f);
		StartCoroutine(ExecLoadFile(con));
		return con;
	}

	public void WriteData(string filename, byte[] data) {
		string path = Platform.GetDeviceDocumentsPath();
		System.IO.FileStream fs = new  System.IO.FileStream(path + filename, System.IO.FileMode.Create);
		fs.Write(data, 0, data.Length);
		fs.Close();
	}

	// それ用のセッションＩＤを持たせる
	void SetSessionID(ConnectContainer con) {
		// Cleared because containers are reused across calls. This must run before the INIT
		// callback, since upload callbacks add their Content-Type and Content-Length headers to
		// the same dictionary afterwards and clearing later would drop them.
		con.sessionID.Clear ();
		string sid = UserConfig.GetSID();
		// Logs only whether the SID is set, never its value.
		Debug.Log("- WWW set cookie -\nCakeCookie[sid]: " + (string.IsNullOrEmpty(sid) ? "(empty)" : "(set)"));
		con.sessionID.Add("X-Alternate-Cookie-Sid", sid);
		if(!string.IsNullOrEmpty(Platform.userAgent)) {
			con.sessionID.Add("User-Agent", Platform.userAgent);
		}
		string version = Platform.GetAppVersion();
		con.sessionID.Add("APP-VERSION", version);
	}
	// POSTのコルーチン
	IEnumerator ExecPost(ConnectContainer con) {
		// Every path below reaches Release, matching the WaitOne here; a path without it would
		// block all later requests and file loads.
		isActive = true;
		yield return StartCoroutine(WaitOne());
		WWWForm form = new WWWForm();
		SetSessionID(con);
		string tmpUrl = ConnectConfig.apiUrl[con.apiType];
		con.url = UserConfig.html_base + tmpUrl;
		string debuglog = string.Empty;
		if(con.connectCallback != null) {
			// A slash is added so the INIT callback can append path text. If the URL still ends in
			// a slash afterwards, it is stripped again. For example, base "h/api" becomes "h/api/"
			// and then "h/api"; with add_prm ["a","b"] it ends as "h/api/a/b".
			con.url += "/";
			con.connectCallback(ConnectStatus.INIT, ref con);
			if(con.url.LastIndexOf("/") == (con.url.Length-1)) {
				con.url = con.url.Substring(0, con.url.Length-1);
			}
			if(con.add_prm.Count > 0) {
				foreach(string p in con.add_prm) {
					debuglog += "ADDPRM : " + p + "\n";
					con.url += "/" + p;
				}
			}
			// Query pairs are joined without URL encoding. For example, {did:x, type:10} gives
			// "?did=x&type=10&", and the trailing "&" is then cut. add_prm and param are only
			// applied when a callback exists.
			if(con.param.Count > 0) {
				con.url += "?";
				foreach(KeyValuePair<string, string> p in con.param) {
					debuglog += "GET : " + p.Key + "=" + p.Value + "\n";
					con.url += p.Key + "=" + p.Value + "&";
				}
				con.url = con.url.Substring(0, con.url.Length-1);
			}
		}
		// POST
		if (con.post.Count > 0) {
			foreach(KeyValuePair<string, string> p in con.post) {
				// A "retry" key is not sent as a form field; its value is appended to the end of
				// the URL as "/index/<value>".
				if(p.Key.Equals("retry")) {
					con.url += "/index/" + p.Value;
				} else {
					debuglog += "POST: " + p.Key + "=" + p.Value + "\n";
					form.AddField(p.Key, p.Value);
				}
			}
		}
		if(!string.IsNullOrEmpty(debuglog)) {
			debuglog = "\n" + debuglog;
		}

		byte[] postData = null;
		// Raw bytes set by an upload callback take precedence over any form fields.
		if(con.data != null) {
			postData = con.data;
		} else {
			postData = form.data;
		}
		// SetSessionID always adds the SID header, so this fires whenever the body is empty. The
		// dummy field keeps a body on the request, because ExecPostCore passes null data to WWW
		// for an empty body.
		if(con.sessionID.Count > 0 && postData.Length == 0) {
			// 何もない場合は、空のダミーデータ入力
			form.AddField("dummy", "dummy");
			postData = form.data;
		}

		// The loop ends on success or session timeout; otherwise it retries while isRetry is
		// positive, raising the stall timeout to 30 seconds for later attempts. For example,
		// isRetry 2 allows three attempts in total.
		while (true) {
			yield return StartCoroutine(ExecPostCore(con, postData));
			if (con.errorType == ErrorTypeID.None) {
				break;
			}
			if (con.errorType == ErrorTypeID.SessionTimeOut) {
				break;
			}
			if (con.isRetry <= 0) {

				Debug.LogError("connect retry count over");
				// それ以上はエラー
				con.errorType = ErrorTypeID.SessionTimeOut;
				if (con.connectCallback != null) {
					con.connectCallback(ConnectStatus.ERROR, ref con);
				}
				try {
					if (null != con.www) {
						con.www.Dispose();
						con.www = null;
					}
				} catch(Exception ex) {
					Debug.LogError(ex.Message);
				}

				break;
			}

			con.isRetry--;
			con.connectTimeout = 30.0f;

		}
		isActive = false;
		con.isActive = false;
		Release();
		yield break;
	}
	// POSTのコルーチン
	IEnumerator ExecPostCore(ConnectContainer con, byte[] data) {
		// Constant used only to compare against con.isText when choosing the text or binary
		// branch.
		bool btext = true;
		float elapsedTime = 0.0f;
		float prev_progress = 0.0f;

		string url = con.url;
		Debug.Log("<color=teal>url: " + url + "</color>");
		// Error fields are reset because the same container is reused for each retry.
		con.errorMessage = string.Empty;
		con.errorType = ErrorTypeID.None;
		con.isError = false;

		ConnectConfig.m_ResponseCode = RESPONSE_CODE.NG;
		WWW www;

		if(data.Length == 0) {
			www = new WWW(url, null, con.sessionID);
		} else {
			www = new WWW(url, data, con.sessionID);
		}
		// The timeout measures stall time, not total time: elapsedTime resets whenever progress
		// changes. For example, with a 10-second limit, progress stuck at 0.4 for 10 seconds ends
		// the wait.
		while(!www.isDone && null==www.error) 
		{
			if(prev_progress == www.progress) {
				// タイムアウト凍結カウント中
				elapsedTime += Time.deltaTime;
			} else {
				// progressが変化するため、タイムアウト凍結解除
				prev_progress = www.progress;
				elapsedTime = 0.0f;
			}
			if(elapsedTime >= con.connectTimeout) {
				// connect time out
				Debug.LogError("connect time out");
				break;
			}
			yield return null;
		}

		// 通信TimeOut確認エラー内容に回収
		if(elapsedTime >= con.connectTimeout) {
			con.isError = true;
			con.errorType = ErrorTypeID.Other;
			con.errorMessage = "error: connect time out";
		
		} else if(!string.IsNullOrEmpty(www.error)) {
			// 失敗
			con.isError = true;
			con.errorType = ErrorTypeID.Other;
			con.errorMessage = www.error;

		} else {
			// The binary branch only checks for empty bytes; the switch takes no action for any
			// image or binary type.
			if (con.isText != btext) {
				// バイナリデータを要求
				if(www.bytes.Length == 0) {
					con.isError = true;
					con.errorMessage = "error: connect response byte empty";
					con.errorType = ErrorTypeID.Other;
				} else {
					switch (con.resultType) {
						case ResultType.PNG:
						case ResultType.JPEG:
						case ResultType.BIN:
						break;
					}
				}
			} else {
				if(string.IsNullOrEmpty(www.text)) {
					con.isError = true;
					con.errorType = ErrorTypeID.Other;
					con.errorMessage = "error: connect response string empty";
				} else {

					switch (con.resultType) {
					case ResultType.JSON:

						// HTML文章を返す場合であるが
						if ( www.text.IndexOf("<") == 0 ){
							con.errorType = ErrorTypeID.Other;
						}
						else if( www.text.IndexOf("\"response_code\":"+(int)RESPONSE_CODE.SESSION_TIMEOUT) >= 0) {
							con.errorType = ErrorTypeID.SessionTimeOut;
						}
						else if( www.text.IndexOf("\"response_code\":"+(int)RESPONSE_CODE.ACCOUNT_BAN) >= 0) {
							con.errorType = ErrorTypeID.Ban;
						}
						else if( www.text.IndexOf("\"response_code\":"+(int)RESPONSE_CODE.CLIENT_VERSION_UP) >= 0) {
							con.errorType = ErrorTypeID.ClientVerUp;
							// ストアURLを設定する
							string resText = www.text;
							JsonData jsonData = JsonMapper.ToObject(resText);
							// The store URL is copied only when data.url exists and is not null.
							if(jsonData.ContainsKey("data") && jsonData["data"] != null && jsonData["data"].ContainsKey("url") && jsonData["data"]["url"] != null) {
								ConnectConfig.m_StoreUrl = (string)jsonData["data"]["url"];
							}
						}
						else if( www.text.IndexOf("\"response_code\":"+(int)RESPONSE_CODE.JAVASCRIPT_VERSION_UP) >= 0) {
							con.errorType = ErrorTypeID.JSVerUp;
						}
						// Any classified code, including session timeout and ban, marks the
						// attempt as an error.
						if (con.errorType != ErrorTypeID.None) {
							// データ形式が間違っているとき
							Debug.Log("NonJSON data=" + www.text);
							con.isError = true;
							con.errorMessage = "error: result is not json";
						}
						break;
					}
				}
			}
		}

		// debug log
		try {
			if(string.IsNullOrEmpty(www.error)) {
				if(con.isText) {
					int len = www.text.Length;
					// Logged text is cut at 15000 characters.
					if(len < 15000) {
						Debug.Log("connect www.text(" + len + "): " + www.text);
					} else {
						Debug.Log("connect www.text(" + len + "): " + www.text.Substring(0, 15000));
					}
				} else {
					Debug.Log("connect www.bytes: " + www.bytes.Length + " bytes");
				}
			}
		} catch(Exception e) {
			con.isError = true;
			con.errorMessage = "error: " + e.Message;
			con.errorType = ErrorTypeID.Other;
		}

		// 例外状態
		// メンテナンス状態
		string maintenance = null;
		// Reading the text is wrapped so a failure only logs and leaves maintenance null, which
		// skips the check below.
		try {
			maintenance = www.text;
		}
		catch (Exception e) {
			Debug.LogError(e.Message);
		}
		// Maintenance is checked only when no earlier error was found, by the same substring form
		// as above.
		if(! con.isError && ! string.IsNullOrEmpty(maintenance) && maintenance.IndexOf("\"response_code\":"+(int)RESPONSE_CODE.MAINTENANCE) >= 0) {
			// Only the first maintenance response switches scenes; later ones go straight to
			// waiting.
			if(! Common.maintenanceMode) {
				string location = string.Empty;
				 
				try {
					// JSON  formatが間違っていた場合は更新無しに
					
					JsonData paramJson = JsonMapper.ToObject(WWW.UnEscapeURL(maintenance));

					// The location comes from a top-level "maintenance" key after URL-unescaping;
					// any parse or cast failure leaves it empty.
					location = (string)paramJson["maintenance"];
	            } catch (System.Exception) {}

	            // 更新理由を取り出す
				string resText = www.text;
				JsonData jsonData = JsonMapper.ToObject(resText);
				if(jsonData.ContainsKey("data") && jsonData["data"] != null && jsonData["data"].ContainsKey("comment") && jsonData["data"]["comment"] != null) {
					ConnectConfig.m_MaintComment = (string)jsonData["data"]["comment"];
				}

				Common.maintenanceMode = true;
				Common.maintenanceUrl = location;
				ConnectConfig.m_ResponseCode = RESPONSE_CODE.MAINTENANCE;
				Debug.Log("isLoadTransition: " + LoadTransition.IsLoadTransition);
				LoadTransition.Load("Error");
				// 通信を諦める
			}
			// The mutex is released before an open-ended wait, so other requests can run while
			// this coroutine blocks until Common.maintenanceMode is cleared elsewhere.
			Release();
			while(Common.maintenanceMode) {
				yield return null;
			}
			yield break;
		}

		// {"code": "400", "name": "Bad Request", "url": "..."}
		int resCode = 0;
		if(!con.isError && con.isText && ! string.IsNullOrEmpty(www.text) && www.text.IndexOf("\"code\":") >= 0) {
			// The body is wrapped in an array so LitJson can parse it as a list and return a
			// dictionary. Its values are JsonData; "code" can arrive either as a number or as a string.
			string res = "{\"array\":[" + www.text + "]}";
			IDictionary search = (IDictionary)JsonMapper.ToObject( WWW.UnEscapeURL(res));
			IList list = (IList)search["array"];
			IDictionary dict = (IDictionary)list[0];
			// IntとStringが別れて返る可能性が高い
			if(!((JsonData)dict["code"]).IsString) {
				// A numeric code is read as long and narrowed; a string code is parsed. For
				// example, {"code":"404",...} yields 404 and the message "error: 404: <url>:
				// <name>".
				resCode = (int)(long)(JsonData)dict["code"];
			} else {
				resCode = Int32.Parse((string)(JsonData)dict["code"]);
			}
			if(resCode >= 400){
				string errUrl = (string)(JsonData)dict["url"];
				string errName = (string)(JsonData)dict["name"];
				con.errorMessage = "error: " + resCode + ": " + errUrl + ": " + errName;
				con.isError = true;
				con.errorType = ErrorTypeID.Other;
			}
		}
		ConnectConfig.m_ResponseCode = responseCode[con.errorType];

		// The WWW stays on the container so callbacks can read it; the error paths below dispose
		// it only when a callback exists.
		con.www = www;

		// Any non-empty errorMessage counts as an error even when isError was never set. When this
		// happens and no type was set yet, errorType becomes Other.
		con.isError |= con.errorMessage.Length > 0;
		if(con.isError) {
			string wellanex_error = string.Empty;
			if(con.errorType == ErrorTypeID.None) {
				con.errorType = ErrorTypeID.Other;
			}
			try {
				// A missing UNITY-ERROR header throws inside the try and leaves the prefix empty.
				wellanex_error = www.responseHeaders["UNITY-ERROR"] + "\n";
			} catch (System.Exception) {}
			con.errorMessage = wellanex_error + con.errorMessage;
			if (con.connectCallback != null) {
				if(elapsedTime >= con.connectTimeout) {
					con.connectCallback(ConnectStatus.TIMEOUT, ref con);
				} else {
					con.connectCallback(ConnectStatus.ERROR, ref con);
				}
				con.www.Dispose();
				con.www = null;
			}
		} else {
			if (con.connectCallback != null) {
				// VALIDATE lets the callback reject a response that passed these checks by setting
				// isError, which then raises ERROR.
				con.connectCallback(ConnectStatus.VALIDATE, ref con);
				if(con.isError)
				{
					con.connectCallback(ConnectStatus.ERROR, ref con);
					con.www.Dispose();
					con.www = null;

				}
				
			}
		}
		
		if(con.isError) {
			Debug.Log("<color=red>url: " + string.Format("error {0} res:{1} mes:{2}", url, resCode, con.errorMessage) + "</color>");
			// A stall timeout stays Other, so ExecPost retries it.
			if(elapsedTime >= con.connectTimeout) {
				// connect time out
				con.errorType = ErrorTypeID.Other;
				if (con.isDispErrorDialog) {
					OpenErrorDialog();
				}
			} else if(!string.IsNullOrEmpty(con.errorMessage)) {
				// connect isError
				// nginx の tomcat no activeを元にセッション切れ判定する

				bool sessionTimeOut = false;

				sessionTimeOut  = (con.errorType == ErrorTypeID.SessionTimeOut);
				// A "401" anywhere in the message, including inside a URL, counts as a session
				// timeout, which ends this attempt without a dialog.
				sessionTimeOut |= con.errorMessage.IndexOf("401") >= 0;
				sessionTimeOut |= con.errorMessage.IndexOf("java.io.IOException: Received authentication challenge is null") >= 0;

				if(sessionTimeOut) {
					con.errorType = ErrorTypeID.SessionTimeOut;
					yield break;
				} else {
					con.errorType = ErrorTypeID.Other;
					if (con.isDispErrorDialog) {
						OpenErrorDialog();
					}
					// After the dialog the type becomes SessionTimeOut, so ExecPost stops instead
					// of retrying.
					con.errorType = ErrorTypeID.SessionTimeOut;
				}
			} else {
				// An error without a message becomes Other and gets the dialog; any other
				// classified type returns immediately without one.
				if(con.errorType == ErrorTypeID.None) {
					con.errorMessage = "connect other error";
					con.errorType = ErrorTypeID.Other;
				}
				switch(con.errorType) {
				case ErrorTypeID.Other:
					// critical
					if (con.isDispErrorDialog) {
						OpenErrorDialog();
					}
					break;
				default:
					yield break;
				}
			}
			if (con.isDispErrorDialog) {
				// Waits until the dialog is closed, so any retry by ExecPost only starts
				// afterwards.
				while (Platform.GetDialogStatus() != PLATFORM_DIALOG_STATUS.NONE) {
					yield return null;
				}
			}
			yield break;
		} else {
			con.errorType = ErrorTypeID.None;
			// On success the body is stored as text or bytes depending on isText, and then FINISH
			// runs.
			if(con.isText) {
				con.responseString = www.text;
			} else {
				con.responseBytes = www.bytes;
			}
			if (con.connectCallback != null) {
				con.connectCallback(ConnectStatus.FINISH, ref con);
			}
		}
		yield break;
	}
	// ロードのコルーチン
	IEnumerator ExecLoadFile(ConnectContainer con) {
		isActive = true;
		// TimeOut計測用
		float elapsedTime = 0.0f;
		yield return StartCoroutine(WaitOne());
		string filePath = con.filename;
		WWW www = new WWW(filePath);
		// Unlike ExecPostCore, this timeout counts total time, not stall time.
		while (!www.isDone) {
			elapsedTime += Time.deltaTime;
			if (elapsedTime >= con.connectTimeout) {
				break;
			}
			yield return null;
		}
		// A load that did not finish in time, or that reports an error, is a failure; it releases
		// the mutex and clears both active flags.
		if(!www.isDone || !string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Fail Whale!" + filePath + "\n" + www.error);
			con.isError = true;
			con.errorType = ErrorTypeID.Other;
			if (con.isDispErrorDialog) {
				OpenErrorDialog();
			}
			Release();
			isActive = false;
			con.isActive = false;
			yield break;
		}

		con.errorType = ErrorTypeID.None;
		con.www = www;

		// 読み込んだデータを返す
		con.responseBytes = www.bytes;
		con.responseString = www.text;
		con.responseTexture = www.texture;
		Release();

		isActive = false;
		con.isActive = false;
		yield break;
	}


	public void UpLoadJson(ConnectStatus stat, ref ConnectContainer container) {

		switch(stat) {
		case ConnectStatus.INIT:
			// INIT callback for posting JSON: userObject is cast to string, so any other type
			// throws here. The body is encoded as UTF-8 bytes and takes precedence over form
			// fields in ExecPost.
			string obj = (string)container.userObject;
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();
			container.sessionID.Add ("Content-Type", "text/json");
			// Content-Length here is the UTF-8 byte count of the body.
			container.sessionID.Add ("Content-Length", string.Empty + encoding.GetByteCount (obj));
			container.data = encoding.GetBytes (obj);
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

	public void UpLoadPng(ConnectStatus stat, ref ConnectContainer container) {

		switch(stat) {
		case ConnectStatus.INIT:
			// INIT callback for raw image bytes: userObject must be a byte array, and
			// Content-Length is its length.
			byte[] jpgData = (byte[])container.userObject;
			container.sessionID.Add ("Content-Type", "image/png");
			container.sessionID.Add ("Content-Length", string.Empty + jpgData.Length);
			container.data = jpgData;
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

	public void OpenErrorDialog() {
		Platform.OpenDialog(new DialogCallback(ErrorDialog)
			,"Dialog.ConnectErrorTitle"
			,"Dialog.ConnectErrorMess"
			,"Dialog.ConnectErrorRetry"
			,null);
	}

	/// <summary>
	/// NO loads the Login scene and closes the dialog. RETRY only closes it; the retry itself comes
	/// from ExecPost's loop.
	/// </summary>
	void ErrorDialog(PLATFORM_DIALOG_STATUS stat) {

		switch(stat) {
		case PLATFORM_DIALOG_STATUS.NONE:
			//操作なし
			break;
		case PLATFORM_DIALOG_STATUS.YES:
			//未使用
			break;
		case PLATFORM_DIALOG_STATUS.NO:
			// Login画面へ
			LoadTransition.Load("Login");
			Platform.CloseDialog();
			break;
		case PLATFORM_DIALOG_STATUS.RETRY:
			// 再接続のため、ダイアログを閉じる
			Platform.CloseDialog();
			break;
		}
	}

	WWWmutex mutex;
	bool isActive;
	/// <summary>
	/// Polls each frame until the key is free, claims it, then yields one more frame. Every call
	/// must be paired with Release.
	/// </summary>
	IEnumerator WaitOne()
	{
		while (mutex.IsUse (m_name)) {
			yield return null;
		}
		mutex.Use (m_name);
		yield return null;
	}
	void Release()
	{
		mutex.Release (m_name);
	}

	void Awake () {
		// The mutex is created here, so Awake must run before any Post or LoadFile.
		mutex = new WWWmutex ();
		beforeGameResult = false;
	}

	/////// エラーログ送信機構 /////////
	private Queue<ErrLog> error_logs = new Queue<ErrLog>();

	/// <summary>
	/// エラーログの送信を行う（ログ送信キューに突っ込むだけ）
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="log">Log.</param>
	public void PostLog(string tag, string log)
	{
		ErrLog el;
		el.tag = tag;
		el.message = log;
		// Every call starts its own send; nothing batches the queue.
		StartCoroutine(ExecPostLog(el));
	}

	/// <summary>
	/// エラーログの送信を行うコルーチン
	/// </summary>
	/// <returns>The post log.</returns>
	/// <param name="log">Log.</param>
	private IEnumerator ExecPostLog(ErrLog log)
	{
		// キューに突っ込んでそれを取り出す
		error_logs.Enqueue(log);
		// Each send's INIT callback dequeues exactly one entry, and INIT runs once per Post, so
		// queue entries and sends match in count. However, the entry sent follows mutex order and
		// may not be the one queued by this call.
		ConnectContainer container = Post(ConnectConfig.ApiType.ErrorLog
			, ResultType.JSON
			, true
			, false
			, new ConnctCallback(PostLogCallback)
			, null, 10f );

		while (container.isActive) {
			yield return null;
		}
		
		if (container.errorType != ErrorTypeID.None) {
			yield break;
		}
		yield break;
	}

	/// <summary>
	/// ログ送信処理に割って入って認証データを挿入する
	/// </summary>
	/// <param name="stat">Stat.</param>
	/// <param name="container">Container.</param>
	private void PostLogCallback(ConnectStatus stat, ref ConnectContainer container) {
		
		switch(stat) {
		case ConnectStatus.INIT:
			// The member id is sent with every log.
			container.post.Add("member_id", string.Empty + UserConfig.GetMID());
			// キュー内のエラーログを取り出し格納する
			ErrLog el = error_logs.Dequeue();
			container.post.Add ("tag", el.tag);
			container.post.Add ("log", el.message);
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			// データ取得成功
			break;
		case ConnectStatus.ERROR:
			// 結果取得に失敗した。通信が成功していてもレスポンスに異常等ある場合を含む
			break;
		}
	}


	public enum ErrorTypeID
	{
		None,
		SessionTimeOut,
		Maintenance,
		Ban,
		ClientVerUp,
		JSVerUp,
		Other,
	}
	
	public enum ResultType {
		JSON,
		HTML,
		TEXT,
		PNG,
		JPEG,
		BIN,
	}
	
	public int tutoPhase {
		get;
		set;
	}
	// ゲーム終了判定前の状態
	public bool beforeGameResult {
		get;
		set;
	}
}
