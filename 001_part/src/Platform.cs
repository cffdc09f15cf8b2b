using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Linq;

/// <summary>
/// プラットフォーム基底.
/// </summary>
public static class Platform {

	public const string PrefsUDID = "UDID";

	/// <summary>
	/// プラットフォーム毎の実体オブジェクト.
	/// </summary>
	private static PlatformUtilObject platformUtilObj = null;
	
	/// <summary>
	/// ネットワーク関連のステータスオブジェクト.
	/// </summary>
	private static NetworkStatusObject networkStatusObj = null;

	/// <summary>
	/// apkに記載のバージョン名.
	/// </summary>
	public static string appVersion;

	/// <summary>
	/// WebViewに渡すUser-Agent
	/// </summary>
	public static string userAgent;

	/// <summary>
	/// デバイス固有のユニークID.
	/// </summary>
	public static string udid;

	/// <summary>
	/// パスからディレクトリ部分を取り出すための正規表現.
	/// </summary>
	private static Regex regdir = new Regex("/[^/]+$");

	/// <summary>
	/// パスからファイル名部分を取り出すための正規表現.
	/// </summary>
	private static Regex regbase = new Regex(".*/");

	/// <summary>
	/// パスの拡張子部分を置き換えるための正規表現.
	/// </summary>
	private static Regex regext = new Regex("\\..*");

	/// <summary>
	/// UNIX時間の起点.
	/// </summary>
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// パスのディレクトリ部分を返す.
	/// </summary>
	public static string dirname(string path)
	{
		// Strips the last slash and everything after it, e.g. "a/b/c.png" gives "a/b"; a path with
		// no slash comes back unchanged.
		return regdir.Replace(path, string.Empty);
	}

	/// <summary>
	/// パスのファイル名部分を返す.
	/// </summary>
	public static string basename(string path)
	{
		// Strips everything up to and including the last slash, e.g. "a/b/c.png" gives "c.png".
		return regbase.Replace(path, string.Empty);
	}

	/// <summary>
	/// 最初の"."以降を指定の文字列に置き換える.
	/// </summary>
	public static string extention(string path, string ext = "")
	{
		// Replaces from the first dot to the end, so "a/b.tar.gz" with ".txt" gives "a/b.txt", and
		// a dot in a directory name also cuts there.
		return regext.Replace(path, ext);
	}

	/// <summary>
	/// DateTimeをUNIX時間（秒）に変換する.
	/// </summary>
	public static long ToUnixTime(DateTime dateTime)
	{
		// Local or unspecified times are converted to UTC first so the difference from the UTC
		// epoch is correct.
		dateTime = dateTime.ToUniversalTime();
		// The cast truncates fractional seconds toward zero, e.g. 1.9 seconds after the epoch
		// gives 1.
		return (long)dateTime.Subtract(UnixEpoch).TotalSeconds;
	}

	/// <summary>
	/// UNIX時間（秒）をDateTimeに変換する.
	/// </summary>
	public static DateTime FromUnixTime(long unixTime)
	{
		// The result is in UTC; callers needing local time must convert it themselves.
		return UnixEpoch.AddSeconds(unixTime);
	}

