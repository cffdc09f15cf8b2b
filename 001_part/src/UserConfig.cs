/*
=========================================================================
user info
=========================================================================
*/
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Static store of per-user and per-device settings. Most getters load PlayerPrefs once into a
/// private cache, and setters write both the cache and PlayerPrefs. Values written to PlayerPrefs
/// elsewhere are therefore not seen once cached.
/// </summary>
public static class UserConfig {
	/// <summary>
	/// Base WebUrl
	/// </summary>
	public static string html_base;
	/// <summary>
	/// Base AssetbundleUrl
	/// </summary>
	public static string assetBdl_base;
	/// <summary>
	/// user name
	/// </summary>
	public static string username = string.Empty;
	/// <summary>
	/// OS & version
	/// </summary>
	public static string os;
	/// <summary>
	/// Set by the static constructor from the first space-separated word of the OS string that
	/// starts with a digit; stays null if no word does.
	/// </summary>
	public static int[] version;
	/// <summary>
	/// Seesionアクセス時に送って、取得するStr
	/// </summary>
	public const string PrefsCookieSID = "cookie_sid";
	public static string productPrefix = string.Empty;
	public static string assetDir;
	public static string assetBundle;
	/// <summary>
	/// DeviceToken
	/// </summary>
	public static string deviceToken = null;

	/// <summary>
	/// ガチャの回数表示をするか判定
	/// </summary>
	public static bool showLogos = false;

	private static string cookie_sid = null;

	private static string uuid = null;
	private static string udid = null;

	/// <summary>
	/// ユーザーネーム＆パスワードログインが有効か?
	/// <value>true:有効, false:無効</value>
	/// </summary>
	public static bool login = false;

	/// <summary>
	/// パスワード
	/// </summary>
	public static string password = null;

	/// <summary>
	/// エラー終了画面に来たら true にする.
	/// <value>true:自動更新時に cookie を削除する, false:何もしない</value>
	/// </summary>
	public static bool del_cookie = false;

	/// <summary>
	/// ネットワークエラー回数
	/// </summary>
	public static int net_error = 0;
	public static Regex debug_webview = new Regex ("dev_a|dev_b.t");

	/// <summary>
	/// 端末名
	/// </summary>
	public static string deviceName;

	/// <summary>
	/// 0 also means not loaded, so GetMID rereads PlayerPrefs on each call while it is 0.
	/// </summary>
	private static int memberID = 0;
	private static string nickname = null;
	/// <summary>
	/// 0:male 1:female
	/// </summary>
	private static int userGender = -1;
	/// <summary>
	/// -1 marks a volume not yet loaded; the matching GetOption call reads PlayerPrefs while the
	/// cache is below 0.
	/// </summary>
	private static float option_bgm = -1f;
	private static float option_se = -1f;
	private static float option_voice = -1f;
	private static SOCIAL_PLATFORM socialPlatform = SOCIAL_PLATFORM.INIT;

	/// <summary>
	/// Runs once, before the first access to any UserConfig member. It fills the OS, version, URL
	/// and asset fields, then primes the session ID from PlayerPrefs.
	/// </summary>
	static UserConfig()
	{
		Debug.Log("OS: "+os+"\nmodel: "+SystemInfo.deviceModel+"\nname: "+SystemInfo.deviceName+
			"\ntype: "+SystemInfo.deviceType+"\nident: "+SystemInfo.deviceUniqueIdentifier);
		showLogos = false;
		net_error = 0;

		deviceName = SystemInfo.deviceName;
		os = SystemInfo.operatingSystem;

		Regex regVer = new Regex( "^[0-9]" );
		// "Android OS 9 / API-28" splits into words, and the first digit-led word, "9", gives
		// version {9}.
		string[] osSplit = os.Split(' ');
		foreach (string ver in osSplit)
		{
			Match m_ver = regVer.Match(ver);
			if(m_ver.Success){
				// Only the leading digits of each part are used, for example "8.1.0-r1" gives
				// {8,1,0}; a part without leading digits gives 0.
				version =  System.Array.ConvertAll(ver.Split('.'), v => { int n; int.TryParse(Regex.Match(v, "^[0-9]+").Value, out n); return n; });
				break;
			}
		}


		string host = "a";
		string appver = Platform.GetAppVersion();
		// html_base includes Platform.GetAppVersion, so it changes with each app version.
		html_base = "https://"+host+".gameapp.example/"+appver+"/";

		productPrefix = "example.gameapp." + host + ".";

		assetDir = "Android/";

		assetBundle = assetDir;

		GetSID();
	}

	public static string GetLang()
	{
		return "Japanese";
	}

	/// <summary>
	/// No cache: Platform.GetUniqID runs on every call.
	/// </summary>
	public static string GetUDID()
	{
		udid = Platform.GetUniqID();
		return udid;
	}

	public static string GetUUID()
	{
		// PlayerPrefs.GetString returns an empty string for a missing key, so an unset uuid is
		// reread on every call.
		if (string.IsNullOrEmpty(uuid))
			uuid = PlayerPrefs.GetString("uuid");
		return UserConfig.uuid;
	}

	public static void SetUUID(string u)
	{
		PlayerPrefs.SetString("uuid", u);
		// A changed uuid resets the member ID to 0. If the cache was never loaded, uuid is null
		// and any value counts as a change.
		if(uuid != u){
			SetMID(0);
		}
		UserConfig.uuid = u;
	}


