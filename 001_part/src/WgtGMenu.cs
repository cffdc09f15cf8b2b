/*
 * Drives an in-game menu window. Open plays a sound, shows the backdrop and window, scales the
 * window up from a flat height, and starts a coroutine that posts a user-data request. The request
 * callback parses the reply into jsonData, and the coroutine copies ids and paid/free counts out
 * of it and sets loadOk. Button clicks are ignored until loadOk is true and while a sub-window is
 * open. Opening a sub-window sets isOpenSubWin, and sub-windows clear it through setSubWinClose.
 */
using UnityEngine;
using System.Collections;

public class WgtGMenu : MonoBehaviour {
	[SerializeField]
	GameObject menuWindow;
	[SerializeField]
	GameObject menuBG;
	[SerializeField]
	GameObject subwinBG;
	[SerializeField]
	GameObject wgtHelpWin;
	[SerializeField]
	GameObject wgtGMenuTextWin;
	[SerializeField]
	GameObject wgtConfigWin;
	[SerializeField]
	GameObject wgtMenuCode1;
	[SerializeField]
	GameObject wgtUserData;
	[SerializeField]
	GameObject btnClose;

	public int dia_pay_num;
	public int dia_free_num;

	LitJson.JsonData jsonData;
	bool loadOk;
	bool isOpenMenu;
	bool isOpenSubWin;
	SoundManager soundManager;

	public string user_id = "";
	public string user_code = "";
	public string info_code = "";

	/// <summary>
	/// Assigned in Start, so other classes and setSubWinOpen/setSubWinClose reach the most recently
	/// started instance through it.
	/// </summary>
	public static WgtGMenu self = null;

	void Start () {
		self = this;
		isOpenMenu = false;
		isOpenSubWin = false;
	}
	
	void Update () {
	
	}

	public  void Open()
	{
		if ( isOpenMenu == false ) {
			// soundManager is set only by SetSoundManager, so Open plays no sound until that has
			// been called.
			if ( soundManager )	soundManager.PlaySE( SoundManager.SE.BTN_OK );
		
			menuBG.SetActive(true);
			menuWindow.SetActive(true);
			
			// The window starts with zero Y and Z scale and tweens to (1,1,1) over 0.2 seconds, so
			// it unfolds vertically.
			menuWindow.transform.localScale = new Vector3(1.0f, 0.0f, 0.0f);
			menuWindow.GetComponent<TweenScale>().from = new Vector3(1.0f, 0.0f, 0.0f);
			TweenScale.Begin(menuWindow, 0.2f, Vector3.one);
			
			isOpenMenu = true;
			
			// Cleared on every open so menu buttons stay inactive until this new request succeeds.
			loadOk = false;
			
			StartCoroutine("getUserData");
		}
	}
	public void Close()
	{
		if( isOpenMenu ){
			menuBG.SetActive(false);
			menuWindow.SetActive(false);
			
			isOpenMenu = false;
		}
	}
	
	IEnumerator getUserData()
	{
		PnlLoadingShort.self.LoadStart();
		ConnectContainer con = null;
		con = MenuControl.self.GetConnect().Post( ConnectConfig.ApiType.USER_DATA, Connect.ResultType.JSON, true, false, CB_USER_DATA);
		while( con.isActive )	yield return null;
		// On a connection error the coroutine stops here and loadOk stays false.
		if( con.errorType != Connect.ErrorTypeID.None )	yield break;
		
		// jsonData was filled by CB_USER_DATA at FINISH. Only response_code 1 loads the fields
		// below; any other value leaves loadOk false and the buttons inactive.
		int response_code = int.Parse( jsonData["response_code"].ToString() );
		if( response_code == 1 )
		{
			user_id = jsonData["user_data"]["member_code"].ToString();
			user_code = jsonData["user_data"]["user_code"].ToString();
			info_code = jsonData["user_data"]["info_code"].ToString();
			
			dia_pay_num = int.Parse( jsonData["data"]["pay_num"].ToString() );
			dia_free_num = int.Parse( jsonData["data"]["free_num"].ToString() );
			
			loadOk = true;
		}
		
		BtnManager.self.SetUsedBtn(false);
		PnlLoadingShort.self.LoadEnd();
		yield return null;
	}
	
