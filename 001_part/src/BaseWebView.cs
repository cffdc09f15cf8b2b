using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// WebView からの通知を受け取るコールバック.
/// </summary>
/// <param name="webview">通知元の WebView.</param>
/// <param name="stat">通知の種類.</param>
/// <param name="obj">Open で渡されたオブジェクト.</param>
/// <returns>CONTINUE なら既定の処理を続ける.</returns>
public delegate WEBVIEW_CB_RESULT WebViewCallback(BaseWebView webview, WEBVIEW_CB stat, object obj);

/// <summary>
/// WebView からの通知の種類.
/// </summary>
public enum WEBVIEW_CB
{
	JS_CMD,			// ページからコマンドが届いた (jsonData, jsonCmd)
	BUILD_URL,		// 読み込む前. htmlUrl を書き換えてよい
	CLOSED,			// 閉じた
	LOAD_FINISHED,	// ページの読み込みが終わった
}

/// <summary>
/// WebViewCallback の戻り値.
/// </summary>
public enum WEBVIEW_CB_RESULT
{
	CONTINUE,		// 既定の処理を続ける
	BREAK,			// 既定の処理をしない
}

/// <summary>
/// ページから送られるコマンド. ページは "cmd" に名前を小文字で送る (例: "close", "get_param").
/// </summary>
public enum JS_CMD
{
	NONE,
	WEBVIEW,				// WebView のエラー
	CLOSE,					// 閉じる
	LOADING,				// 読み込み中表示 "val": "on" / "off"
	SCENE,					// シーン切り替え "scene"
	RESIZE,					// サイズ変更 "response"
	CACHE_CLEAR,			// キャッシュ削除
	GET_TITLE,				// ページのタイトル "title"
	GET_URL,				// ページの URL "url"
	GET_ELEMENT,			// ページの要素 "element"
	GET_PARAM,				// パラメータ "scene"
	OPEN_BROWSER,			// ブラウザで開く "url"
	DEBUG_REMOVE_COOKIE,	// デバッグ用. uuid を消す
	ANDROID_INPUT,			// 入力欄 "stat": "start" / "end", "text"
	VIEW_ACHIEVEMENT,		// 実績画面
	ADD_ACHIEVEMENT,		// 実績解除 "aid"
	DEBUG_CMD,				// デバッグ用 "debug"
	MAINTENANCE,			// メンテナンス "url"
}

/// <summary>
/// WebView の表示サイズ.
/// </summary>
public enum WEBVIEW_SIZE
{
	FULL,			// 画面全体
	MARGIN,			// SetMargins で指定した余白の内側
}

/// <summary>
/// WebView の基底クラス. WebViewObject を持ち、ページの読み込み、ページから届くコマンドの受け渡し、
/// 表示サイズと Cookie を扱う. ページからのコマンドはキューに積まれ、1 フレームに 1 つずつ渡される.
/// </summary>
public abstract class BaseWebView : MonoBehaviour
{
	/// <summary>
	/// 閉じる前に Cookie を待つ状態.
	/// </summary>
	protected enum WaitCookieState
	{
		NONE,
		WAIT,
	}

	/// <summary>
	/// ページから届いた最新のコマンド.
	/// </summary>
	public JsonData jsonData;

	/// <summary>
	/// ページから届いた最新のコマンドの種類.
	/// </summary>
	public JS_CMD jsonCmd = JS_CMD.NONE;

	/// <summary>
	/// 読み込む URL. BUILD_URL のコールバックで書き換えられる.
	/// </summary>
	public string htmlUrl = string.Empty;

	/// <summary>
	/// WebView を開いているか.
	/// </summary>
	public bool IsActiveWebView { get; set; }

	protected WebViewObject webViewObject;

	protected bool isWebViewError = false;
	protected bool close = false;
	protected bool webViewLoadCancel = false;
	protected bool webViewTimeOut = false;
	protected WaitCookieState waitCookieState = WaitCookieState.NONE;

	protected WebViewCallback closeCallback;
	protected WebViewCallback webViewCallback;
	protected object callbackObj;

	/// <summary>
	/// ページからの応答を待っている時間. -1 なら待っていない.
	/// </summary>
	protected float jsWebViewElapsedTime = -1;

