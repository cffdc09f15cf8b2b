/*
 * Debug-build-only button that opens the main web view on a debug page. Awake disables the object
 * outside debug builds and shows the current html_base. Start waits for MainWebView to finish
 * initializing and hides it unless isVisible is set. OnClickDebug then opens and shows the view.
 */
using UnityEngine;
using System.Collections;

public class DebugServerSwitcher : MonoBehaviour
{
	//----------------------------------------------
	// Inner
	//----------------------------------------------
	MainWebView mainWebView;
	[SerializeField]
	private bool isVisible;
	[SerializeField]
	private UILabel label;
	[SerializeField]
	private string debugURL = "http://debug.example/debug.php";

	// Use this for initialization
	void Awake()
	{
		this.gameObject.SetActive(Debug.isDebugBuild);

		label.text = UserConfig.html_base;
	}

	IEnumerator Start()
	{
		mainWebView = GameObject.Find("Singleton").GetComponentInChildren<MainWebView>();
		while (!mainWebView.IsInit)
		{
			yield return null;
		}
		if (!isVisible)
		{
			mainWebView.SetVisible(false);
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void OnClickDebug()
	{
		if (Debug.isDebugBuild)
		{
			mainWebView.Open(WebViewConfig.URLID.DEBUG, DebugCallback);
			mainWebView.SetVisible(true);
			isVisible = true;
		}
	}

	WEBVIEW_CB_RESULT DebugCallback(BaseWebView webview, WEBVIEW_CB status, object obj)
	{
		switch (status)
		{
		case WEBVIEW_CB.BUILD_URL:
			// The debug page address replaces whatever URL the web view built.
			webview.htmlUrl = debugURL;
			break;
		case WEBVIEW_CB.CLOSED:
			break;
		case WEBVIEW_CB.JS_CMD:
			JS_CMD cmd = webview.jsonCmd;
			break;
		}

		// Every status, handled or not, returns CONTINUE.
		return WEBVIEW_CB_RESULT.CONTINUE;
	}

	public bool GetVisible()
	{
		return isVisible;
	}
}
