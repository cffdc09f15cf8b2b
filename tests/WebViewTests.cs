/*
 * Drives MainWebView through its page bridge. A test boots the app and opens a page with a
 * callback that records each WEBVIEW_CB status. It then plays messages a page would send through
 * SendMessageFromPage and checks what they leave in services, PlayerPrefs, the local Server and
 * the page's evaluated scripts. Page messages are handled on later frames, so each send is
 * followed by Frames or RunUntil before any assertion. The debug server switcher, Android input
 * editor and debug menu are built by hand, with private fields read and set by reflection through
 * GetField and Boot.SetField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The web view (MainWebView on BaseWebView), its page commands, the debug server switch, page text input, the debug API menu.</summary>
public class WebViewTests : AppTest
{
	static MainWebView View { get { return Service<MainWebView>(); } }

	/// <summary>
	/// The page object is a private field of MainWebView, read by reflection on each use.
	/// </summary>
	static WebViewObject Page { get { return (WebViewObject)GetField(View, "webViewObject"); } }

	/// <summary>Boots and waits until MainWebView.Start has taken the user agent.</summary>
	void BootWebView()
	{
		BootApp();
		Assert.True(RunUntil(() => View.IsInit));
	}

	/// <summary>Opens the information page with a callback that records what it sees and returns what <paramref name="answer"/> says.</summary>
	List<string> OpenInfo(Func<BaseWebView, WEBVIEW_CB, WEBVIEW_CB_RESULT> answer = null)
	{
		var seen = new List<string>();
		View.Open(WebViewConfig.URLID.INFORMATION, (w, stat, obj) => {
			// A JS_CMD entry carries the parsed command name and the raw message JSON, so one
			// string checks both the parsing and the data; other statuses are kept by name.
			seen.Add(stat == WEBVIEW_CB.JS_CMD ? stat + ":" + w.jsonCmd + ":" + w.jsonData.ToJson() : stat.ToString());
			// Without an answer every status continues, so the built-in actions run.
			return answer != null ? answer(w, stat) : WEBVIEW_CB_RESULT.CONTINUE;
		});
		// Waiting for LOAD_FINISHED means later sends reach a loaded page.
		Assert.True(RunUntil(() => seen.Contains("LOAD_FINISHED")));
		return seen;
	}

	/// <summary>What a page does: sends a message, which the app takes up on a following frame.</summary>
	static void Send(string json)
	{
		Page.SendMessageFromPage(json);
		// One message is handled per frame, as the ordering test shows, so two frames are enough
		// for a single send.
		Frames(2);
	}

	[Fact]
	public void UserAgentIsTakenAtStartAndSentWithLaterPosts()
	{
		GameObject singleton = BootApp();
		Assert.True(RunUntil(() => View.IsInit));
		RunUntilRequest("Members/set_agent");

		Assert.Equal(WebViewObject.UserAgent, Platform.userAgent);
		Assert.Single(Server.RequestsTo("Members/set_agent"));
		Assert.False(Page.Visible);
		Assert.False(View.IsActiveWebView);
		// The page lives under the singleton, the same parent that LocalNotify has in the start-up
		// test.
		Assert.Equal(singleton.transform, Page.transform.parent);

		// A later API post through Connect must carry the agent taken at start as its User-Agent
		// header.
		Service<Connect>().Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON, true, false);
		Assert.Equal(WebViewObject.UserAgent, RunUntilRequest("Develops/test_json").Headers["User-Agent"]);
	}

	[Fact]
	public void OpenBuildsTheUrlSendsTheSessionAndReportsLoadFinished()
	{
		BootWebView();
		UserConfig.SetSID("sid-123");
		object given = null;
		var seen = new List<WEBVIEW_CB>();
		View.Open(WebViewConfig.URLID.INFORMATION, (w, stat, obj) => {
			seen.Add(stat);
			given = obj;
			// BUILD_URL lets the callback extend htmlUrl. The placeholders are then filled in:
			// __TIMESTAMP__ as 14 digits and __SID__ with the session set above.
			if (stat == WEBVIEW_CB.BUILD_URL) w.htmlUrl += "?t=__TIMESTAMP__&sid=__SID__";
			return WEBVIEW_CB_RESULT.CONTINUE;
		}, "info");
		Assert.True(RunUntil(() => seen.Contains(WEBVIEW_CB.LOAD_FINISHED)));

		var req = Server.Last("Informations/index");
		Assert.Equal("sid-123", req.Query["sid"]);
		Assert.Matches("^[0-9]{14}$", req.Query["t"]);
		// The session is also sent as a header, not only in the query.
		Assert.Equal("sid-123", req.Headers["X-Alternate-Cookie-Sid"]);
		Assert.StartsWith(UserConfig.html_base + "Informations/index?t=", Page.Url);
		Assert.Equal(new[] { WEBVIEW_CB.BUILD_URL, WEBVIEW_CB.LOAD_FINISHED }, seen);
		// The third Open argument comes back to the callback as obj.
		Assert.Equal("info", given);
		Assert.True(Page.Visible);
		Assert.True(View.IsActiveWebView);
	}

	[Fact]
	public void PageCommandReachesTheCallbackWhichMayStopTheBuiltInAction()
	{
		BootWebView();
		WEBVIEW_CB_RESULT answer = WEBVIEW_CB_RESULT.BREAK;
		// The lambda captures answer, so changing it later changes what the next JS_CMD returns.
		var seen = OpenInfo((w, stat) => stat == WEBVIEW_CB.JS_CMD ? answer : WEBVIEW_CB_RESULT.CONTINUE);

		Send("{\"cmd\":\"open_browser\",\"url\":\"http://a.example/x?y=1\"}");
		Assert.Equal("JS_CMD:OPEN_BROWSER:{\"cmd\":\"open_browser\",\"url\":\"http://a.example/x?y=1\"}", seen.Last());
		// BREAK from the callback skips the built-in open-browser action; CONTINUE below lets it
		// run.
		Assert.Empty(Application.OpenedURLs);

		answer = WEBVIEW_CB_RESULT.CONTINUE;
		Send("{\"cmd\":\"open_browser\",\"url\":\"http://a.example/x?y=1\"}");
		Assert.Equal(new[] { "http://a.example/x?y=1" }, Application.OpenedURLs);
	}

	[Fact]
	public void PageCommandsRunTheirBuiltInActions()
	{
		BootWebView();
		OpenInfo();
		var progress = Platform.PlatformUtil.progressList;

		Send("{\"cmd\":\"loading\",\"val\":\"on\"}");
		Assert.Contains(PLATFORM_PROGRESS_INDEX.WEBVIEW_LOADING, progress);
		Send("{\"cmd\":\"loading\",\"val\":\"off\"}");
		Assert.DoesNotContain(PLATFORM_PROGRESS_INDEX.WEBVIEW_LOADING, progress);

		Send("{\"cmd\":\"resize\",\"response\":\"{\\\"h\\\":'1'}\"}");
		// The response {"h":'1'} is passed to the page's resize hook as {\"h\":\'1\'}, with both
		// kinds of quote backslash-escaped so it stays inside the single-quoted argument.
		Assert.Equal("Util.unityApiOnResizeWindow('{\\\"h\\\":\\'1\\'}');", Page.EvaluatedScripts.Last());

		Send("{\"cmd\":\"get_title\",\"title\":\"お知らせ\"}");
		Send("{\"cmd\":\"get_url\",\"url\":\"http://a.example/p\"}");
		Send("{\"cmd\":\"get_element\",\"element\":\"e1\"}");
		Assert.Equal("お知らせ", GetField(View, "pageTitle"));
		Assert.Equal("http://a.example/p", GetField(View, "pageUrl"));
		Assert.Equal("e1", GetField(View, "element"));

		UserConfig.SetUUID("u-1");
		Send("{\"cmd\":\"debug_remove_cookie\"}");
		// The stored uuid is set to an empty string rather than deleted, since the default x is
		// not returned.
		Assert.Equal("", PlayerPrefs.GetString("uuid", "x"));

		// Nobody is signed in: the report is made and answered false.
		Assert.Contains("AddAchievement : ach-web-1 False", Logged(() => Send("{\"cmd\":\"add_achievement\",\"aid\":\"ach-web-1\"}")));
		// The achievement is reported at 100 percent progress.
		Assert.Contains(new KeyValuePair<string, double>("ach-web-1", 100.0), Social.reportedProgress);

		var bundles = (Dictionary<string, AssetBundle>)GetField(Service<AssetBundleControl>(), "assetBundles");
		bool done = false;
		// One bundle is downloaded first so that cache_clear has something to empty.
		Service<AssetBundleControl>().RegisterDownloadQueue(UserConfig.html_base + "res/assetbundles/texture/Android/t_001_00.unitydata", 1,
			(AssetBundleCallbackStatus s, ref AssetBundleContainer c) => done |= s == AssetBundleCallbackStatus.DONE);
		Assert.True(RunUntil(() => done));
		Assert.NotEmpty(bundles);
		Send("{\"cmd\":\"cache_clear\"}");
		Assert.Empty(bundles);

		PlayerPrefs.SetString("probe", "1");
		// debug init wipes PlayerPrefs: the probe key set just before is gone.
		Send("{\"cmd\":\"debug_cmd\",\"debug\":\"init\"}");
		Assert.False(PlayerPrefs.HasKey("probe"));

		// The bare webview command raises the connection error dialog.
		Send("{\"cmd\":\"webview\"}");
		Assert.Equal(Localization.Get("Dialog.ConnectErrorTitle"), Platform.PlatformUtil.dialogTitle);
	}

	[Fact]
	public void NetworkLostWhileAPageIsLoadingShowsTheErrorDialog()
	{
		BootWebView();
		OpenInfo();

		// Loaded ("loading off"): the device going offline is not watched.
		Send("{\"cmd\":\"loading\",\"val\":\"on\"}");
		Send("{\"cmd\":\"loading\",\"val\":\"off\"}");
		Application.internetReachability = NetworkReachability.NotReachable;
		Frames(2);
		Assert.Null(Platform.PlatformUtil.dialogTitle);

		// Back online, loading is turned on again. Only when the device goes offline while a page
		// loads does the dialog appear, and the loading indicator is dropped with it.
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Send("{\"cmd\":\"loading\",\"val\":\"on\"}");
		Assert.Null(Platform.PlatformUtil.dialogTitle);
		Application.internetReachability = NetworkReachability.NotReachable;
		Frames(2);
		Assert.Equal(Localization.Get("Dialog.ConnectErrorTitle"), Platform.PlatformUtil.dialogTitle);
		Assert.DoesNotContain(PLATFORM_PROGRESS_INDEX.WEBVIEW_LOADING, Platform.PlatformUtil.progressList);
	}

	[Fact]
	public void CloseCommandHidesTheViewThenLoadsThePendingScene()
	{
		BootWebView();
		OpenInfo();
		// No code of the app sets sceneChange; it stands here for the scene a page would leave pending.
		Boot.SetField(View, "sceneChange", "Menu");

		// close hides the view first, and the pending scene then loads through a transition.
		Send("{\"cmd\":\"close\"}");
		Assert.True(RunUntil(() => !View.IsActiveWebView));
		Assert.False(Page.Visible);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu" && !LoadTransition.IsLoadTransition));
	}

	[Fact]
	public void SceneAndMaintenanceCommandsChangeTheScene()
	{
		BootWebView();
		OpenInfo();

		Send("{\"cmd\":\"scene\",\"scene\":\"Menu\"}");
		// The scene command starts a LoadTransition marked as coming from the web view.
		Assert.True(LoadTransition.IsLoadTransition);
		Assert.True(LoadTransition.isPrevSceneWeb);
		// Maintenance arrives during the change: it waits for it to end, then goes to the maintenance screen.
		Send("{\"cmd\":\"maintenance\",\"url\":\"http://m.example/\"}");
		Assert.True(Common.maintenanceMode);
		Assert.Equal("http://m.example/", Common.maintenanceUrl);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Maintenance" && !LoadTransition.IsLoadTransition));
	}

	[Fact]
	public void PageThatDoesNotAnswerFor60SecondsIsHiddenWithTheErrorDialog()
	{
		BootWebView();
		// A server that answers nothing: a loopback port with no listener (a stalled answer would keep each frame waiting).
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		// Port 0 lets the system pick a free port. The listener is stopped at once, so the URL
		// points at a port nothing listens on.
		string dead = new UriBuilder(Server.RootUrl) { Port = ((IPEndPoint)l.LocalEndpoint).Port }.Uri.ToString();
		l.Stop();
		View.Open(WebViewConfig.URLID.INFORMATION, (w, s, o) => { if (s == WEBVIEW_CB.BUILD_URL) w.htmlUrl = dead; return WEBVIEW_CB_RESULT.CONTINUE; });
		// At 59 seconds the page is still shown; by 61 the 60-second limit has passed, the page is
		// hidden and the error is raised.
		EngineHost.RunSeconds(59f);
		Assert.True(Page.Visible);
		Assert.Null(Platform.PlatformUtil.dialogTitle);

		EngineHost.RunSeconds(2f);
		Assert.False(Page.Visible);
		Assert.Equal(Localization.Get("Dialog.ConnectErrorTitle"), Platform.PlatformUtil.dialogTitle);
	}

	[Fact]
	public void DebugServerSwitchUserCommandSetsTheBaseUrlAndReloadsLogin()
	{
		BootWebView();
		Server.SetReply("Debugs/index", "<html><body>debug</body></html>");
		GameObject go = new GameObject("DebugServerSwitcher");
		// The object is inactive while its component is added, so Awake waits until
		// SetActive(true), after label and debugURL are set.
		go.SetActive(false);
		DebugServerSwitcher sw = go.AddComponent<DebugServerSwitcher>();
		Boot.SetField(sw, "label", new GameObject("Label").AddComponent<UILabel>());
		Boot.SetField(sw, "debugURL", UserConfig.html_base + "Debugs/index");
		go.SetActive(true);
		Frames(2);

		sw.OnClickDebug();
		Assert.True(RunUntil(() => Page.IsPageFinished()));
		Assert.Equal(UserConfig.html_base + "Debugs/index", Page.Url);
		Assert.True(Page.Visible);

		string other = Server.RootUrl + "9.9.9/";
		// A user debug command with a url saves it as baseurl, switches html_base at once and
		// reloads Login. That destroys the switcher, so sw then compares equal to null.
		Send("{\"cmd\":\"debug_cmd\",\"debug\":\"user\",\"url\":\"" + other + "\"}");
		Assert.Equal(other, PlayerPrefs.GetString("baseurl"));
		Assert.Equal(other, UserConfig.html_base);
		Assert.True(RunUntil(() => sw == null && Application.loadedLevelName == "Login" && !LoadTransition.IsLoadTransition));
	}

	[Fact]
	public void AndroidInputSendsChangeAndSubmitBackToThePage()
	{
		BootWebView();
		// The editor prefab: the editor on a child (it anchors to its parent), the field inside a panel.
		GameObject root = Resources.CreatePrefab("AndroidInputEditor");
		GameObject ed = Resources.CreatePrefab("Editor");
		ed.transform.SetParent(root.transform, false);
		AndroidInputEditor editor = ed.AddComponent<AndroidInputEditor>();
		GameObject panel = Resources.CreatePrefab("Panel");
		panel.transform.SetParent(ed.transform, false);
		panel.SetActive(false);
		GameObject field = Resources.CreatePrefab("Input");
		field.transform.SetParent(panel.transform, false);
		UIInput input = field.AddComponent<UIInput>();
		// The field's change and submit events are wired by name to the editor's OnChange and
		// OnSubmit.
		input.onChange.Add(new EventDelegate(editor, "OnChange"));
		input.onSubmit.Add(new EventDelegate(editor, "OnSubmit"));
		Boot.SetField(editor, "input", input);
		Boot.SetField(editor, "collider", ed.AddComponent<BoxCollider>());
		editor.widget = ed.AddComponent<UIWidget>();
		// Registered under this path so the android_input start command can instantiate the
		// editor.
		Resources.SetAsset("Prefabs/AndroidInputEditor", root);
		OpenInfo();

		Send("{\"cmd\":\"android_input\",\"stat\":\"start\",\"text\":\"abc\"}");
		// The shown editor is found by name in the scene rather than through input, the field
		// built on the prefab.
		UIInput shown = GameObject.Find("AndroidInputEditor").GetComponentInChildren<UIInput>();
		Assert.True(shown.gameObject.activeInHierarchy);
		Assert.Equal("abc", shown.value);
		Assert.True(shown.isSelected);

		// Setting value fires onChange, and the text goes to the page with its quote escaped: it's
		// becomes it\'s.
		shown.value = "it's";
		Assert.Equal("Util.unityInputCallback('change', 'it\\'s')", Page.EvaluatedScripts.Last());
		EventDelegate.Execute(shown.onSubmit);
		Assert.Equal("Util.unityInputCallback('submit', 'it\\'s')", Page.EvaluatedScripts.Last());
		// Submit closes the editor after sending the text.
		Assert.False(shown.gameObject.activeInHierarchy);
	}

	[Fact]
	public void DebugMenuApiButtonsPostTestsAndStoreTheSessionOfCreateAndLogin()
	{
		BootWebView();
		DebugMenu menu = new GameObject("DebugMenu").AddComponent<DebugMenu>();
		Frames(1);
		// OnGUI is not drawn here: a button's click is the index SelectionGrid returns, then DebugEvent.
		Action<int> press = i => {
			Boot.SetField(menu, "m_Selected", i);
			typeof(DebugMenu).GetMethod("DebugEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, null);
			// clickButton stays true while a request is under way; waiting for it to clear keeps
			// the presses in order.
			Assert.True(RunUntil(() => !(bool)GetField(menu, "clickButton")));
		};

		press(0);
		press(1);
		press(2);
		Assert.Equal(new[] { "Develops/test_json", "Develops/test_error", "Develops/test_session" },
			Server.Requests.Select(r => r.Path).Where(p => p.StartsWith("Develops/")));

		press(3);
		// Button 3 creates a user with the device id and stores the returned session and mid.
		Assert.Equal(UserConfig.GetUDID(), Server.Last("Members/create_user").Form["udid"]);
		Assert.Equal("standin-session-0001", UserConfig.GetSID());
		Assert.Equal("100001", PlayerPrefs.GetString("mid"));

		// The login reply gives a new sid, different from the one create_user returned, so the
		// check below shows login replaced it.
		Server.SetReply("Members/login_user", "{\"status\":\"ok\",\"response_code\":\"1\",\"data\":{\"sid\":\"sid-login\"}}");
		press(4);
		Assert.Equal(UserConfig.GetUDID(), Server.Last("Members/login_user").Form["udid"]);
		Assert.Equal("sid-login", UserConfig.GetSID());
	}

	[Fact]
	public void PageMessagesAreUnescapedParsedInOrderAndUnknownCommandsAreNone()
	{
		BootWebView();
		var seen = OpenInfo();
		seen.Clear();

		// Three messages at once are taken one a frame, in order; names are the lower-case JS_CMD names.
		Page.SendMessageFromPage("{\"cmd\":\"get_title\",\"title\":\"a b&c=%\"}");
		Page.SendMessageFromPage("{\"cmd\":\"no_such\"}");
		Page.SendMessageFromPage("{\"cmd\":\"GET_URL\",\"url\":\"u\"}");
		Frames(1);
		// After one frame only the first message has been handled.
		Assert.Single(seen);
		Frames(3);
		Assert.Equal(new[] {
			"JS_CMD:GET_TITLE:{\"cmd\":\"get_title\",\"title\":\"a b&c=%\"}",
			"JS_CMD:NONE:{\"cmd\":\"no_such\"}",
			"JS_CMD:NONE:{\"cmd\":\"GET_URL\",\"url\":\"u\"}" }, seen);
		// The title comes through unchanged, with its spaces, &, = and % intact.
		Assert.Equal("a b&c=%", GetField(View, "pageTitle"));
		Assert.NotEqual("u", GetField(View, "pageUrl"));

		// Every JS_CMD value, NONE included, must be in the js_cmd map under its lower-case name.
		foreach (JS_CMD cmd in Enum.GetValues(typeof(JS_CMD)))
			Assert.Equal(cmd, ((Dictionary<string, JS_CMD>)GetField(View, "js_cmd"))[cmd.ToString().ToLowerInvariant()]);
	}

	[Fact]
	public void UrlsAreBuiltFromTheBaseAndTheIdAndTheBridgeIsSetUpOnce()
	{
		BootWebView();
		Assert.Equal(new[] { Regex.Replace(UserConfig.html_base, "^(http://[^/]+/).*$", "$1") }, Page.PermitUrls);
		// The only URL loaded at start is set_agent.
		Assert.Equal(UserConfig.html_base + "Members/set_agent", Page.LoadedUrls.Single());

		// DEBUG_USER loads nothing and asks nothing; an id without a path gives an empty URL the callback may fill.
		var seen = new List<WEBVIEW_CB>();
		View.Open(WebViewConfig.URLID.DEBUG_USER, (w, s, o) => { seen.Add(s); return WEBVIEW_CB_RESULT.CONTINUE; });
		Assert.Empty(seen);
		Assert.Single(Page.LoadedUrls);

		string built = null;
		View.Open(WebViewConfig.URLID.MAIN, (w, s, o) => { if (s == WEBVIEW_CB.BUILD_URL) built = w.htmlUrl; return WEBVIEW_CB_RESULT.CONTINUE; });
		// MAIN has an empty path, so BUILD_URL sees an empty htmlUrl, the page loads an empty URL
		// and the permit list stays the same.
		Assert.Equal("", built);
		Assert.Equal("", Page.LoadedUrls.Last());
		Assert.Single(Page.PermitUrls);

		// Every URLID but MAX has an entry in webViewURL, and MAX has none.
		foreach (WebViewConfig.URLID id in Enum.GetValues(typeof(WebViewConfig.URLID)))
			Assert.Equal(id != WebViewConfig.URLID.MAX, WebViewConfig.webViewURL.ContainsKey(id));
	}
}