	protected WebViewConfig.URLID currentUrlID = WebViewConfig.URLID.MAX;

	/// <summary>
	/// ページの "cmd" の文字列 (JS_CMD の名前の小文字) から JS_CMD を引く.
	/// </summary>
	protected Dictionary<string, JS_CMD> js_cmd;

	protected JsonData sceneJson;
	protected string pageTitle;
	protected string pageUrl;
	protected string element;

	// SetMargins で指定された余白
	protected int marginLeft = 0;
	protected int marginTop = 0;
	protected int marginRight = 0;
	protected int marginBottom = 0;

	// ページからのコマンドのキュー
	private Queue<string> jsCommandQueue = new Queue<string>();
	private Action<string> jsCommandReceiver;
	private Coroutine jsCommandCoroutine;

	// 読み込み完了待ち
	private Coroutine loadCoroutine;

	public virtual void Awake()
	{
		js_cmd = new Dictionary<string, JS_CMD>();
		foreach (JS_CMD cmd in Enum.GetValues(typeof(JS_CMD))) {
			js_cmd[cmd.ToString().ToLowerInvariant()] = cmd;
		}

		jsWebViewElapsedTime = -1;
		currentUrlID = WebViewConfig.URLID.MAX;
		waitCookieState = WaitCookieState.NONE;
		IsActiveWebView = false;
	}

	/// <summary>
	/// 閉じる準備をする. 閉じたら callback に CLOSED が通知される.
	/// </summary>
	public abstract void SetClose(WebViewCallback callback = null);

	/// <summary>
	/// すぐに閉じる.
	/// </summary>
	public abstract void Close();

	/// <summary>
	/// アプリ側から閉じる. 読み込み中ならそれを取りやめる.
	/// </summary>
	public abstract void CloseWebViewFromClient();

	/// <summary>
	/// ページの読み込みが終わっているか.
	/// </summary>
	public bool IsPageFinished()
	{
		return (webViewObject != null) && webViewObject.IsPageFinished();
	}

	/// <summary>
	/// ページで JavaScript を実行する.
	/// </summary>
	public void EvaluateJS(string js)
	{
		if (webViewObject != null) {
			webViewObject.EvaluateJS(js);
		}
	}

