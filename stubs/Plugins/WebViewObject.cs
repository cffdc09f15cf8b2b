// Stand-in for the native web view plug-in's WebViewObject (no web view on this machine): it fetches the page over HTTP (through the engine stand-in's WWW), keeps what the app sets (headers, margins, visibility), records the URLs loaded and the scripts run, and hands page messages to the Init callback. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	/// <summary>The user agent this web view reports.</summary>
	public const string UserAgent = "Mozilla/5.0 (Linux; Android 8.1.0; StandIn Build/OPM1; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/61.0.3163.98 Mobile Safari/537.36";

	Action<string> callback;
	bool initialized;
	bool pageFinished;
	WWW pending;

	/// <summary>URLs given to AddPermitUrl.</summary>
	public readonly List<string> PermitUrls = new List<string>();
	/// <summary>Request headers set with SetHeader, sent with every load.</summary>
	public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
	/// <summary>Every URL given to LoadURL, in order.</summary>
	public readonly List<string> LoadedUrls = new List<string>();
	/// <summary>Every script given to EvaluateJS, in order.</summary>
	public readonly List<string> EvaluatedScripts = new List<string>();
	/// <summary>The URL of the current page.</summary>
	public string Url { get; private set; }
	/// <summary>The HTTP status of the current page (0 before an answer).</summary>
	public int StatusCode { get; private set; }
	/// <summary>Why the current page could not be loaded (connection failure or bad URL); null when it loaded.</summary>
	public string LoadError { get; private set; }
	public bool Visible { get; private set; }
	public (int left, int top, int right, int bottom) Margins { get; private set; }

	public bool isInit()
	{
		return initialized;
	}

	public void Init(bool transparent = false, Action<string> cb = null)
	{
		callback = cb;
		initialized = true;
	}

	public void AddPermitUrl(string url)
	{
		PermitUrls.Add(url);
	}

	public string GetUserAgent()
	{
		return UserAgent;
	}

	public void SetHeader(string name, string value)
	{
		Headers[name] = value;
	}

	public void SetBackground(int r, int g, int b, int a)
	{
	}

	public void SetVisibility(bool visible)
	{
		Visible = visible;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Margins = (left, top, right, bottom);
	}

	/// <summary>Starts loading a page; IsPageFinished turns true when the answer (or a failure) is in. An empty URL or about:blank finishes at once.</summary>
	public void LoadURL(string url)
	{
		if (pending != null) {
			pending.Dispose();
			pending = null;
		}
		Url = url;
		LoadedUrls.Add(url);
		StatusCode = 0;
		LoadError = null;
		pageFinished = false;

		if (string.IsNullOrEmpty(url) || url == "about:blank") {
			pageFinished = true;
			return;
		}

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["User-Agent"] = UserAgent;
		foreach (KeyValuePair<string, string> h in Headers) {
			headers[h.Key] = h.Value ?? string.Empty;
		}
		pending = new WWW(url, null, headers);
	}

	public bool IsPageFinished()
	{
		Poll();
		return pageFinished;
	}

	public void EvaluateJS(string js)
	{
		EvaluatedScripts.Add(js);
	}

	/// <summary>
	/// What the page does when it calls the app: the message (usually JSON such as {"cmd":"close"}) is
	/// URL-escaped as the page's bridge sends it and handed to the Init callback. Nothing happens before Init.
	/// </summary>
	public void SendMessageFromPage(string message)
	{
		if (callback == null) {
			Debug.LogWarning("WebViewObject: message before Init dropped: " + message);
			return;
		}
		callback(Uri.EscapeDataString(message ?? string.Empty));
	}

	void Update()
	{
		Poll();
	}

	void Poll()
	{
		if (pending == null || !pending.isDone) {
			return;
		}
		WWW done = pending;
		pending = null;
		string status;
		if (done.responseHeaders.TryGetValue("STATUS", out status)) {
			// An answer came (an HTTP error page is still a page).
			string[] parts = status.Split(' ');
			int code;
			if (parts.Length > 1 && int.TryParse(parts[1], out code)) {
				StatusCode = code;
			}
		} else if (done.error != null) {
			LoadError = done.error;
		}
		done.Dispose();
		pageFinished = true;
	}
}
