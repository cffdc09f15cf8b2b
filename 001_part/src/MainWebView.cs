/*
 * Drives one embedded web view and turns JSON messages from its pages into game actions. Open
 * builds the page URL from the configured base and path, initialises the view once, fills in the
 * timestamp and session placeholders and loads the page. Each JS message is passed to
 * jsCommandPush, and jsCommandCallback, registered through jsCommandStart, handles it. The
 * caller's callback sees every command before the built-in handling and can stop it. Closing is
 * deferred: SetClose sets a flag, and Update waits for any pending cookie wait, then either
 * consults the close callback each frame or calls Close, which starts any pending scene change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Text.RegularExpressions;

public class MainWebView : BaseWebView
{
	private AssetBundleControl assetBundleControl;

	private string sceneChange;
	private bool isInit = false;
	public bool IsInit
	{
		get{return isInit;}
	}

	static Dictionary<string, int> jj;
	static Dictionary<string, int> jk;

	private Regex cookie_regex = new Regex("\\+");

	public override void Awake()
	{
		// Created before base.Awake so the field is already set when the base class initialises.
		webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
		base.Awake();

		isWebViewError = false;
	}

	/// <summary>
	/// The rest of the code waits for isInit, which is set only after the user agent and the asset
	/// bundle controller are ready.
	/// </summary>
	IEnumerator Start () {
		GameObject parent = GameObject.Find("Singleton");
		webViewObject.transform.parent = parent.transform;

		// login 時に何故か通らないので、何処かで一度 WebView 起動させる
		if (String.IsNullOrEmpty(Platform.userAgent)) {
			MainWebView mwv = parent.GetComponentInChildren<MainWebView>();
			mwv.Open(WebViewConfig.URLID.USER_AGENT);
			yield return null;
			// Waits at most two frames for the page before reading the user agent; if it is still
			// empty, it is read straight from the view object.
			if (!mwv.IsActiveWebView || mwv.IsPageFinished()) {
				yield return null;
			}
			if (String.IsNullOrEmpty(Platform.userAgent)) {
				Platform.userAgent = webViewObject.GetUserAgent();
				Debug.Log("User-Agent: "+Platform.userAgent);
			}
			mwv.Close();
		}

		assetBundleControl = parent.GetComponentInChildren<AssetBundleControl>();
		yield return null;

		isInit = true;
	}

	private void Update()
	{
		if (close)
		{
			// close stays true while a cookie wait is pending, so the close callback or Close runs
			// only after GetCookieAsync returns the state to NONE.
			if(waitCookieState != WaitCookieState.NONE)
			{
				GetCookieAsync();
			}
			else if ( closeCallback != null ) {
				// The callback is asked again every frame for as long as it returns CONTINUE; this
				// branch does not call Close itself.
				if (closeCallback(this, WEBVIEW_CB.CLOSED, null) != WEBVIEW_CB_RESULT.CONTINUE) {
					closeCallback = null;
					close = false;
					Debug.Log("closed");
				}
			} else {
				Close();
				close = false;
				Debug.Log("closed");
			}
		}
		else
		{
			// A negative value means no JS reply is awaited; once the value reaches zero or more,
			// it counts up until a message arrives (jsCommandCallback sets it back to -1) or 60
			// seconds pass.
			if (jsWebViewElapsedTime >= 0) {
				jsWebViewElapsedTime += Time.deltaTime;
				if (jsWebViewElapsedTime > 60.0f) {
					Debug.Log("jsCallback timeout");
					webViewTimeOut = true;
				}
			}
		}

		// Handled outside the close branch, so a timeout raised elsewhere is also acted on while
		// closing.
		if (webViewTimeOut) {
			webViewTimeOut = false;
			ReachabilityErrorCallback();
			jsWebViewElapsedTime = -1;
			webViewObject.SetVisibility(false);
		}
	}

	private void OnDestroy()
	{
		jsCommandEnd();
	}

	/// <summary>
	/// IsActiveWebView を自動で false にはしない
	/// </summary>
	public override void SetClose(WebViewCallback callback = null)
	{
		close = true;
		closeCallback = callback;
		webViewCallback = null;
		Debug.Log("closing...");
	}

	private void ChangeScene()
	{
		if(!String.IsNullOrEmpty(sceneChange))
		{
			// A name made only of digits is treated as a build index: "3" loads level 3 unless
			// level 3 is already loaded; anything else is loaded by name.
			if (Regex.IsMatch(sceneChange, "^[0-9]+$")) {
				int levelIndex = int.Parse(sceneChange);
				if (Application.loadedLevel != levelIndex) {
					LoadTransition.Load(levelIndex, LoadTransition.FADE_TIME, Color.white);
				}
			} else {
				if (Application.loadedLevelName != sceneChange) {
					LoadTransition.Load(sceneChange, LoadTransition.FADE_TIME, Color.white);
				}
			}
			// Cleared whether or not a load was started, so each request is acted on at most once.
			sceneChange = null;
		}
	}

	public override void Close()
	{
		webViewObject.SetVisibility(false);
		
		IsActiveWebView = false;
		jsWebViewElapsedTime = -1;
		// MAX serves as the value for no page open.
		currentUrlID = WebViewConfig.URLID.MAX;
		SetBackground(0,0,0,255);

		ChangeScene();
	}
	public override void CloseWebViewFromClient()
	{
		Debug.Log("closing from client...");
		
		// Also ends a pending cookie wait in GetCookieAsync on its next poll.
		webViewLoadCancel = true;
		// Skipping SetClose when a close is already pending keeps its close callback from being
		// replaced with null.
		if (!close) {
			SetClose();
		}
	}

	public void GetCookie( )
	{
		waitCookieState = WaitCookieState.WAIT;
	}

	private void GetCookieAsync()
	{
		switch( waitCookieState )
		{
		case WaitCookieState.NONE:
			break;

		case WaitCookieState.WAIT:
			// The wait ends on a cancelled load, a view error or a finished page; otherwise it
			// stays in WAIT and is polled again next frame.
			if (webViewLoadCancel || isWebViewError) {
				waitCookieState = WaitCookieState.NONE;
				return;
			}
			if (webViewObject.IsPageFinished()) {
				waitCookieState = WaitCookieState.NONE;
			}
			break;
		}
	}

	/** 
	 * ユーザ登録しているか
	 * */
	public bool isRegistered()
	{
		bool rtn = false;

		return rtn;
	}

	/** 
	 * セッションIDが存在しているか
	 * */
	public bool haveSession()
	{
		// A session exists only when the stored SID is non-empty.
		bool ret = !string.IsNullOrEmpty(UserConfig.GetSID());
		if (!ret) {
			Debug.Log("Session ID not found.");
		}
		return ret;
	}

    private IEnumerator GotoMaintenance()
    {
		// transition中にloadしないよう空チェック
		while (LoadTransition.IsLoadTransition) {
			yield return null;
		}
		LoadTransition.Load("Maintenance", LoadTransition.FADE_TIME, Color.white);
    }

	private static string EscapeJsString(string s)
	{
		if (s == null) {
			return string.Empty;
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
		foreach (char c in s) {
			switch (c) {
			case '\\': sb.Append("\\\\"); break;
			case '\'': sb.Append("\\'"); break;
			case '"': sb.Append("\\\""); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '<': sb.Append("\\u003c"); break;
			case '\u2028': sb.Append("\\u2028"); break;
			case '\u2029': sb.Append("\\u2029"); break;
			default:
				if (c < 0x20) {
					sb.Append(String.Format("\\u{0:x4}", (int)c));
				} else {
					sb.Append(c);
				}
				break;
			}
		}
		return sb.ToString();
	}

	private void jsCommandCallback(string msg) {

		try {
			// Any incoming message stops the 60-second timeout counted in Update.
			jsWebViewElapsedTime = -1;
			msg = WWW.UnEscapeURL(msg);
	        Debug.Log(String.Format("CallFromJS[{0}]", msg));

			jsonData = JsonMapper.ToObject(msg);

			string cmd = (string)jsonData["cmd"];
			jsonCmd = JS_CMD.NONE;
			if (!String.IsNullOrEmpty(cmd)) {
				try {
					// An unknown command makes this lookup throw; the warning is logged and
					// jsonCmd stays NONE, so the built-in switch below does nothing.
					jsonCmd = js_cmd[cmd];

					// Acts only on the first maintenance command; the url is optional and stays
					// empty if reading it throws.
					if ((jsonCmd == JS_CMD.MAINTENANCE) && (!Common.maintenanceMode)) {
						string url = string.Empty;
						try {
							url = (string)jsonData["url"];
						}
						catch (Exception) {
						}
						Common.maintenanceMode = true;
						Common.maintenanceUrl = url;
                        StartCoroutine("GotoMaintenance");
					}
				} catch (Exception) {
					Debug.LogWarning("unknown cmd:"+cmd+"\n"+msg);
				}
			}

			WEBVIEW_CB_RESULT ret = WEBVIEW_CB_RESULT.CONTINUE;
			if (webViewCallback != null) {
				// Parsed again after the callback too, so the switch below works on this message's
				// own data.
				jsonData = JsonMapper.ToObject(msg); // WebViewCallback で jsonData が書き換わるので
				ret = webViewCallback(this, WEBVIEW_CB.JS_CMD, callbackObj);
				jsonData = JsonMapper.ToObject(msg);
			}
			// Built-in handling runs only when there is no callback or the callback returned
			// CONTINUE.
			if (ret == WEBVIEW_CB_RESULT.CONTINUE)
			{
				switch( jsonCmd )
				{
				case JS_CMD.WEBVIEW:
					Debug.Log("*******************web view error***********************\n"+Application.loadedLevelName);
					ReachabilityErrorCallback();
					break;
				case JS_CMD.CLOSE:
					// The cookie wait is started before the close flag, so Update holds the close
					// until the page has finished loading.
					GetCookie();
					SetClose();
					break;
				case JS_CMD.LOADING:
					string state = (string)jsonData["val"];
					if (state == "on") {
						Platform.ShowProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW_LOADING);
						// Reachability is watched only while the page reports it is loading; any
						// value other than "on" stops the watch and hides the indicator.
						Platform.GetReachabilityStatusStart(ReachabilityErrorCallback);
					} else {
						Platform.GetReachabilityStatusStop();
						Platform.HideProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW_LOADING);
					}
					break;
				case JS_CMD.SCENE:
					sceneJson = jsonData;
					string sceneName = GetSceneName(jsonData);
					Debug.Log("-MainWebView.SCENE-"+sceneName);
					if (!String.IsNullOrEmpty(sceneName)) {
						LoadTransition.Load(sceneName, LoadTransition.FADE_TIME, Color.white);
						// Set after Load because Load resets it to false.
						LoadTransition.isPrevSceneWeb = true;
					}
					break;
				case JS_CMD.RESIZE:
					string param = (string)jsonData["response"];
					// The response goes back to the page inside a single-quoted literal, so it is
					// escaped first.
					EvaluateJS("Util.unityApiOnResizeWindow('"+EscapeJsString(param)+"');");
					break;
				case JS_CMD.CACHE_CLEAR:
					assetBundleControl.ClearAssetBundles(true);
					Caching.CleanCache();
					break;
				case JS_CMD.GET_TITLE:
					pageTitle = (string)jsonData["title"];
					break;
				case JS_CMD.GET_URL:
					pageUrl = (string)jsonData["url"];
					break;
				case JS_CMD.GET_ELEMENT:
					element = (string)jsonData["element"];
					break;
				case JS_CMD.OPEN_BROWSER:
					string url = (string)jsonData["url"];
					Platform.OpenBrowser(url);
					break;
				case JS_CMD.DEBUG_REMOVE_COOKIE:
					UserConfig.SetUUID(string.Empty);
					break;
				case JS_CMD.ANDROID_INPUT:
					string androidInputState = (string)jsonData["stat"];
					AndroidInputMgr input = GameObject.Find("Singleton").GetComponentInChildren<AndroidInputMgr>();
					Debug.Log("Input:"+androidInputState);
					switch (androidInputState) {
					case "start":
						{
							string text = string.Empty;
							try {
								text = (string)jsonData["text"];
							}
							catch (Exception) {
							}
							input.Init(text);
						}
						break;
					case "end":
						input.End();
						break;
					}
					break;
				case JS_CMD.VIEW_ACHIEVEMENT:
					switch (UserConfig.GetSocialPlatform())
					{
					// INIT does nothing, CANCEL starts sign-in again, and only LOGGEDIN shows the
					// achievements screen.
					case SOCIAL_PLATFORM.INIT:
						break;
					case SOCIAL_PLATFORM.CANCEL:
						SocialPlatform.Auth();
						break;
					case SOCIAL_PLATFORM.LOGGEDIN:
						SocialPlatform.ShowAchievementsUI();
						break;
					}
					break;
				case JS_CMD.ADD_ACHIEVEMENT:
					string aid = (string)jsonData["aid"];
					if (!string.IsNullOrEmpty(aid)) {
						SocialPlatform.AddAchievement(aid);
					}
					break;
				case JS_CMD.DEBUG_CMD:
					string debugCmd = (string)jsonData["debug"];
					// "user" and "init" run only in debug builds; "clearasset" runs in every
					// build.
					switch (debugCmd) {
					case "user":
						if (Debug.isDebugBuild) {
							UserConfig.SetDebugBaseUrl((string)jsonData["url"]);
							LoadTransition.Load("Login", LoadTransition.FADE_TIME, Color.white);
						}
						break;
					case "init":
						if (Debug.isDebugBuild) {
							PlayerPrefs.DeleteAll();
						}
						break;
					case "clearasset":
						assetBundleControl.ClearAssetBundles(true);
						Caching.CleanCache();
						break;
					case "init_achievement":
						if (Debug.isDebugBuild) {
							Debug.Log("ResetAllAchievements");
						}
						break;
					}
					break;
				}
			}
		} catch (System.Exception ex) {
			Debug.Log(ex.Message);
		}
	}

	/** Webビューを開く */
	public void Open(WebViewConfig.URLID id, WebViewCallback callback=null, object obj=null)
	{
		webViewCallback = callback;
		callbackObj = obj;

		isWebViewError = false;

		Debug.Log("URLID: "+id);
		string uri = UserConfig.html_base;
		// An empty configured path leaves htmlUrl empty rather than set to the bare base.
		if (String.IsNullOrEmpty(WebViewConfig.webViewURL[id])) {
			htmlUrl = String.Empty;
		}
		else {
			htmlUrl = uri + WebViewConfig.webViewURL[id];
		}
		currentUrlID = id;

		// The view is set up only once; later calls reuse it along with its JS hook and permitted
		// URL.
		if (!webViewObject.isInit())
		{
			jsCommandStart(jsCommandCallback);
			webViewObject.Init(true,
				cb: (string msg) =>
				{
					Debug.Log(String.Format("Push JS {0}", msg));
					jsCommandPush(msg);
				}
			);

			// リダイレクト先がChrome仕様の場合の対策として、ドメイン部分にワイルドカードを適用しておく
			string permitUrl = Regex.Replace(UserConfig.html_base, @"(https?://[^/]+/).*", @"$1");
			webViewObject.AddPermitUrl(permitUrl);
		}

		if (String.IsNullOrEmpty(Platform.userAgent)) {
			Platform.userAgent = webViewObject.GetUserAgent();
			Debug.Log("User-Agent: "+Platform.userAgent);
		}

		// For DEBUG_USER the method stops after setup: nothing is loaded, and visibility and
		// IsActiveWebView stay unchanged.
		if (id == WebViewConfig.URLID.DEBUG_USER)
		{
			return;
		}

		if (webViewCallback != null) {
			// The callback gets BUILD_URL before the placeholders are filled in.
			webViewCallback(this, WEBVIEW_CB.BUILD_URL, callbackObj);
		}

		string curTime;
		bool is_anonymous = true;

		DateTime dt = DateTime.Now;
		// Local time as 14 digits, year through second, replaces __TIMESTAMP__.
		curTime = dt.ToString("yyyyMMddHHmmss");

		htmlUrl = Regex.Replace( htmlUrl, "__TIMESTAMP__", curTime);
		htmlUrl = Regex.Replace( htmlUrl, "__SID__", UserConfig.GetSID());

		webViewObject.SetHeader("X-Alternate-Cookie-Sid", UserConfig.GetSID());

		// ユーザー登録判定
		is_anonymous = true;

		Debug.Log("open url: "+htmlUrl);

		// load
		switch( id )
		{
		case WebViewConfig.URLID.MAIN:
			SetBackground(0, 0, 0, 0);
			SetCookie();
			is_anonymous = false;
			LoadURL( htmlUrl, id, LoadUrlCallback );
			break;
			
		case WebViewConfig.URLID.USER_AGENT:
			SetBackground(0, 0, 0, 0);
			SetCookie();
			is_anonymous = false;
			LoadURL( htmlUrl, id, LoadUrlCallback );
			break;
			
		default:
			SetBackground(0, 0, 0, 0);
			SetCookie();
			is_anonymous = false;
			LoadURL( htmlUrl, id, LoadUrlCallback );
			break;
		}

		webViewObject.SetBackground(0, 0, 0, 0);
		webViewObject.SetVisibility(true);
		IsActiveWebView = true;
	}

	private WEBVIEW_CB_RESULT LoadUrlCallback(BaseWebView webview, WEBVIEW_CB stat, object obj)
	{
		WEBVIEW_CB_RESULT rtn = WEBVIEW_CB_RESULT.CONTINUE;
		// A load that finishes after the view was closed is ignored.
		if (!IsActiveWebView) {
			return WEBVIEW_CB_RESULT.CONTINUE;
		}  
		if (webViewCallback != null) {
			rtn = webViewCallback(this, WEBVIEW_CB.LOAD_FINISHED, callbackObj);
			// Margins are applied only when a caller callback exists and returns CONTINUE, and
			// never for the INFORMATION page.
			if (rtn == WEBVIEW_CB_RESULT.CONTINUE) {
				WEBVIEW_SIZE si = GetViewSize(currentUrlID);
				switch (currentUrlID) {
				case WebViewConfig.URLID.INFORMATION:
					break;
				default:
					SetWebViewMargins(si, true);
					break;
				}
			}
		}
		return WEBVIEW_CB_RESULT.CONTINUE;
	}
}
