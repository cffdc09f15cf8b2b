using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ネイティブダイアログの状態.
/// CLOSE（何も表示していない）→ OpenDialog → OPEN（回答待ち）→ 回答 → NONE（回答済み・残りの操作なし）→ CLOSE.
/// NONE は回答の次のフレームの終わりまで保たれ、その後 CLOSE に戻る.
/// YES / NO / RETRY はユーザーの回答としてコールバックに渡される値.
/// </summary>
public enum PLATFORM_DIALOG_STATUS {
	NONE,	// 回答済み（操作なし）
	YES,
	NO,
	RETRY,
	CLOSE,	// 閉じている（新しいダイアログを開ける）
	OPEN,	// 表示中（回答待ち）
}

/// <summary>
/// スピナーの種類.
/// </summary>
public enum PLATFORM_PROGRESS_INDEX {
	WEBVIEW_LOADING,
}

/// <summary>
/// ダイアログで選ばれたボタンを受け取る.
/// </summary>
public delegate void DialogCallback(PLATFORM_DIALOG_STATUS stat);

/// <summary>
/// フェード終了時に最後のアルファ値を受け取る.
/// </summary>
public delegate void FadeCallback(float last);

/// <summary>
/// バックボタンが押された時に呼ばれる.
/// </summary>
public delegate void BackButtonCallback();

/// <summary>
/// 端末のネイティブ機能との中継.
/// この端末では Application / SystemInfo から値を取り、表示を伴うもの（ダイアログ・スピナー・フェード）は状態だけを持つ.
/// ダイアログの回答はネイティブ側から OnDialogResult で届く.
/// </summary>
public class PlatformUtilObject : MonoBehaviour {

	// バックボタンで出す終了ダイアログの文言
	public string quitDlgTitle;
	public string quitDlgMess;
	public string quitDlgYes;
	public string quitDlgNo;

	/// <summary>
	/// アプリを起動したリンク（scheme://path?k=v）. リンクから起動されていなければ空.
	/// </summary>
	public string launchURL = string.Empty;

	/// <summary>
	/// 表示中のスピナー.
	/// </summary>
	public List<PLATFORM_PROGRESS_INDEX> progressList = new List<PLATFORM_PROGRESS_INDEX>();

	// フェード
	public bool isFadeOn = false;
	private bool isFading = false;
	private Coroutine fadeCoroutine = null;

	// ダイアログ（表示した内容はそのまま残す）
	public string dialogTitle;
	public string dialogMessage;
	public string dialogButton1;
	private PLATFORM_DIALOG_STATUS dialogStatus = PLATFORM_DIALOG_STATUS.CLOSE;
	private DialogCallback dialogCallback = null;
	private int dialogAnsweredFrame = 0;

	// バックボタン
	private BackButtonCallback backButtonCallback = null;
	private bool isEnableBackButton = true;
	private bool isEnableBackButtonDialog = true;

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init() {
		dialogStatus = PLATFORM_DIALOG_STATUS.CLOSE;
		dialogCallback = null;
		progressList.Clear();
	}

	/// <summary>
	/// root化された端末か. この端末では常に false.
	/// </summary>
	public bool IsRooted() {
		return false;
	}

	/// <summary>
	/// アプリのバージョン名.
	/// </summary>
	public string GetAppVersion() {
		return Application.version;
	}

	/// <summary>
	/// 端末固有のID.
	/// </summary>
	public string GetUniqID() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// ブラウザで開く.
	/// </summary>
	public void OpenBrowser(string url) {
		Application.OpenURL(url);
	}

	/// <summary>
	/// アプリ専用の保存領域（末尾は "/"）.
	/// </summary>
	public string GetLocalStragePath() {
		return Application.persistentDataPath + "/";
	}

	/// <summary>
	/// 一時保存領域（末尾は "/"）.
	/// </summary>
	public string GetLocalTemporaryPath() {
		return Application.temporaryCachePath + "/";
	}

	/// <summary>
	/// アプリを起動したリンク. なければ空.
	/// </summary>
	public string GetLaunchURL() {
		return (launchURL == null) ? string.Empty : launchURL;
	}

	/// <summary>
	/// スピナー表示.
	/// </summary>
	public void ShowProgress(PLATFORM_PROGRESS_INDEX index) {
		if (!progressList.Contains(index)) {
			progressList.Add(index);
		}
	}

	/// <summary>
	/// スピナー非表示.
	/// </summary>
	public void HideProgress(PLATFORM_PROGRESS_INDEX index) {
		progressList.Remove(index);
	}

