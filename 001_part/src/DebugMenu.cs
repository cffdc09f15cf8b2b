/*
 * IMGUI debug menu with a scroll view of buttons in the top half of the screen and a log view in
 * the bottom half. A press in the SelectionGrid sets m_Selected, and DebugEvent starts
 * DDEBUG_EVENT, whose switch uses that index to run a test API call, show the stored SID, open or
 * close the main web view, or clear the cache. Request callbacks store the raw response in res,
 * which the create and login cases parse for sid and mid. logWrite writes to the Unity console
 * and, when asked, also to the bounded on-screen log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class DebugMenu : AppBaseControl
{
	private const int GRID_COL_NUM = 1;
	private const int GRID_DEFAULT_NO = -1;
	/// <summary>
	/// The largest number of entries kept in the on-screen log; the oldest are dropped first.
	/// </summary>
	private const int LOG_MAX = 200;

	public ArrayList	m_ButtonList;

	private ConnectContainer con;

	private LitJson.JsonData jsonData;

	private bool clickButton = false;

	private string res;

	//----------------------------------------------
	// Inner
	//----------------------------------------------
	Vector2	m_ScrollPos;
	int		m_Selected;
	int		m_GuiButtonCounter;
	int		m_ScreenW;
	int		m_ScreenH;
	Vector2	m_LogScrollPos;
	Queue<string>	m_LogList;
	bool	m_LogResetPostion;

	public DebugMenu()
	{
		// The position of each entry is the index DDEBUG_EVENT switches on, so inserting one
		// shifts every case after it.
		m_ButtonList = new ArrayList();

		m_ButtonList.Add( "Develops/test_json" );
		m_ButtonList.Add( "Develops/test_error" );
		m_ButtonList.Add( "Develops/test_session" );
		m_ButtonList.Add( "Members/create_user" );
		m_ButtonList.Add( "Members/login_user" );

		m_ButtonList.Add( "--- Check SID ---" );
		m_ButtonList.Add( "--- Open WebView ---" );
		m_ButtonList.Add( "--- Close WebView ---" );
		m_ButtonList.Add( "--- Cahce Clean ---" );

		m_ScrollPos		= Vector2.zero;
		m_LogScrollPos	= Vector2.zero;
		m_LogList		= new Queue<string>(LOG_MAX);
	}

	private void init()
	{
		Debug.Log("Device ID (UDID) :" + UserConfig.GetUDID());
	}

	private void DebugEvent()
	{
		// SelectionGrid returns -1 unless a button was pressed in this OnGUI call, so most calls
		// stop here.
		if( m_Selected == GRID_DEFAULT_NO) return;
		logWrite("***** click button [ selected::" + m_Selected + " ] *****");
		// clickButton stays true until DDEBUG_EVENT reaches its end, so presses made during a
		// running request are logged but start nothing.
		if (!clickButton) {
			clickButton = true;
			StartCoroutine("DDEBUG_EVENT");
		}
	}

	private IEnumerator DDEBUG_EVENT()
	{
		string sid = null;
		int mid	= 0;
		// The switch is entered before the first yield, so it uses the selection of the press that
		// started the coroutine.
		switch( m_Selected )
		{
		case 0:
			con = GetConnect().Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON ,true,false,CbConnectTest);
			//通信中はスピナー表示
			while (con.isActive)
				yield return null;

			break;
		case 1:
			con = GetConnect().Post(ConnectConfig.ApiType.TEST_ERROR, Connect.ResultType.JSON ,true,false,CbConnectTest);
			//通信中はスピナー表示
			while (con.isActive)
				yield return null;
			break;
		case 2:
			con = GetConnect().Post(ConnectConfig.ApiType.TEST_SESSION, Connect.ResultType.JSON ,true,false,CbConnectTest);
			//通信中はスピナー表示
			while (con.isActive)
				yield return null;
			break;
		case 3:
			con = GetConnect().Post(ConnectConfig.ApiType.UESR_CREATE, Connect.ResultType.JSON ,true,false,CbConnectLoginTest);
			//通信中はスピナー表示
			while (con.isActive)
				yield return null;

			// res is filled by CbConnectLoginTest at FINISH; sid and mid are saved only when data
			// is present, non-empty and holds those keys.
			if(res != null ){
				jsonData = JsonMapper.ToObject(res);
				if(jsonData.Keys.Contains("data")){
					if(jsonData["data"] != null){
						if(jsonData["data"].Count != 0){
							// SIDの保存
							if(jsonData["data"].Keys.Contains("sid")){
								if(jsonData["data"]["sid"] != null){
									sid = jsonData["data"]["sid"].ToString();
									UserConfig.SetSID(sid);
								}
							}

							// MIDの保存
							if(jsonData["data"].Keys.Contains("mid")){
								if(jsonData["data"]["mid"] != null){
									// mid is read from the JSON as text and converted with
									// int.Parse.
									mid = int.Parse(jsonData["data"]["mid"].ToString());
									UserConfig.SetMID(mid);
								}
							}

							if(sid != null){
								logWrite("create_user OK :" + UserConfig.GetSID(),true);
							}
						}
					}
				}
			}
			break;
		case 4:
			con = GetConnect().Post(ConnectConfig.ApiType.UESR_LOGIN, Connect.ResultType.JSON ,true,false,CbConnectLoginTest);
			//通信中はスピナー表示
			while (con.isActive)
				yield return null;

			if(res != null ){
				jsonData = JsonMapper.ToObject(res);
				if(jsonData.Keys.Contains("data")){
					if(jsonData["data"] != null){
						if(jsonData["data"].Count != 0){
							// SIDの保存
							if(jsonData["data"].Keys.Contains("sid")){
								if(jsonData["data"]["sid"] != null){
									sid = jsonData["data"]["sid"].ToString();
									UserConfig.SetSID(sid);
									logWrite("login_user OK :" + UserConfig.GetSID(),true);
								}
							}
						}
					}
				}
			}
			break;
		case 5:
			logWrite("*** USER SID:" + UserConfig.GetSID(),true);
			break;
		case 6:
			logWrite("*** Open WebView",true);
			GetMainWebView().Open(WebViewConfig.URLID.INFORMATION, WebViewCallback);
			break;
		case 7:
			logWrite("*** Close WebView",true);
			GetMainWebView().Close();
			break;
		case 8:
			logWrite("*** Cahce Clean",true);
			CahceClear();
			break;
		}
		clickButton = false;
		yield return null;
	}

	//通信、コールバック
	void CbConnectLoginTest(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat) {
		case ConnectStatus.INIT:
		{
			// Login and user creation both identify the device by its UDID in the POST body.
			container.post.Add("udid", UserConfig.GetUDID());
			break;
		}
		case ConnectStatus.VALIDATE:
		{
			break;
		}
		case ConnectStatus.FINISH:
		{
			res = container.www.text;
			logWrite("res :" + res,true);
			break;
		}
		case ConnectStatus.ERROR:
		{
			LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white,null,null);
			break;
		}
		}
	}

	//通信、コールバック
	void CbConnectTest(ConnectStatus stat, ref ConnectContainer container)
	{
		switch (stat) {
		case ConnectStatus.INIT:
		{
			break;
		}
		case ConnectStatus.VALIDATE:
		{
			break;
		}
		case ConnectStatus.FINISH:
		{
			res = container.www.text;
			logWrite("res :" + res,true);
			break;
		}
		case ConnectStatus.ERROR:
		{
			LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white,null,null);
			break;
		}
		}
	}

	// Use this for initialization
	public override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		base.init();
		init();
	}

	// Update is called once per frame
	void Update()
	{
	}

	void OnDestroy() {
		destroy();
	}

	void OnGUI()
	{
		m_GuiButtonCounter	= 0;
		m_ScreenW			= Screen.width;
		m_ScreenH			= Screen.height;

		Rect boxRect = new Rect(0, 0, m_ScreenW, (m_ScreenH/2));
		GUILayoutOption boxWidth	= GUILayout.Width(m_ScreenW);
		GUILayoutOption boxHeight	= GUILayout.Height((m_ScreenH/2));
		// Button size scales with the screen: at 1080 pixels wide the grid is 950 wide, each row
		// is 95 high (never under 20), and the nine entries take 855.
		int _gridWidth		= (int)(m_ScreenW * 0.88f);
		int gridHeightUnit	= (int)(_gridWidth * 0.10f);
		if( gridHeightUnit <= 20) gridHeightUnit = 20;
		GUILayoutOption gridWidth	= GUILayout.Width(_gridWidth);
		GUILayoutOption gridHeight	= GUILayout.Height(m_ButtonList.Count * gridHeightUnit);

		m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos ,false, true,
			boxWidth,
			boxHeight
		);
		// Passing GRID_DEFAULT_NO as the current selection keeps no button highlighted between
		// frames.
		m_Selected = GUILayout.SelectionGrid( GRID_DEFAULT_NO, (string[])m_ButtonList.ToArray( typeof(string) ), GRID_COL_NUM,
			gridWidth,
			gridHeight
		);
		DebugEvent();
		GUILayout.EndScrollView();

		int i = 0;
		m_LogScrollPos = GUILayout.BeginScrollView(m_LogScrollPos,
			boxWidth,
			boxHeight
		);
		// Copies the queue in reverse so the newest entry is listed first; with entries a, b, c
		// the labels read 2 c, 1 b, 0 a.
		int size = m_LogList.Count;
		int ii = size-1;
		string[] logData = new string[size];
		foreach(string s in m_LogList){
			logData[ii] = i.ToString() + " " + s;
			ii--;
			i++;
		}
		foreach(string s in logData){
			GUILayout.Label(s);
		}
		GUILayout.EndScrollView();
	}

	private void logWrite(string message, bool islist = false){
		if(islist){
			// When the log already holds LOG_MAX entries, the oldest is removed before the new one
			// is added; messages without islist go to the console only.
			if(m_LogList.Count >= LOG_MAX){
				m_LogList.Dequeue();
			}
			m_LogList.Enqueue(message);
			m_LogResetPostion = true;
		}
		Debug.Log(message);

	}
}
