/*
 * Tests Connect, the app's HTTP client, against a stubbed game server. They check URL and form
 * shape, the order of callback statuses, how replies are classified, timeouts with the platform
 * retry dialog, the maintenance and error scenes, session keep-alive, device-token posting and the
 * file cache. Most tests post the test endpoint through PostAndWait and then inspect what the stub
 * recorded and what Connect left in ConnectConfig's static fields. UseErrorScene registers a
 * builder that assembles the Error scene's controller by hand. Dispose removes that builder and
 * the Android responder so neither carries over into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>The server client (Connect), its error and maintenance screens, session keep-alive, push token, file cache.</summary>
public class ServerClientTests : AppTest, IDisposable
{
	/// <summary>
	/// The server path of ApiType.TEST_CONNECT, under which the stub records these requests.
	/// </summary>
	const string TestJson = "Develops/test_json";
	/// <summary>
	/// Set by the Error scene builder each time that scene loads; null until then.
	/// </summary>
	ErrorControl errorControl;

	public void Dispose()
	{
		EngineHost.SceneBuilders.Remove("Error");
		AndroidJavaObject.responder = null;
	}

	static Connect Conn { get { return Service<Connect>(); } }

	/// <summary>Posts Develops/test_json and runs frames until the call has ended.</summary>
	static ConnectContainer PostAndWait(ConnctCallback cb, bool retry = false, bool dialog = false, float timeout = 10f, object obj = null)
	{
		// The returned container stays active until the call has finished, including any retries.
		ConnectContainer con = Conn.Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON, retry, dialog, cb, obj, timeout);
		Assert.True(RunUntil(() => !con.isActive), "the call did not end");
		return con;
	}

	static ConnctCallback Record(List<ConnectStatus> seen)
	{
		// Adapts a list into a callback that records each status in the order it arrives.
		return (ConnectStatus stat, ref ConnectContainer c) => seen.Add(stat);
	}

	/// <summary>The Error scene as its prefab holds it: ErrorControl with its serialized widgets, the button wired to onClickLogin.</summary>
	void UseErrorScene()
	{
		EngineHost.SceneBuilders["Error"] = () =>
		{
			errorControl = new GameObject("ErrorControl").AddComponent<ErrorControl>();
			GameObject bg = new GameObject("sprBG");
			bg.AddComponent<UISprite>();
			GameObject btn = new GameObject("btnSprite");
			btn.AddComponent<UISprite>();
			UIButton button = btn.AddComponent<UIButton>();
			// Wiring onClickLogin as the button's handler lets ClickErrorButton trigger it with
			// SendMessage("OnClick").
			button.onClick.Add(new EventDelegate(errorControl, "onClickLogin"));
			Boot.SetField(errorControl, "sprBG", bg);
			Boot.SetField(errorControl, "sprBack", new GameObject("sprBack"));
			Boot.SetField(errorControl, "btnSprite", button);
			foreach (string f in new[] { "lblTitle", "lblContent", "lblback" })
				Boot.SetField(errorControl, f, new GameObject(f).AddComponent<UILabel>());
		};
	}

	static string Label(ErrorControl c, string field) { return ((UILabel)GetField(c, field)).text; }

	void ClickErrorButton() { ((UIButton)GetField(errorControl, "btnSprite")).gameObject.SendMessage("OnClick"); }

	void LeaveLogin()
	{
		// Tests leave Login first so that a later return to Login can be observed.
		Application.LoadLevel("Menu");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu"));
	}

	// ---------------------------------------------------------------- jobs

	[Fact]
	public void PostSendsPathFieldsAndHeadersCallsBackInOrderOneAtATime()
	{
		BootApp();
		UserConfig.SetSID("sid-1");
		Platform.userAgent = "TestAgent/1.0";
		var seen = new List<ConnectStatus>();
		string text = null;
		ConnctCallback cb = (ConnectStatus stat, ref ConnectContainer c) =>
		{
			seen.Add(stat);
			// Path segments and form fields are added at INIT, before the request is built.
			if (stat == ConnectStatus.INIT) { c.add_prm.Add("7"); c.post.Add("name", "あい"); c.post.Add("retry", "2"); }
			if (stat == ConnectStatus.FINISH) text = c.www.text;
		};
		// The first request stalls so the test can check that the second one waits in the queue.
		Server.SetStall("Mytops/get_data");
		ConnectContainer first = Conn.Post(ConnectConfig.ApiType.MYPAGE_DATA, Connect.ResultType.JSON, false, false, null, null, 10f);
		ConnectContainer con = Conn.Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON, true, false, cb);

		RunUntilRequest("Mytops/get_data");
		Frames(15);
		// Fifteen frames into the stall, the second request has still not been sent.
		Assert.Null(Server.Last(TestJson));
		Assert.True(con.isActive);
		Server.ReleaseStalls();
		Assert.True(RunUntil(() => !con.isActive));

		Assert.False(first.isActive);
		RecordedRequest r = Server.Last(TestJson);
		Assert.Equal("POST", r.Method);
		// The path is the version prefix, the API path, "/7" from add_prm, then "/index/2" from
		// the retry field. That field is left out of the form.
		Assert.Equal("/1.0.0/Develops/test_json/7/index/2", r.FullPath);
		Assert.Equal("あい", r.Form["name"]);
		Assert.False(r.Form.ContainsKey("retry"));
		Assert.Equal("sid-1", r.Headers["X-Alternate-Cookie-Sid"]);
		Assert.Equal("TestAgent/1.0", r.Headers["User-Agent"]);
		Assert.Equal(Platform.GetAppVersion(), r.Headers["APP-VERSION"]);
		// A successful call reports INIT, VALIDATE and FINISH, in that order.
		Assert.Equal(new[] { ConnectStatus.INIT, ConnectStatus.VALIDATE, ConnectStatus.FINISH }, seen);
		Assert.Contains("\"message\":\"test_json\"", text);
		Assert.Equal(text, con.responseString);
		Assert.Equal(Connect.ErrorTypeID.None, con.errorType);
		Assert.Equal(Connect.RESPONSE_CODE.OK, ConnectConfig.m_ResponseCode);
	}

	[Fact]
	public void VersionUpReplyIsAnErrorThatKeepsTheStoreUrl()
	{
		BootApp();
		// The store URL is cleared so that the assertion can only pass if the reply set it.
		ConnectConfig.m_StoreUrl = string.Empty;
		// Response code 903 is the client version-up reply; it carries the store URL in its data.
		Server.SetReply(TestJson, "{\"status\":\"ng\",\"response_code\":903,\"data\":{\"url\":\"market://details?id=app\"}}");
		var seen = new List<ConnectStatus>();

		ConnectContainer con = PostAndWait(Record(seen));

		Assert.Equal(new[] { ConnectStatus.INIT, ConnectStatus.ERROR }, seen);
		Assert.NotEqual(Connect.ErrorTypeID.None, con.errorType);
		Assert.Equal(Connect.RESPONSE_CODE.CLIENT_VERSION_UP, ConnectConfig.m_ResponseCode);
		Assert.Equal("market://details?id=app", ConnectConfig.m_StoreUrl);
		// A call that ends in error leaves responseString null.
		Assert.Null(con.responseString);
	}

	[Fact]
	public void SessionTimeoutReplyReachesTheCallbackAsSuchAndOpensNoErrorDialog()
	{
		BootApp();
		// Code 901 is a session timeout. Even though retry and the dialog are enabled, no dialog
		// opens and only one request is sent.
		Server.SetReply(TestJson, "{\"status\":\"ng\",\"response_code\":901}");
		var types = new List<Connect.ErrorTypeID>();

		ConnectContainer con = Conn.Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON, true, true,
			(ConnectStatus stat, ref ConnectContainer c) => { if (stat == ConnectStatus.ERROR) types.Add(c.errorType); });
		Assert.True(RunUntil(() => !con.isActive));

		Assert.Equal(new[] { Connect.ErrorTypeID.SessionTimeOut }, types);
		Assert.NotEqual(PLATFORM_DIALOG_STATUS.OPEN, Platform.GetDialogStatus());
		Assert.Single(Server.RequestsTo(TestJson));
	}

	[Fact]
	public void StalledRequestTimesOutOpensErrorDialogAndRetryPostsAgain()
	{
		BootApp();
		// Only the first request stalls. With the one-second timeout it times out, and the retried
		// request is answered normally.
		Server.SetStall(TestJson, 1);
		var seen = new List<ConnectStatus>();
		ConnectContainer con = Conn.Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON, true, true, Record(seen), null, 1f);

		Assert.True(RunUntil(() => Platform.GetDialogStatus() == PLATFORM_DIALOG_STATUS.OPEN, 3f));
		PlatformUtilObject dlg = Platform.PlatformUtil;
		Assert.Equal(Localization.Get("Dialog.ConnectErrorTitle"), dlg.dialogTitle);
		Assert.Equal(Localization.Get("Dialog.ConnectErrorMess"), dlg.dialogMessage);
		Assert.Equal(Localization.Get("Dialog.ConnectErrorRetry"), dlg.dialogButton1);
		// TIMEOUT reaches the callback while the dialog is open, and the container stays active.
		Assert.Equal(ConnectStatus.TIMEOUT, seen[seen.Count - 1]);
		Assert.True(con.isActive);

		// Choosing RETRY on the dialog posts the request a second time.
		dlg.OnDialogResult(PLATFORM_DIALOG_STATUS.RETRY);
		Assert.True(RunUntil(() => !con.isActive));

		Assert.Equal(2, Server.RequestsTo(TestJson).Count);
		Assert.Equal(ConnectStatus.FINISH, seen[seen.Count - 1]);
		Assert.Equal(Connect.ErrorTypeID.None, con.errorType);
		// Each retry counts isRetry down by one from RETRY_COUNT.
		Assert.Equal(ConnectContainer.RETRY_COUNT - 1, con.isRetry);
		Assert.Equal("Login", Application.loadedLevelName);
	}

	[Fact]
	public void MaintenanceReplyGoesToErrorSceneShowingTheComment()
	{
		BootApp();
		UseErrorScene();
		// Code 900 is maintenance; the reply carries the info URL and a comment for the screen.
		Server.SetReply(TestJson, "{\"status\":\"ng\",\"response_code\":900,\"maintenance\":\"http://info.example/maint\",\"data\":{\"comment\":\"15時まで作業中\"}}");

		Conn.Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON, false, false, null);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Error" && !LoadTransition.IsLoadTransition));
		Frames(2);

		Assert.True(Common.maintenanceMode);
		Assert.Equal("http://info.example/maint", Common.maintenanceUrl);
		Assert.Equal("15時まで作業中", ConnectConfig.m_MaintComment);
		Assert.Equal(Connect.RESPONSE_CODE.MAINTENANCE, ConnectConfig.m_ResponseCode);
		Assert.Equal("[232323]現在メンテナンス中です。[-]", Label(errorControl, "lblTitle"));
		Assert.Equal("[232323]15時まで作業中[-]", Label(errorControl, "lblContent"));
		Assert.False(((GameObject)GetField(errorControl, "sprBack")).activeSelf);
		// The WWW mutex has been released, so other requests are not blocked.
		Assert.False(WWWmutex.GetUse());
		ClickErrorButton();
		Frames(30);
		// On the maintenance screen, the button does not leave the Error scene within 30 frames.
		Assert.Equal("Error", Application.loadedLevelName);
	}

	[Fact]
	public void FailedRequestLeadsToErrorScreenWhoseButtonGoesToLogin()
	{
		BootApp();
		UseErrorScene();
		// An HTTP 502 with an HTML body makes the call end in error.
		Server.SetReply(TestJson, "<html><body>502 Bad Gateway</body></html>", 502);
		ConnectContainer con = PostAndWait(null);
		Assert.NotEqual(Connect.ErrorTypeID.None, con.errorType);

		// What every caller does on an error.
		LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white, null, null);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Error" && !LoadTransition.IsLoadTransition));
		Frames(2);

		Assert.Equal("[232323]通信エラーです。[-]", Label(errorControl, "lblTitle"));
		Assert.StartsWith("[232323]※繰り返し発生する場合、", Label(errorControl, "lblContent"));
		Assert.Equal("タイトルへ", Label(errorControl, "lblback"));
		// For response codes other than version-up, the button shows this sprite and leads to the
		// title.
		Assert.Equal("natsuki_02", ((UIButton)GetField(errorControl, "btnSprite")).GetComponent<UISprite>().spriteName);
		ClickErrorButton();
		Assert.True(RunUntil(() => Application.loadedLevelName == "Login"));
	}

	[Fact]
	public void SessionCheckStartsWithTheLoginSessionPostsOnIntervalAndResumeAndErrorGoesToLogin()
	{
		BootApp();
		GameObject holder = new GameObject("Controller");
		// The holder is inactive, so LoginControl's Awake and Start never run and only getUserData
		// is exercised.
		holder.SetActive(false);
		LoginControl login = holder.AddComponent<LoginControl>();
		string reply = File.ReadAllText(Path.Combine(Server.RepliesDirectory, "Members", "login_user.json"));

		// getUserData reads the stored login reply, which starts the session checks using the
		// reply's session id.
		Assert.True(login.getUserData(reply));
		RecordedRequest first = RunUntilRequest("SessionChecks/get_session");
		Assert.Equal("standin-session-0001", first.Headers["X-Alternate-Cookie-Sid"]);
		SessionCheck check = Service<SessionCheck>();
		Assert.True(RunUntil(() => !check.checkLogin));

		// Advancing engine time by 1800 seconds brings the next scheduled session check.
		EngineHost.RunSeconds(1800f);
		Assert.True(RunUntil(() => Server.RequestsTo("SessionChecks/get_session").Count == 2 && !check.checkLogin));

		LeaveLogin();
		// An HTML reply makes the check fail. The resume sent by OnApplicationPause(false)
		// triggers a third check, and its failure leads to Login.
		Server.SetReply("SessionChecks/get_session", "<html>session expired</html>");
		check.gameObject.SendMessage("OnApplicationPause", false);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Login"));
		Assert.Equal(3, Server.RequestsTo("SessionChecks/get_session").Count);
	}

	[Fact]
	public void PostLogSendsMemberIdTagAndLog()
	{
		BootApp();
		UserConfig.SetUUID("uuid-1");
		UserConfig.SetMID(4321);

		Conn.PostLog("asset_error", "bundle sound/a failed");

		RecordedRequest r = RunUntilRequest("maintenances/client_log");
		Assert.Equal("4321", r.Form["member_id"]);
		Assert.Equal("asset_error", r.Form["tag"]);
		Assert.Equal("bundle sound/a failed", r.Form["log"]);
	}

	[Fact]
	public void DeviceTokenWaitsForRegistrationIdAndPostsIt()
	{
		BootApp();
		UserConfig.SetUserNickName("alice");
		string regId = null;
		// The fake Java plugin returns regId only for GetRegistrationId, and regId stays null
		// until the test sets it.
		AndroidJavaObject.responder = (o, method, args) => method == "GetRegistrationId" ? regId : null;
		DeviceToken dt = Service<DeviceToken>();

		dt.StartCoroutine(dt.GetDeviceToken());
		dt.StartCoroutine(dt.PostDeviceToken());
		// PostDeviceToken keeps waiting while no registration id exists, so nothing is posted yet.
		Frames(10);
		Assert.Null(Server.Last("Users/set_device"));
		regId = "reg-123";

		RecordedRequest r = RunUntilRequest("Users/set_device");
		Assert.Equal("reg-123", UserConfig.deviceToken);
		Assert.Equal("reg-123", r.Query["did"]);
		Assert.Equal("10", r.Query["type"]);
		Assert.Equal("alice", r.Query["username"]);
	}

	[Fact]
	public void FileCacheServesAStoredFileUntilItIsTwoDaysOld()
	{
		BootApp();
		byte[] data = { 1, 2, 3, 4, 5 };
		FileCacheManager.PutCacheFile("card/c_001.png", data);
		// Cached files are stored under temporaryCachePath at their relative path.
		string path = Path.Combine(Application.temporaryCachePath, "card", "c_001.png");
		Assert.Equal(data, File.ReadAllBytes(path));

		ConnectContainer con = FileCacheManager.GetCacheFile("card/c_001.png");
		Assert.NotNull(con);
		Assert.True(RunUntil(() => !con.isActive));
		Assert.Equal(data, con.responseBytes);

		// Backdating the file by two days and one minute makes GetCacheFile return null and delete
		// it.
		File.SetLastWriteTime(path, DateTime.Now.AddDays(-2).AddMinutes(-1));
		Assert.Null(FileCacheManager.GetCacheFile("card/c_001.png"));
		Assert.False(File.Exists(path));
	}

	// ---------------------------------------------------------------- rules

	[Fact]
	public void UrlIsBaseAndApiPathThenSegmentsThenQueryAndEmptyBodyGetsDummyField()
	{
		BootApp();
		PostAndWait(null);
		RecordedRequest plain = Server.Last(TestJson);
		// With no segments or parameters, the URL is the base path alone. An empty body gets a
		// "dummy" form field.
		Assert.Equal("/1.0.0/Develops/test_json", plain.RawUrl);
		Assert.Equal("dummy", plain.Form["dummy"]);

		PostAndWait((ConnectStatus stat, ref ConnectContainer c) =>
		{
			if (stat != ConnectStatus.INIT) return;
			c.add_prm.Add("a");
			c.add_prm.Add("b");
			c.param.Add("k", "v");
			c.param.Add("n", "2");
		});
		// Segments are appended with slashes in the order added, and parameters become the query
		// string in insertion order.
		Assert.Equal("/1.0.0/Develops/test_json/a/b?k=v&n=2", Server.Last(TestJson).RawUrl);
	}

	[Fact]
	public void RawDataFromTheCallbackReplacesTheForm()
	{
		BootApp();
		byte[] png = GameServer.PlaceholderPng;

		// Using UpLoadPng as the callback sends obj as the raw request body with the image/png
		// content type, in place of the form.
		PostAndWait(Conn.UpLoadPng, obj: png);

		RecordedRequest r = Server.Last(TestJson);
		Assert.Equal(png, r.Body);
		Assert.Equal("image/png", r.Headers["Content-Type"]);
	}

	[Theory]
	[InlineData("{\"status\":\"ok\",\"response_code\":1}", false, Connect.RESPONSE_CODE.OK)]
	[InlineData("<!DOCTYPE html><html></html>", true, Connect.RESPONSE_CODE.NG)]
	[InlineData("{\"status\":\"ng\",\"response_code\":901}", true, Connect.RESPONSE_CODE.SESSION_TIMEOUT)]
	[InlineData("{\"status\":\"ng\",\"response_code\":902}", true, Connect.RESPONSE_CODE.ACCOUNT_BAN)]
	[InlineData("{\"status\":\"ng\",\"response_code\":904}", true, Connect.RESPONSE_CODE.JAVASCRIPT_VERSION_UP)]
	[InlineData("{\"status\":\"ng\",\"response_code\":\"901\"}", false, Connect.RESPONSE_CODE.OK)]
	[InlineData("{\"code\":404,\"name\":\"Not Found\",\"url\":\"/x\"}", true, Connect.RESPONSE_CODE.NG)]
	[InlineData("{\"code\":\"503\",\"name\":\"Service Unavailable\",\"url\":\"/x\"}", true, Connect.RESPONSE_CODE.NG)]
	[InlineData("{\"code\":200,\"name\":\"OK\",\"url\":\"/x\"}", false, Connect.RESPONSE_CODE.OK)]
	[InlineData("", true, Connect.RESPONSE_CODE.NG)]
	public void RepliesAreClassified(string body, bool error, Connect.RESPONSE_CODE code)
	{
		BootApp();
		Server.SetReply(TestJson, body);
		var seen = new List<ConnectStatus>();

		ConnectContainer con = PostAndWait(Record(seen));

		Assert.Equal(error ? ConnectStatus.ERROR : ConnectStatus.FINISH, seen[seen.Count - 1]);
		Assert.Equal(error, con.errorType != Connect.ErrorTypeID.None);
		Assert.Equal(code, ConnectConfig.m_ResponseCode);
		// In every case the WWW mutex is released when the call ends.
		Assert.False(WWWmutex.GetUse());
	}

	[Fact]
	public void HttpErrorStatusIsAnError()
	{
		BootApp();
		// An HTTP 500 status is an error even when the body says ok.
		Server.SetReply(TestJson, "{\"status\":\"ok\",\"response_code\":1}", 500);
		var seen = new List<ConnectStatus>();

		ConnectContainer con = PostAndWait(Record(seen));

		Assert.Equal(ConnectStatus.ERROR, seen[seen.Count - 1]);
		Assert.NotEqual(Connect.ErrorTypeID.None, con.errorType);
		Assert.Equal(Connect.RESPONSE_CODE.NG, ConnectConfig.m_ResponseCode);
	}

	[Fact]
	public void ErrorDialogNoWithNoRetryLeftEndsWithErrorAndGoesToLogin()
	{
		BootApp();
		LeaveLogin();
		Server.SetStall(TestJson);
		var seen = new List<ConnectStatus>();
		// With retry off, choosing NO on the timeout dialog ends the call with TIMEOUT then ERROR,
		// after a single request.
		ConnectContainer con = Conn.Post(ConnectConfig.ApiType.TEST_CONNECT, Connect.ResultType.JSON, false, true, Record(seen), null, 1f);
		Assert.True(RunUntil(() => Platform.GetDialogStatus() == PLATFORM_DIALOG_STATUS.OPEN, 3f));

		Platform.PlatformUtil.OnDialogResult(PLATFORM_DIALOG_STATUS.NO);

		Assert.True(RunUntil(() => !con.isActive));
		Assert.Equal(new[] { ConnectStatus.INIT, ConnectStatus.TIMEOUT, ConnectStatus.ERROR }, seen);
		Assert.NotEqual(Connect.ErrorTypeID.None, con.errorType);
		Assert.Single(Server.RequestsTo(TestJson));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Login"));
	}

	[Theory]
	[InlineData(Connect.RESPONSE_CODE.CLIENT_VERSION_UP, "[232323]新しいバージョンが\nリリースされました！[-]", "ストアへ", "natsuki_01")]
	[InlineData(Connect.RESPONSE_CODE.ACCOUNT_BAN, "[232323]通信エラーです。[-]", "タイトルへ", "natsuki_02")]
	public void ErrorScreenFollowsTheResponseCode(Connect.RESPONSE_CODE code, string title, string back, string sprite)
	{
		BootApp();
		UseErrorScene();
		LeaveLogin();
		// The response code is set directly, so the Error screen is tested without making a
		// request.
		ConnectConfig.m_ResponseCode = code;
		ConnectConfig.m_StoreUrl = "market://details?id=app";
		Application.LoadLevel("Error");
		Assert.True(RunUntil(() => errorControl != null && Label(errorControl, "lblback") != null && Label(errorControl, "lblback").Length > 0));

		Assert.Equal(title, Label(errorControl, "lblTitle"));
		Assert.Equal(back, Label(errorControl, "lblback"));
		Assert.Equal(sprite, ((UIButton)GetField(errorControl, "btnSprite")).GetComponent<UISprite>().spriteName);
		ClickErrorButton();
		Frames(60);
		bool toStore = code == Connect.RESPONSE_CODE.CLIENT_VERSION_UP;
		// Only version-up opens the store URL, and it stays on Error; other codes return to Login.
		Assert.Equal(toStore, Application.OpenedURLs.Contains("market://details?id=app"));
		Assert.Equal(toStore ? "Error" : "Login", Application.loadedLevelName);
	}

	[Fact]
	public void FileCacheDropsAFileWhoseModifiedStampDiffers()
	{
		BootApp();
		// A file stored with one modified stamp is dropped, and its file deleted, when it is
		// requested with a different stamp.
		long stamp = Platform.ToUnixTime(DateTime.Now.AddHours(-1));
		FileCacheManager.PutCacheFile("voice/v_1.wav", new byte[] { 9 }, stamp);
		string path = Path.Combine(Application.temporaryCachePath, "voice", "v_1.wav");

		Assert.NotNull(FileCacheManager.GetCacheFile("voice/v_1.wav", stamp));
		Assert.Null(FileCacheManager.GetCacheFile("voice/v_1.wav", stamp + 60));
		Assert.False(File.Exists(path));
	}
}
