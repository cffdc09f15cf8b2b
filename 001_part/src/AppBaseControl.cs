/*
 * Base class for scene controllers. init caches the shared services found under the "Singleton"
 * object and exposes them through getters. Web view JS commands are routed to the overridable
 * JSCMD_CallBack, and a loading object can be shown or hidden. Subclasses must call init before
 * using any getter, and GetLoadingObj before ShowLoading or HideLoading.
 */
using UnityEngine;
using System;
using LitJson;

public class AppBaseControl : MonoBehaviour {

    /// <summary>
    /// This field and the service fields below stay null until init runs.
    /// </summary>
    private Connect m_ConnectControl;
    private MainWebView m_MainWebView;
    private AssetBundleControl m_AssetBundleControl;
    private SessionCheck m_SessionCheck;
    private SoundManager m_SoundManager;
    private AdMob m_AdMob;

	private GameObject m_LoadingObj;
	/// <summary>
	/// Records whether the loading object is visible, so repeated Show or Hide calls do nothing.
	/// </summary>
	private bool m_LoadActive;

	private ScreenTapEffectManager m_ScreenTapEffectManager;

	public virtual void Awake() {
		Debug.Log("*** AppBaseControl.Awake()");
		
		m_LoadingObj = null;
	}

	protected void init() {
		Debug.Log("*** AppBaseControl.init()");

        GameObject singleton = GameObject.Find("Singleton");
		m_ConnectControl = singleton.GetComponentInChildren<Connect>();
		m_MainWebView = singleton.GetComponentInChildren<MainWebView>();
		m_AssetBundleControl = singleton.GetComponentInChildren<AssetBundleControl>();
		m_SessionCheck = singleton.GetComponentInChildren<SessionCheck>();
		m_SoundManager = singleton.GetComponentInChildren<SoundManager>();
		m_ScreenTapEffectManager = singleton.GetComponentInChildren<ScreenTapEffectManager>();
        m_AdMob = singleton.GetComponentInChildren<AdMob>();
		singleton = null;
		
	}

	protected void destroy(){
		Debug.Log("*** AppBaseControl.destroy()");
		// Destroy(this) removes only this component, not its GameObject.
		Destroy(this);
	}

	/// <summary>
	/// Clears Unity's download cache and unloads every loaded bundle along with the objects loaded
	/// from it.
	/// </summary>
	protected void CahceClear(){
		Caching.CleanCache();
		m_AssetBundleControl.ClearAssetBundles(true);	// AssetBundleの解放
	}

	public Connect GetConnect(){
		return m_ConnectControl;
	}

	public MainWebView GetMainWebView() {
		return m_MainWebView;
	}
	
	public AssetBundleControl GetAssetBundleControl() {
		return m_AssetBundleControl;
	}
	
	public SoundManager GetSoundManager() {
		return m_SoundManager;
	}

	public ScreenTapEffectManager GetScreenTapEffectManager() {
		return m_ScreenTapEffectManager;
	}

    public AdMob GetAdMob() {
        return m_AdMob;
    }

	/// <summary>
	/// WebViewからのコールバックを受け取る
	/// </summary>
	protected WEBVIEW_CB_RESULT WebViewCallback(BaseWebView webview, WEBVIEW_CB status, System.Object obj){
		Debug.Log("*** WebViewCallback.status=" + status);

		JsonData jdata;
		// Only JS_CMD is acted on, and every status returns CONTINUE.
		switch(status){
		case WEBVIEW_CB.JS_CMD:
			// JS実行命令通知
			jdata = webview.jsonData;
			Debug.Log("*** WebViewCallback.webview.jsonCmd=" + webview.jsonCmd);
			JSCMD_CallBack(webview.jsonCmd, jdata);
			break;
		}

		return WEBVIEW_CB_RESULT.CONTINUE;
	}
	
	/// <summary>
	/// Meant to be overridden by subclasses to handle JS commands; the base version only logs.
	/// </summary>
	public virtual void JSCMD_CallBack(JS_CMD jsonCmd, JsonData options){
		Debug.Log("*** AppBaseControl.JSCMD_CallBack()");
	}
	
	// Loading初期化
	public void GetLoadingObj(UICamera camera){
		// Loads the "Loading" prefab for the given camera; ShowLoading and HideLoading dereference
		// the result.
		m_LoadingObj = PrefabUtil.Load("Loading", camera, "Common");
	}
	
	// Loading表示
	public void ShowLoading() {
		if( !m_LoadActive ) {
			m_LoadingObj.SetActive(true);
			m_LoadActive = true;
		}
	}
	
	// Loading非表示
	public void HideLoading() {
		if( m_LoadActive ) {
			m_LoadingObj.SetActive(false);
			m_LoadActive = false;
		}
	}
}