	#region Cookie関連
	public static string GetSID()
	{
		if (string.IsNullOrEmpty(cookie_sid))
		{
			cookie_sid = PlayerPrefs.GetString(PrefsCookieSID);
		}
		return UserConfig.cookie_sid;
	}

	public static void SetSID(string s)
	{
		PlayerPrefs.SetString(PrefsCookieSID, s);
		cookie_sid = s;
	}

	/// <summary>
	/// Only a header whose key is exactly "SET-COOKIE" is read. Its value is split on semicolons
	/// and spaces, and pieces without "=", with expires (any case) or with path (lower case) are
	/// skipped. A non-empty CakeCookie[sid] value is then saved, so "CakeCookie[sid]=abc; path=/"
	/// saves "abc".
	/// </summary>
	public static void ParseCookie(Dictionary<string, string> responseHeaders)
	{
		Regex regSeparator = new Regex( "[; ]+" );
		foreach( KeyValuePair<string,string> h in responseHeaders )
		{
			if(h.Key.Equals("SET-COOKIE")){
				// session check
				Debug.Log("COOKIE received");

				string[] s0 = regSeparator.Split( h.Value );
				foreach( string v in s0 ){
					if(v.IndexOf("=")<0){
						continue;
					}
					string vlow = v.ToLower();
					if(vlow.IndexOf("expires=")>=0 || v.IndexOf("path=")>=0){
						continue;
					}
					// s1[1] holds only the text between the first and second "=".
					string[] s1 = v.Split('=');

					if(!string.IsNullOrEmpty(s1[0])){
						if(s1[0] == "CakeCookie[sid]" && !string.IsNullOrEmpty(s1[1]) ){
							SetSID(s1[1]);
							Debug.Log( "SESSION ID updated" );
						}
					}
				}
			}
		}

	}
	#endregion

	public static SOCIAL_PLATFORM GetSocialPlatform()
	{
		// INIT is both the not-loaded marker and a value that can be stored, so a stored INIT is
		// reread on each call. A missing key is written as INIT.
		if (socialPlatform == SOCIAL_PLATFORM.INIT)
		{
			if(PlayerPrefs.HasKey("soci")){
				socialPlatform = (SOCIAL_PLATFORM)PlayerPrefs.GetInt("soci");
			}else{
				SetSocialPlatform(SOCIAL_PLATFORM.INIT);
			}
		}
		return socialPlatform;
	}

	public static void SetSocialPlatform(SOCIAL_PLATFORM s)
	{
		PlayerPrefs.SetInt("soci", (int)s);
		socialPlatform = s;
	}

	public static void SetMID(int i)
	{
		PlayerPrefs.SetString("mid", string.Empty + i);
		memberID = i;
	}

	/// <summary>
	/// Returns 0 whenever GetUUID is empty, whatever is stored. int.Parse throws FormatException if
	/// the stored text is not a number.
	/// </summary>
	public static int GetMID()
	{
		if(string.IsNullOrEmpty(GetUUID()))
			return 0;
		if(memberID==0){
			string tmp = PlayerPrefs.GetString("mid");
			if(string.IsNullOrEmpty(tmp))
				return 0;
			memberID = int.Parse(tmp);
		}
		return memberID;
	}

	public static void SetUserNickName( string nickname ) {
		username = nickname;
	}

	/// <summary>
	/// This overload returns username, the same field the one-argument overload writes.
	/// </summary>
	public static string SetUserNickName()
	{
		return username;
	}
	
	public static void SetUserGender(int i)
	{
		userGender = i;
	}

	/// <summary>
	/// Returns userGender, -1 until set.
	/// </summary>
	public static int SetUserGender()
	{
		return userGender;
	}

	public static float GetOptionBgm()
	{
		if(option_bgm<0)
			option_bgm = GetOpsionVol("bgm");
		return option_bgm;
	}

	public static float GetOptionSe()
	{
		if(option_se<0)
			option_se = GetOpsionVol("se");
		return option_se;
	}

	public static float GetOptionVoice()
	{
		if(option_voice<0)
			option_voice = GetOpsionVol("voice");
		return option_voice;
	}

	private static float GetOpsionVol(string key)
	{
		// A missing key reads as full volume 1.
		float vol=1f;
		if(PlayerPrefs.HasKey(key)){
			vol = PlayerPrefs.GetFloat(key);
		}else{
			// The missing key is stored with the default value.
			PlayerPrefs.SetFloat(key, vol);
		}
		return vol;
	}

	public static void SetOptionBgm(float vol)
	{
		option_bgm = vol;
		PlayerPrefs.SetFloat("bgm", vol);
	}

	public static void SetOptionSe(float vol)
	{
		option_se = vol;
		PlayerPrefs.SetFloat("se", vol);
		// Only the SE setter also pushes the volume to NGUITools.soundVolume.
		NGUITools.soundVolume = vol;
	}

	public static void SetOptionVoice(float vol)
	{
		option_voice = vol;
		PlayerPrefs.SetFloat("voice", vol);
	}

	#region デバッグ用
	public static string GetDebugBaseUrl()
	{
		// Debug builds take html_base from the PlayerPrefs key "baseurl"; other builds return it
		// unchanged.
		if(Debug.isDebugBuild){
			html_base = PlayerPrefs.GetString("baseurl");
		}
		return html_base;
	}

	public static void SetDebugBaseUrl(string n)
	{
		// Non-debug builds ignore the new URL.
		if(Debug.isDebugBuild){
			PlayerPrefs.SetString("baseurl", n);
			html_base = n;
		}
	}

	public static bool isDebugWebView()
	{
		return Common.hasUnityPro;
	}
	#endregion
}