	public void	CB_USER_DATA( ConnectStatus stat, ref ConnectContainer container )
	{
		switch (stat)
		{
		case ConnectStatus.INIT:
			//			POSTデータを追加する
			container.post.Add("type", "2");
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			//			ConnectContainerからWWWデータを取り出す
			string result = container.www.text;
			
			//			取り出したTEXTからJSONオブジェクト生成
			jsonData = LitJson.JsonMapper.ToObject(result);
			
			break;
		case ConnectStatus.ERROR:
			// A failed request switches to the "Error" scene instead of returning to the menu.
			LoadTransition.Load("Error");
			break;
		}
	}
	
	
	
	
	public void OnClickButton( GameObject btn )
	{
		// Clicks are dropped while a sub-window is open or before user data has loaded.
		if( isOpenSubWin == false && loadOk )
		{
			GameObject openWin = null;
			
			switch (btn.name) 
			{
			case "BtnInfomation":
				SoundManager.self.PlaySE( SoundManager.SE.BTN_OK );
				MenuControl.self.OpenInfoDialog();
				break;
			case "BtnConfig":
				openWin = wgtConfigWin;
				break;
			case "BtnHelp":
				openWin = wgtHelpWin;
				break;
			case "BtnRecord":
				SoundManager.self.PlaySE( SoundManager.SE.BTN_OK );
				OpenSocial();
				break;
			case "BtnCode":
				openWin = wgtMenuCode1;
				break;
			case "BtnUserData":
				openWin = wgtUserData;
				break;
			}
			// Only Config, Help, Code and UserData set openWin. Information and Record act
			// directly and never mark a sub-window as open.
			if( openWin )
			{
				setSubWinOpen();
				openWin.SetActive(true);
				openWin.transform.localScale = Vector3.zero;
				openWin.GetComponent<TweenScale>().from = Vector3.zero;
				openWin.GetComponent<TweenScale>().style = UITweener.Style.Once;
				TweenScale.Begin(openWin, 0.2f, Vector3.one);
			}
		}
	}
	
	public void OpenSocial()
	{
		// INIT does nothing, CANCEL retries authentication, and LOGGEDIN shows the achievements
		// screen.
		switch( UserConfig.GetSocialPlatform() )
		{
		case SOCIAL_PLATFORM.INIT:
			break;
		case SOCIAL_PLATFORM.CANCEL:
			SocialPlatform.Auth();
			break;
		case SOCIAL_PLATFORM.LOGGEDIN:
			SocialPlatform.ShowAchievementsUI();
			break;
		}
	}
	
	public void setSubWinOpen()
	{
		SoundManager.self.PlaySE( SoundManager.SE.BTN_OK );
		// This goes through the static self rather than this, so it updates the most recently
		// started instance.
		self.isOpenSubWin = true;
		self.subwinBG.SetActive( true );
	}
	public void setSubWinClose()
	{
		self.isOpenSubWin = false;
		self.subwinBG.SetActive( false );
	}
	
	//	ヘルプメッセージクリックイベント
	public void OpenTextSubWin( WgtGMenuTextWin.TexType type )
	{
		SoundManager.self.PlaySE( SoundManager.SE.BTN_OK );
		// The text window is layered over the current sub-window and leaves isOpenSubWin
		// unchanged.
		wgtGMenuTextWin.SetActive(true);
		wgtGMenuTextWin.GetComponent<WgtGMenuTextWin>().SetTex( type );
		
		wgtGMenuTextWin.transform.localScale = Vector3.zero;
		wgtGMenuTextWin.GetComponent<TweenScale>().from = Vector3.zero;
		wgtGMenuTextWin.GetComponent<TweenScale>().style = UITweener.Style.Once;
		TweenScale.Begin(wgtGMenuTextWin, 0.2f, Vector3.one);
	}
	
	public void OnClickClose()
	{
		SoundManager.self.PlaySE( SoundManager.SE.BTN_CANCEL );
		Close();
	}
	
	
	public void SetSoundManager( SoundManager sound ){
		soundManager = sound;
	}
}
