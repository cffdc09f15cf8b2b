/*
 * Base class for page components. Service getters, page navigation and the loading display are all
 * forwarded to m_PageBaseMenuControl, which must be assigned before any of them is called. Each
 * page also keeps its own PlayerData, refreshed from a server response by UpdateUserStatus.
 */
using UnityEngine;

public class PageBaseControl : MonoBehaviour
{
	[HideInInspector]
	public MenuControl m_PageBaseMenuControl;
	private PlayerData playerData = new PlayerData();

	public virtual void Awake()
	{
		Debug.Log ("*** PageBaseControl.Awake()");	
	}
	
	protected void init()
	{
		Debug.Log("*** PageBaseControl.init()");
	}
	
	protected void destroy()
	{
		Debug.Log("*** PageBaseControl.destroy()");		
		// Removes only this component; the GameObject stays.
		Object.Destroy(this);
	}
	
	public Connect GetConnect()
	{
		return m_PageBaseMenuControl.GetConnect();
	}
	
	public AssetBundleControl GetAssetBundleControl()
	{
		return m_PageBaseMenuControl.GetAssetBundleControl();
	}
	
	public SoundManager GetSoundManager()
	{
		return m_PageBaseMenuControl.GetSoundManager();
	}
	
	public ScreenTapEffectManager GetScreenTapEffectManager()
	{
		return m_PageBaseMenuControl.GetScreenTapEffectManager();
	}
	
	public MainWebView GetMainWebView()
	{
		return m_PageBaseMenuControl.GetMainWebView();
	}
	
	public AdMob GetAdMob()
	{
		return m_PageBaseMenuControl.GetAdMob();
	}

	public void gotoPage(string pageName)
	{
		m_PageBaseMenuControl.gotoPage(pageName);		
	}
	
	public void ShowLoading()
	{
		m_PageBaseMenuControl.ShowLoading();	
	}
	
	public void HideLoading()
	{
		m_PageBaseMenuControl.HideLoading();
	}
	
	public void UpdateUserStatus(LitJson.JsonData jsonData)
	{
		// Reads piece, star, diamond and ndate from user_data; the three counts must parse as int.
		// The counts are then passed to the header in diamond, star, piece order.
		playerData.pieceNum = int.Parse(jsonData["user_data"]["piece"].ToString());
		playerData.starNum	= int.Parse(jsonData["user_data"]["star"].ToString());
		playerData.diaNum	= int.Parse(jsonData["user_data"]["diamond"].ToString());
		playerData.timeNow = jsonData["user_data"]["ndate"].ToString();
		
		m_PageBaseMenuControl.GetHeader().HeaderUpdate(playerData.diaNum, playerData.starNum, playerData.pieceNum);
	}
	
	public PlayerData GetPlayerData()
	{
		return playerData;
	}
}