	/// <summary>
	/// 文字列のSHA1ハッシュを大文字の16進文字列で返す.
	/// </summary>
	public static string GenerateSHA1(string input)
	{
		// ASCII encoding turns non-ASCII characters into '?', so different inputs that differ only
		// there hash the same.
		byte[] hash = new SHA1Managed().ComputeHash(Encoding.ASCII.GetBytes(input));
		// Each byte becomes two uppercase hex digits, so the result is always 40 characters long.
		return hash.Aggregate(string.Empty, (current, b) => current + b.ToString("X2"));
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="util">プラットフォーム実装済みのPlatformUtilObject.</param>
	/// <param name="netstat">プラットフォーム実装済みのnetworkstatusObj.</param>
	public static void Init(PlatformUtilObject util, NetworkStatusObject netstat)
	{
		//プラットフォーム毎のネイティブと接触するための機能の初期化.
		if (platformUtilObj == null)
		{
			// Only the first call takes effect; later calls with another object are ignored for
			// both fields.
			platformUtilObj = util;
			// Init runs before any other call on the object so later forwarding methods see an
			// initialised instance.
			platformUtilObj.Init();

			if ( !Debug.isDebugBuild )
			{
				// The result of the root check is not used here; it runs only outside debug
				// builds.
				platformUtilObj.IsRooted();
			}
		}

		//ネットワーク状態監視オブジェクトの初期化.
		if (networkStatusObj == null)
		{
			// Same first-call-only rule as the util object above.
			networkStatusObj = netstat;
			networkStatusObj.Init();
		}

	}

	/// <summary>
	/// プラットフォーム依存の中間層.
	/// </summary>
	public static PlatformUtilObject PlatformUtil
	{
		get
		{
			return(platformUtilObj);
		}

		private set
		{
			platformUtilObj = value;
		}
	}

	/// <summary>
	/// ネットワークステータス.
	/// </summary>
	public static NetworkStatusObject NetworkStatus
	{
		get
		{
			return(networkStatusObj);
		}

		private set
		{
			networkStatusObj = value;
		}
	}

	///<summary>
	/// RFC3986形式のURLエンコード
	///</summary>
	public static string EscapeURL_RFC3986(string src) {
		// Null or empty input is returned as is rather than escaped.
		if(string.IsNullOrEmpty(src)) {
			return src;
		}

		// RFC3986のエスケープ
		System.IO.StringReader reader = new System.IO.StringReader(WWW.EscapeURL(src));
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		int r;
		// Walks the escaped text one character at a time so only the two characters after each '%'
		// are touched.
		while((r = reader.Read()) != -1) {
			// %ならEscapeを無視して読み込む
			if (r == '%') {
				sb.Append(Convert.ToChar(r));
				StringBuilder hex = new StringBuilder();
				hex.Append(Convert.ToChar(reader.Read()));
				hex.Append(Convert.ToChar(reader.Read()));

				// %に続く16進表記を大文字にそろえる
				sb.Append(hex.ToString().ToUpper());
			}
			else if (r == '+') {
				sb.Append("%20");
			}
			else if (!(char.IsLetterOrDigit((char)r) || "-._~".IndexOf((char)r) >= 0)) {
				sb.Append('%').Append(r.ToString("X2"));
			}
			else {
				sb.Append(Convert.ToChar(r));
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// Get the app version.
	/// </summary>
	/// <returns>The app version. (get version to Apk to setting of iOS and Android)</returns>
	public static string GetAppVersion () {
		// The version is read once and cached; an empty string also triggers a fresh read.
		if(string.IsNullOrEmpty(appVersion)) {
			try {
				// Throws if Init has not run yet, because platformUtilObj is still null; the catch
				// then applies the default.
				appVersion = platformUtilObj.GetAppVersion();
				// ハッシュ値などを除いた、x.x.xの部分のみを返す
				appVersion = System.Text.RegularExpressions.Regex.Replace(appVersion, @"^([0-9]+\.[0-9]+\.[0-9]+).*", "$1");
			} catch (System.Exception) {
				// Any failure, including a null util object, falls back to this fixed version.
				appVersion = "1.0.0";
			}
		}
		return appVersion;
	}

	/// <summary>
	/// UDIDをリセットします.
	/// </summary>
	public static void ResetUniqID()
	{
		//PlayerPrefsにUDIDとして保存
		PlayerPrefs.SetString (PrefsUDID, string.Empty);
	}



	/// <summary>
	/// UDIDを取得する.
	/// 
	/// 取得したIDが一時用のIDだった場合は、一時的なIDのまま後で使う.
	/// </summary>
	/// <returns>The uniq I.</returns>
	public static string GetUniqID()
	{
		// The stored value takes priority over the platform ID, so an ID saved once stays the same
		// across launches.
		udid = PlayerPrefs.GetString (PrefsUDID);

		// Empty covers both a missing key and a value cleared by ResetUniqID, so a reset makes the
		// next call fetch a new ID.
		if (string.IsNullOrEmpty (udid)) 
		{
			// Unlike most wrappers here this call has no null check, so calling before Init
			// throws.
			udid = platformUtilObj.GetUniqID();
			
			//PlayerPrefsにUDIDとして保存
			PlayerPrefs.SetString (PrefsUDID, udid);
		}

		return udid;
	}


	/// <summary>
	/// ブラウザアプリを起動して、指定のURLを開きます.
	/// </summary>
	/// <param name="url">URL文字列.</param>
	public static void OpenBrowser(string url)
	{
		// No null guard: this and the two path getters below throw if Init has not run.
		platformUtilObj.OpenBrowser(url);
	}


	/// <summary>
	/// デバイスのDocumentsframeworkへのパスを取得させます.  専用のストレージ領域です.
	/// </summary>
	/// <returns>The device documents path.</returns>
	public static string GetDeviceDocumentsPath()
	{
		return platformUtilObj.GetLocalStragePath();
	}

	/// <summary>
	/// デバイスの一次保存用パスを取得させます.  iOS用です.
	/// </summary>
	/// <returns>The device temp path.</returns>
	public static string GetDeviceTemporaryPath()
	{
		return platformUtilObj.GetLocalTemporaryPath();
	}


	/// <summary>
	/// 指定した種類のスピナーを表示させる.
	/// </summary>
	/// <param name="index">スピナーの種類指定.</param>
	public static void ShowProgress(PLATFORM_PROGRESS_INDEX index)
	{
		// The display wrappers below do nothing when Init has not run, instead of throwing.
		if (platformUtilObj != null)
		{
			platformUtilObj.ShowProgress(index);
		}
	}

	/// <summary>
	/// 指定した種類のスピナーを非表示にさせる.
	/// </summary>
	/// <param name="index">スピナーの種類指定.</param>
	public static void HideProgress(PLATFORM_PROGRESS_INDEX index)
	{
		if (platformUtilObj != null) 
		{
			platformUtilObj.HideProgress(index);
		}
	}


	/// <summary>
	/// 指定の色でフェードを表示する.
	/// </summary>
	/// <param name="col">Color.</param>
	/// <param name="fromAlpha">From alpha.</param>
	/// <param name="toAlpha">To alpha.</param>
	/// <param name="d">D.</param>
	/// <param name="callback">Callback.</param>
	public static void FadeOn(Color col, float fromAlpha, float toAlpha, float d, FadeCallback callback)
	{
		if (platformUtilObj != null) 
		{
			platformUtilObj.FadeOn(col, fromAlpha, toAlpha, d, callback);
		}
	}


	/// <summary>
	/// フェードを解除する.
	/// </summary>
	public static void FadeOff()
	{
		if (platformUtilObj != null)
		{
			platformUtilObj.FadeOff();
		}
	}


	/// <summary>
	/// 現在、ダイアログが表示中かどうかを取得する.
	/// </summary>
	/// <returns>The dialog status.</returns>
	public static PLATFORM_DIALOG_STATUS GetDialogStatus()
	{
		if (platformUtilObj != null)
		{
			return(platformUtilObj.GetDialogStatus());
		}
		// With no platform object a closed status is reported, so callers may go on to open a
		// dialog.
		return(PLATFORM_DIALOG_STATUS.CLOSE);
	}


	/// <summary>
	/// 指定の内容でダイアログを表示する.
	/// </summary>
	/// <returns>The dialog.</returns>
	/// <param name="callback">Callback.</param>
	/// <param name="title">Title.</param>
	/// <param name="msg">Message.</param>
	/// <param name="button1">Button1.</param>
	/// <param name="button2">Button2.</param>
	public static void OpenDialog(DialogCallback callback, string title, string msg, string button1, string button2 = null)
	{
		// A dialog already open or in another non-closed state makes this call do nothing;
		// requests are not queued.
		if (GetDialogStatus() != PLATFORM_DIALOG_STATUS.CLOSE)
		{
			return;
		}

		// Each text is taken as a localization key; if the lookup is empty the key itself is shown
		// as the text.
		string[] args = { title, msg, button1, button2 };
		for (int i=0; i<args.Length; i++)
		{
			// A null or empty second button is passed through unchanged.
			if (!string.IsNullOrEmpty(args[i]))
			{
				string val = Localization.Get(args[i]);

				if (!string.IsNullOrEmpty(val))
				{
					args[i] = val;
				}
			}
		}

		if (platformUtilObj != null) 
		{
			platformUtilObj.OpenDialog (callback, args[0], args[1], args[2], args[3]);
		}

	}


	/// <summary>
	/// ダイアログをクローズする.
	/// </summary>
	public static void CloseDialog()
	{
		if (platformUtilObj != null) 
		{
			platformUtilObj.CloseDialog();
		}
	}


	/// <summary>
	/// サーバ側で管理している[その端末宛に送れる通知数]を変更する.
	/// </summary>
	/// <param name="num">Number.</param>
	public static void SetBadge (int num)
	{
		if (platformUtilObj != null)
		{
			platformUtilObj.SetBadge (num);
		}
	}

	/// <summary>
	/// ローカル通知をすべて削除する.
	/// </summary>
	public static void CancelAllLocalNotification()
	{
		if (platformUtilObj != null)
		{
			platformUtilObj.CancelAllLocalNotification();
		}
	}

	/// <summary>
	/// 各プラットフォームのプッシュ通知サーバへトークンの登録を行う.
	/// </summary>
	public static void RegisterForRemoteNotification()
	{
		if (platformUtilObj != null)
		{
			platformUtilObj.RegisterForRemoteNotification();
		}
	}


	/// <summary>
	/// 現在のネットワークへの接続状態を取得する.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetReachabilityStatusStart(ReachabilityErrorCallback callback = null)
	{
		if (networkStatusObj != null)
		{
			networkStatusObj.GetReachabilityStatusStart (callback);
		}
	}


	/// <summary>
	/// ネットワークへの接続状態の取得を停止する.
	/// </summary>
	public static void GetReachabilityStatusStop()
	{
		if (networkStatusObj != null) 
		{
			networkStatusObj.GetReachabilityStatusStop();
		}
	}


	/// <summary>
	/// ネットワークへの接続状態を返す.
	/// </summary>
	public static ReachabilityStatus GetCurrentReachabilityStatus()
	{
		// Without a status object the connection is reported as WIFI, so callers treat the network
		// as available.
		ReachabilityStatus stat = ReachabilityStatus.WIFI;

		if (networkStatusObj != null) 
		{
			stat = networkStatusObj.currentReachabilityStatus;
		}


		return (stat);
	}

	/// <summary>
	/// デバッグ用にネットワークへの接続ステータスを変更する.
	/// </summary>
	/// <param name="stat">Stat.</param>
	public static void SetDebugReachability(ReachabilityStatus stat)
	{
		if (networkStatusObj != null) 
		{
			networkStatusObj.SetDebugReachability (stat);
		}
	}


	/// <summary>
	/// バックボタンのコールバックをセットする.
	/// </summary>
	public static BackButtonCallback SetBackButtonCallback
	{
		set
		{ 
			if (platformUtilObj != null)
			{
				platformUtilObj.SetBackButtonCallback = value;
			}
		}
	}


	/// <summary>
	/// バックボタンのコールバックを取得する.
	/// </summary>
	public static BackButtonCallback GetBackButtonCallback
	{
		get
		{ 
			if (platformUtilObj != null)
			{
				return platformUtilObj.GetBackButtonCallback;
			}
			return null;
		}
	}

	/// <summary>
	/// バックボタンを有効・無効にする.
	/// </summary>
	public static bool IsEnableBackButton
	{
		get
		{ 
			if (platformUtilObj != null)
			{
				return platformUtilObj.IsEnableBackButton;
			}
			// Reports disabled when no platform object exists.
			return(false);
		}

		set
		{ 
			if (platformUtilObj != null)
			{
				platformUtilObj.IsEnableBackButton = value;
			}
		}
	}

	/// <summary>
	/// バックボタン起因のダイアログを表示したときに、バックボタンを有効・無効にするか.
	/// </summary>
	public static bool IsEnableBackButtonDialog
	{
		get
		{ 
			if (platformUtilObj != null)
			{
				return platformUtilObj.IsEnableBackButtonDialog;
			}
			return(false);
		}

		set
		{ 
			if (platformUtilObj != null)
			{
				platformUtilObj.IsEnableBackButtonDialog = value;
			}
		}
	}

}