	/// <summary>
	/// fromAlpha から toAlpha まで d 秒かけてフェードし、終わったら cb(toAlpha) を呼ぶ.
	/// </summary>
	public void FadeOn(Color col, float fromAlpha, float toAlpha, float d, FadeCallback cb) {
		StopFade();
		isFadeOn = true;
		isFading = true;
		Coroutine c = StartCoroutine(FadeProc(fromAlpha, toAlpha, d, cb));
		// d が 0 以下なら既に終わっている
		fadeCoroutine = isFading ? c : null;
	}

	private IEnumerator FadeProc(float fromAlpha, float toAlpha, float d, FadeCallback cb) {
		float time = 0.0f;
		while (time < d) {
			yield return null;
			time += Time.deltaTime;
		}
		isFading = false;
		fadeCoroutine = null;
		if (cb != null) {
			cb(toAlpha);
		}
	}

	/// <summary>
	/// フェードを解除する.
	/// </summary>
	public void FadeOff() {
		StopFade();
		isFadeOn = false;
	}

	private void StopFade() {
		if (fadeCoroutine != null) {
			StopCoroutine(fadeCoroutine);
			fadeCoroutine = null;
		}
		isFading = false;
	}

	/// <summary>
	/// ダイアログの状態.
	/// </summary>
	public PLATFORM_DIALOG_STATUS GetDialogStatus() {
		return dialogStatus;
	}

	/// <summary>
	/// ダイアログを表示する. 閉じている時だけ開く. 文言は Platform で翻訳済み. btn2 は null のことがある.
	/// </summary>
	public void OpenDialog(DialogCallback cb, string title, string msg, string btn1, string btn2) {
		if (dialogStatus != PLATFORM_DIALOG_STATUS.CLOSE) {
			return;
		}
		dialogCallback = cb;
		dialogTitle = title;
		dialogMessage = msg;
		dialogButton1 = btn1;
		dialogStatus = PLATFORM_DIALOG_STATUS.OPEN;
		Debug.Log("PlatformUtilObject.OpenDialog: " + title + " / " + msg);
	}

	/// <summary>
	/// ユーザーの回答（ネイティブ側から届く）. ダイアログは閉じ、状態は NONE になり、コールバックに回答を渡す.
	/// 表示中のダイアログが無ければ何もしない.
	/// </summary>
	public void OnDialogResult(PLATFORM_DIALOG_STATUS answer) {
		if (dialogStatus != PLATFORM_DIALOG_STATUS.OPEN) {
			return;
		}
		DialogCallback cb = dialogCallback;
		dialogCallback = null;
		SetDialogAnswered();
		if (cb != null) {
			cb(answer);
		}
	}

	/// <summary>
	/// ダイアログを閉じる. 回答待ちのダイアログは回答なしで閉じる（NONE を経て CLOSE になる）.
	/// </summary>
	public void CloseDialog() {
		if (dialogStatus == PLATFORM_DIALOG_STATUS.OPEN) {
			dialogCallback = null;
			SetDialogAnswered();
		}
	}

	private void SetDialogAnswered() {
		dialogStatus = PLATFORM_DIALOG_STATUS.NONE;
		dialogAnsweredFrame = Time.frameCount;
	}

	void LateUpdate() {
		// NONE は回答の次のフレームのコルーチン処理まで残し（Connect が NONE を待っている）、その後 CLOSE に戻す
		if (dialogStatus == PLATFORM_DIALOG_STATUS.NONE && Time.frameCount > dialogAnsweredFrame) {
			dialogStatus = PLATFORM_DIALOG_STATUS.CLOSE;
		}
	}

	/// <summary>
	/// バッジの数.
	/// </summary>
	public void SetBadge(int num) {
	}

	/// <summary>
	/// ローカル通知をすべて削除する.
	/// </summary>
	public void CancelAllLocalNotification() {
		Debug.Log("PlatformUtilObject.CancelAllLocalNotification");
	}

	/// <summary>
	/// プッシュ通知の登録.
	/// </summary>
	public void RegisterForRemoteNotification() {
	}

	/// <summary>
	/// バックボタンのコールバックをセットする.
	/// </summary>
	public BackButtonCallback SetBackButtonCallback {
		set { backButtonCallback = value; }
	}

	/// <summary>
	/// バックボタンのコールバックを取得する.
	/// </summary>
	public BackButtonCallback GetBackButtonCallback {
		get { return backButtonCallback; }
	}

	/// <summary>
	/// バックボタンの有効・無効.
	/// </summary>
	public bool IsEnableBackButton {
		get { return isEnableBackButton; }
		set { isEnableBackButton = value; }
	}

	/// <summary>
	/// バックボタン起因のダイアログ表示中にバックボタンを有効にするか.
	/// </summary>
	public bool IsEnableBackButtonDialog {
		get { return isEnableBackButtonDialog; }
		set { isEnableBackButtonDialog = value; }
	}
}