	/// <summary>
	/// 余白を指定して WebView の大きさを決める (ピクセル).
	/// </summary>
	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
		if (webViewObject != null) {
			webViewObject.SetMargins(left, top, right, bottom);
		}
	}

	/// <summary>
	/// WebView を表示する / 隠す.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if (webViewObject != null) {
			webViewObject.SetVisibility(visible);
		}
	}

	/// <summary>
	/// ネットワークに繋がらない、またはページから応答がないときの処理. エラーとして接続エラーのダイアログを出す.
	/// </summary>
	protected void ReachabilityErrorCallback()
	{
		Debug.Log("WebView reachability error");
		isWebViewError = true;
		Platform.GetReachabilityStatusStop();
		Platform.HideProgress(PLATFORM_PROGRESS_INDEX.WEBVIEW_LOADING);

		GameObject singleton = GameObject.Find("Singleton");
		if (singleton != null) {
			Connect connect = singleton.GetComponentInChildren<Connect>();
			if (connect != null) {
				connect.OpenErrorDialog();
			}
		}
	}

	/// <summary>
	/// ページからのコマンドの受け付けを始める. コマンドは 1 フレームに 1 つずつ cb に渡される.
	/// </summary>
	protected void jsCommandStart(Action<string> cb)
	{
		jsCommandEnd();
		jsCommandReceiver = cb;
		jsCommandCoroutine = StartCoroutine(jsCommandLoop());
	}

	/// <summary>
	/// ページからのコマンドをキューに積む.
	/// </summary>
	protected void jsCommandPush(string msg)
	{
		lock (jsCommandQueue) {
			jsCommandQueue.Enqueue(msg);
		}
	}

	/// <summary>
	/// ページからのコマンドの受け付けを終える. 残っているコマンドは捨てる.
	/// </summary>
	protected void jsCommandEnd()
	{
		if (jsCommandCoroutine != null) {
			StopCoroutine(jsCommandCoroutine);
			jsCommandCoroutine = null;
		}
		jsCommandReceiver = null;
		lock (jsCommandQueue) {
			jsCommandQueue.Clear();
		}
	}

	private IEnumerator jsCommandLoop()
	{
		while (true) {
			string msg = null;
			lock (jsCommandQueue) {
				if (jsCommandQueue.Count > 0) {
					msg = jsCommandQueue.Dequeue();
				}
			}
			if (msg != null && jsCommandReceiver != null) {
				try {
					jsCommandReceiver(msg);
				} catch (Exception e) {
					Debug.LogWarning("jsCommand: " + e.Message);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// WebView の背景色.
	/// </summary>
	protected void SetBackground(int r, int g, int b, int a)
	{
		if (webViewObject != null) {
			webViewObject.SetBackground(r, g, b, a);
		}
	}

	/// <summary>
	/// セッション ID (PlayerPrefs "cookie_sid") を WebView のリクエストヘッダに載せる.
	/// </summary>
	protected void SetCookie()
	{
		if (webViewObject != null) {
			webViewObject.SetHeader("X-Alternate-Cookie-Sid", UserConfig.GetSID());
		}
	}

	/// <summary>
	/// SCENE コマンドの "scene" からシーン名 (またはビルド番号の文字列) を得る. なければ null.
	/// </summary>
	protected string GetSceneName(JsonData json)
	{
		if (json == null || !json.IsObject || !json.ContainsKey("scene")) {
			return null;
		}
		JsonData scene = json["scene"];
		if (scene == null || scene.IsObject || scene.IsArray) {
			return null;
		}
		return scene.ToString();
	}

	/// <summary>
	/// URL を読み込む. 読み込みが終わったら cb に LOAD_FINISHED を通知する. 応答を待つ間は
	/// jsWebViewElapsedTime を数え、読み込めなかったときは isWebViewError を立てる.
	/// </summary>
	protected void LoadURL(string url, WebViewConfig.URLID id, WebViewCallback cb)
	{
		if (loadCoroutine != null) {
			StopCoroutine(loadCoroutine);
			loadCoroutine = null;
		}

		isWebViewError = false;
		webViewLoadCancel = false;
		pageTitle = null;
		pageUrl = url;
		element = null;
		jsWebViewElapsedTime = 0;

		webViewObject.LoadURL(url);
		loadCoroutine = StartCoroutine(WaitLoadURL(url, id, cb));
	}

	private IEnumerator WaitLoadURL(string url, WebViewConfig.URLID id, WebViewCallback cb)
	{
		while (!webViewObject.IsPageFinished()) {
			yield return null;
		}
		loadCoroutine = null;

		if (!string.IsNullOrEmpty(webViewObject.LoadError)) {
			// 応答がないまま jsWebViewElapsedTime が進み、タイムアウトになる
			Debug.LogWarning("WebView load error (" + id + "): " + webViewObject.LoadError);
			isWebViewError = true;
			yield break;
		}

		jsWebViewElapsedTime = -1;
		if (cb != null) {
			cb(this, WEBVIEW_CB.LOAD_FINISHED, url);
		}
	}

	/// <summary>
	/// URLID ごとの表示サイズ. お知らせは余白の内側、それ以外は画面全体.
	/// </summary>
	protected WEBVIEW_SIZE GetViewSize(WebViewConfig.URLID id)
	{
		switch (id) {
		case WebViewConfig.URLID.INFORMATION:
			return WEBVIEW_SIZE.MARGIN;
		default:
			return WEBVIEW_SIZE.FULL;
		}
	}

	/// <summary>
	/// 表示サイズに合わせて余白を設定し、表示を切り替える.
	/// </summary>
	protected void SetWebViewMargins(WEBVIEW_SIZE size, bool visible)
	{
		if (webViewObject == null) {
			return;
		}
		switch (size) {
		case WEBVIEW_SIZE.MARGIN:
			webViewObject.SetMargins(marginLeft, marginTop, marginRight, marginBottom);
			break;
		default:
			webViewObject.SetMargins(0, 0, 0, 0);
			break;
		}
		webViewObject.SetVisibility(visible);
	}
}
