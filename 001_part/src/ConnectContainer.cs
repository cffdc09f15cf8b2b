using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 通信コールバックに渡される状態.
/// INIT（送信前）→ VALIDATE（受信後の検証）→ FINISH（成功）または ERROR / TIMEOUT（失敗）の順に届く.
/// </summary>
public enum ConnectStatus {
	INIT,		// 送信前：post / param / add_prm / data / ヘッダを詰める
	VALIDATE,	// 受信後：isError を立てると結果を無効にできる
	FINISH,		// 成功
	ERROR,		// 失敗
	TIMEOUT,	// 停滞時間の上限に達した失敗（ERROR の代わりに届く）
}

/// <summary>
/// 通信の各段階で呼ばれるコールバック.
/// </summary>
public delegate void ConnctCallback(ConnectStatus stat, ref ConnectContainer container);

/// <summary>
/// Connect.Post / LoadFile / LoadUrlFile の一回分の要求と応答をまとめた入れ物.
/// 呼び出し側は isActive が false になるまで待ってから結果を読む.
/// </summary>
public class ConnectContainer {
	/// <summary>
	/// retry = true のときの再試行回数.
	/// </summary>
	public const int RETRY_COUNT = 3;

	// 要求
	public ConnectConfig.ApiType apiType;
	public Connect.ResultType resultType;
	public string url = string.Empty;
	public string filename = string.Empty;
	public Dictionary<string, string> sessionID = new Dictionary<string, string>();	// リクエストヘッダ
	public List<string> add_prm = new List<string>();								// URLに追加するパス
	public Dictionary<string, string> param = new Dictionary<string, string>();		// GETパラメータ
	public Dictionary<string, string> post = new Dictionary<string, string>();		// POSTパラメータ
	public byte[] data = null;														// 生データ（設定時はPOSTパラメータより優先）
	public object userObject;
	public ConnctCallback connectCallback;
	public float connectTimeout;
	public int isRetry;				// 残りの再試行回数
	public bool isDispErrorDialog;
	public bool isText;				// true: 文字列で受け取る / false: バイト列で受け取る

	// 状態
	/// <summary>
	/// 通信中は true. 再試行を含めて全て終わった時に Connect が false にする.
	/// </summary>
	public bool isActive = true;
	public bool isError = false;
	public string errorMessage = string.Empty;
	public Connect.ErrorTypeID errorType = Connect.ErrorTypeID.None;

	// 応答
	public WWW www;
	public string responseString;
	public byte[] responseBytes;
	public Texture2D responseTexture;

	/// <summary>
	/// API通信用.
	/// </summary>
	public ConnectContainer(ConnectConfig.ApiType at, Connect.ResultType rt, bool retry, bool dialog, ConnctCallback callback, ref object obj, float timeout) {
		apiType = at;
		resultType = rt;
		isRetry = retry ? RETRY_COUNT : 0;
		isDispErrorDialog = dialog;
		connectCallback = callback;
		userObject = obj;
		connectTimeout = timeout;
		isText = IsTextResult(rt);
	}

	/// <summary>
	/// ファイル（パスまたはURL）読み込み用.
	/// </summary>
	public ConnectContainer(string filename, bool dialog, float timeout) {
		this.filename = filename;
		url = filename;
		isRetry = 0;
		isDispErrorDialog = dialog;
		connectTimeout = timeout;
		resultType = Connect.ResultType.BIN;
		isText = false;
	}

	/// <summary>
	/// JSON / HTML / TEXT は文字列、PNG / JPEG / BIN はバイト列で受け取る.
	/// </summary>
	static bool IsTextResult(Connect.ResultType rt) {
		switch (rt) {
		case Connect.ResultType.JSON:
		case Connect.ResultType.HTML:
		case Connect.ResultType.TEXT:
			return true;
		default:
			return false;
		}
	}
}
