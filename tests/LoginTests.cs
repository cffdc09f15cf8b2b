/*
 * These tests boot the app into the Login scene that LoginScene builds, then drive it by sending
 * OnClick messages and calling component methods directly. They check the requests the fake Server
 * recorded, the PlayerPrefs written, the tutorial dictionary and the level that ends up loaded.
 * Most tests start from BootToTitle, which waits until LoginControl is ready for a start press.
 * The tutorial dialog, sign-in button, short loading panel and screen cover are not in the Login
 * scene, so their tests build them here with the same inactive-then-activate pattern LoginScene
 * uses. Each test gets a fresh instance, and the constructor and Dispose reset the shared scene
 * builder and Android responder around it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Login scene, common dialog, loading panels, tutorial flags, ads, sign-in and the version display.</summary>
public class LoginTests : AppTest, IDisposable
{
	/// <summary>
	/// A failed login with response code 5 makes the app treat the device as a new player. The
	/// title then shows TransferButton, hides MenuButton and stores no uuid, and the start press
	/// calls create_user.
	/// </summary>
	const string NewPlayerReply = "{\"status\":\"ng\",\"response_code\":\"5\"}";

	public LoginTests()
	{
		// The builder must be registered before BootApp loads Login, or the scene has no
		// LoginControl and the PnlLoading_Long and AssetBundleUnloader prefabs are missing from
		// Resources.
		LoginScene.Register();
		// With no responder, native Android calls get no reply. It is cleared here and in Dispose
		// so one test's replies never reach the next.
		AndroidJavaObject.responder = null;
	}

	public void Dispose()
	{
		// Removes only the Login builder. The prefabs set in Register stay in Resources until the
		// next Register sets them again.
		LoginScene.Unregister();
		AndroidJavaObject.responder = null;
	}

	/// <summary>Boots to Login and runs the title until the start button waits for a press.</summary>
	LoginControl BootToTitle()
	{
		BootApp();
		LoginControl login = GameObject.Find("LoginControl").GetComponent<LoginControl>();
		// GetClickOK is true while the start button waits for a press, and it turns false once a
		// press is counted. The 15-second limit covers the whole title sequence.
		Assert.True(RunUntil(() => login.GetClickOK(), 15f), "title did not reach the start button");
		return login;
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so clicking an inactive path throws a
	/// NullReferenceException instead of doing nothing.
	/// </summary>
	static void Click(string path) { GameObject.Find(path).SendMessage("OnClick"); }

	static UILabel Label(string path) { return GameObject.Find(path).GetComponent<UILabel>(); }

	/// <summary>
	/// Because Find skips inactive objects, a hidden object yields null here and Active reports
	/// false.
	/// </summary>
	static bool Active(string path) { GameObject go = GameObject.Find(path); return go != null && go.activeInHierarchy; }

	[Fact]
	public void ExistingPlayerLogsInRunsTitleAndStartGoesToMyPagePostingDeviceToken()
	{
		// The registration id the app asks for on Android; it shows up as the did query of
		// Users/set_device.
		AndroidJavaObject.responder = (o, method, args) => method == "GetRegistrationId" ? "reg-token-1" : null;

		LoginControl login = BootToTitle();

		// The login request posts the device UDID, and a successful reply's session values are
		// stored in PlayerPrefs.
		Assert.Equal(UserConfig.GetUDID(), Server.Last("Members/login_user").Form["udid"]);
		Assert.Equal("00000000-0000-4000-8000-000000000001", PlayerPrefs.GetString("uuid"));
		Assert.Equal("standin-session-0001", PlayerPrefs.GetString("cookie_sid"));
		Assert.Equal("100001", PlayerPrefs.GetString("mid"));
		Assert.Equal(6, Service<SoundManager>().GetSoundSeList().Count);
		// An existing player's MyPage tutorial entry is blanked. A new player keeps "MyPage"
		// there, as the next test shows.
		Assert.Equal(string.Empty, AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.MYPAGE]);
		Assert.True(Active("StartButton"));
		Assert.True(Active("MenuButton"));
		Assert.False(Active("TransferButton"));

		Click("StartButton");
		// A counted start press locks the other buttons through BtnManager until the scene
		// changes.
		Assert.True(BtnManager.self.GetUsedBtn());
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu"));
		Assert.Equal("MyPage", AppConfig.gotoPageName);
		// An existing player never creates an account; the only request start adds is the device
		// registration.
		Assert.Null(Server.Last("Members/create_user"));
		var device = Server.Last("Users/set_device");
		Assert.NotNull(device);
		Assert.Equal("reg-token-1", device.Query["did"]);
		Assert.Equal("10", device.Query["type"]);
	}

	[Fact]
	public void NewPlayerStartCreatesTheAccountAndGoesToMenu()
	{
		// Only the login reply changes here; create_user keeps its default reply, which carries
		// the session values checked below.
		Server.SetReply("Members/login_user", NewPlayerReply);

		BootToTitle();
		Assert.True(Active("TransferButton"));
		Assert.False(Active("MenuButton"));
		Assert.Equal("MyPage", AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.MYPAGE]);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("uuid"));

		Click("StartButton");
		// RunUntilRequest advances frames until create_user is sent and returns that request, so
		// its form can be read.
		Assert.Equal(UserConfig.GetUDID(), RunUntilRequest("Members/create_user").Form["udid"]);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu"));
		Assert.Equal("MyPage", AppConfig.gotoPageName);
		Assert.Equal("00000000-0000-4000-8000-000000000001", PlayerPrefs.GetString("uuid"));
		Assert.Equal("standin-session-0001", PlayerPrefs.GetString("cookie_sid"));
		Assert.Equal("100001", PlayerPrefs.GetString("mid"));
	}

	[Fact]
	public void NewPlayerCreateAnsweredOkWithoutSessionStaysOnLogin()
	{
		Server.SetReply("Members/login_user", NewPlayerReply);
		// An ok status without session data is not enough to leave Login.
		Server.SetReply("Members/create_user", "{\"status\":\"ok\"}");
		BootToTitle();

		Click("StartButton");
		RunUntilRequest("Members/create_user");
		// After 120 frames, any scene change would already have started, so the two checks below
		// prove none did.
		Frames(120);
		Assert.Equal("Login", Application.loadedLevelName);
		Assert.False(LoadTransition.IsLoadTransition);
	}

	[Fact]
	public void OtherFailedLoginGoesToError()
	{
		// Response code 4 is not the new-player code, so the app goes to Error without storing a
		// uuid.
		Server.SetReply("Members/login_user", "{\"status\":\"ng\",\"response_code\":\"4\"}");

		BootApp();

		Assert.True(RunUntil(() => Application.loadedLevelName == "Error"));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("uuid"));
	}

	[Fact]
	public void TransferCodeIsRefusedWhenEmptyThenPostedAndSuccessReloadsLogin()
	{
		Server.SetReply("Members/login_user", NewPlayerReply);
		BootToTitle();
		Click("TransferButton");
		Assert.True(Active("TransferDialog"));

		// Both the empty label and this fixed text are refused locally: each shows the failure
		// dialog and sends nothing.
		foreach (string refused in new[] { "", "コードを入力してください。" })
		{
			Label("TransferDialog/Lbltransfer").text = refused;
			Click("TransferDialog/OkButton");
			Assert.Equal("送信に失敗しました。", Label("DialogWindow/lblText").text);
			// The dialog must be closed before the next try, because an OpenDialog while it is
			// still open is ignored.
			Click("OneButton/OkButton");
		}
		// A few frames give any coroutine the chance to send chuser before its absence is
		// asserted.
		Frames(5);
		Assert.Null(Server.Last("Members/chuser"));

		Label("TransferDialog/Lbltransfer").text = "CODE-1234";
		Click("TransferDialog/OkButton");
		var request = RunUntilRequest("Members/chuser");
		Assert.Equal("CODE-1234", request.Form["code"]);
		Assert.Equal(UserConfig.GetUDID(), request.Form["udid"]);
		Assert.True(RunUntil(() => Active("DialogWindow")));
		Assert.Equal("送信に成功しました。", Label("DialogWindow/lblText").text);
		// A successful transfer hides the transfer dialog before showing the result.
		Assert.False(Active("TransferDialog"));

		Click("OneButton/OkButton");
		// Confirming the success dialog reloads Login, which shows up as a second login_user
		// request.
		Assert.True(RunUntil(() => Server.RequestsTo("Members/login_user").Count == 2), "Login was not loaded again");
	}

	[Fact]
	public void SupportMailCarriesMemberIdAndInfoCode()
	{
		BootToTitle();
		Click("MenuButton");

		Click("MenuDialog/MailButton");

		// The fake Application records each URL the app opens, so the mail link can be inspected.
		string url = Application.OpenedURLs.Last();
		Assert.StartsWith("mailto:support@game-support.example?subject=", url);
		// The body follows "&body=", which is 6 characters long, and is percent-encoded. The
		// member id 100001 comes from the default login reply.
		string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
		Assert.Contains("お客様のユーザーID：100001", body);
		Assert.Contains("INFO-0001", body);
	}

	[Fact]
	public void CacheClearConfirmedClearsBundlesAndReloadsLogin()
	{
		BootToTitle();
		// The title downloads this sound bundle once per Login load. The count rises to 2 only if
		// the cache clear forced a fresh download.
		Func<int> soundDownloads = () => Server.Requests.Count(r => r.Path.EndsWith("s_003.unitydata"));
		Assert.Equal(1, soundDownloads());
		Click("MenuButton");
		Click("MenuDialog/CacheClearButton");
		Assert.Equal("キャッシュクリア", Label("DialogWindow/lblTitle").text);
		Assert.True(Active("TwoButton"));

		Click("TwoButton/OkButton");

		// Confirming empties AssetBundleControl's private assetBundles dictionary, read by
		// reflection, before Login reloads.
		Assert.Empty((System.Collections.IDictionary)GetField(Service<AssetBundleControl>(), "assetBundles"));
		Assert.True(RunUntil(() => Server.RequestsTo("Members/login_user").Count == 2), "Login was not loaded again");
		LoginControl again = GameObject.Find("LoginControl").GetComponent<LoginControl>();
		Assert.True(RunUntil(() => again.GetClickOK(), 15f));
		Assert.Equal(2, soundDownloads());
	}

	[Fact]
	public void DialogCallbacksEndWithTheirDialog()
	{
		BootToTitle();
		CommonDialog dialog = CommonDialog.self;
		int ok = 0, cancel = 0;

		// Callbacks are consumed with their dialog. OK runs the first pair, giving ok=1, and the
		// next dialog has none, so Cancel adds nothing: (1, 0).
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON, "a", "confirmed");
		dialog.SetOkBtn(() => ok++);
		dialog.SetCancelBtn(() => cancel++);
		dialog.OnClickOk();
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON, "b", "no callbacks");
		dialog.OnClickCancel();
		Assert.Equal((1, 0), (ok, cancel));

		// The same holds on the cancel path. Cancel gives cancel=1, and the bare one-button OK
		// runs nothing, ending at (1, 1).
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON, "c", "cancelled");
		dialog.SetOkBtn(() => ok++);
		dialog.SetCancelBtn(() => cancel++);
		dialog.OnClickCancel();
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "d", "no callbacks");
		dialog.OnClickOk();
		Assert.Equal((1, 1), (ok, cancel));
	}

	[Fact]
	public void TutorialFlagsBlankSeenPagesAndTutorialWritesItsFlagAndCallsBackOnce()
	{
		Server.SetReply("Members/login_user", NewPlayerReply);
		// A stored "1" blanks that page's tutorial entry at the title. "0" leaves the entry, so
		// QUIZ keeps "Quiz".
		PlayerPrefs.SetString("Roulette_TUTORIAL", "1");
		PlayerPrefs.SetString("Quiz_TUTORIAL", "0");
		BootToTitle();
		Assert.Equal(string.Empty, AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.ROULETTE]);
		Assert.Equal("Quiz", AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.QUIZ]);
		Assert.Equal("MyPage", AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.MYPAGE]);

		// gotoPageName selects which page's tutorial Init shows and flags.
		AppConfig.gotoPageName = "Quiz";
		TutorialControl tutorial = BuildTutorial(out UILabel title, out UIScrollView scroll);
		int calls = 0;
		// Init sets Quiz_TUTORIAL to "1", blanks the QUIZ entry, sets the title and adds one
		// tutorial under the scroll view.
		tutorial.Init(() => calls++);
		Assert.Equal("1", PlayerPrefs.GetString("Quiz_TUTORIAL"));
		Assert.Equal(string.Empty, AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.QUIZ]);
		Assert.Equal("クイズでピースをGET!", title.text);
		Assert.Equal(1, scroll.transform.childCount);

		// The second close neither calls back again nor fails, and the dialog stays inactive.
		tutorial.CloseTutorialDialog();
		tutorial.CloseTutorialDialog();
		Assert.Equal(1, calls);
		Assert.False(tutorial.gameObject.activeSelf);
	}

	/// <summary>The menu's tutorial dialog: title label, scroll view for the page's tutorial and a popping background.</summary>
	static TutorialControl BuildTutorial(out UILabel title, out UIScrollView scroll)
	{
		GameObject go = new GameObject("TutorialDialog");
		// Kept inactive so the component wakes only after its fields are set; Unity delays Awake
		// on an inactive object until it is activated.
		go.SetActive(false);
		TutorialControl tutorial = go.AddComponent<TutorialControl>();
		Boot.SetField(tutorial, "lbl_Title", title = LoginScene.Child(go, "lbl_Title").AddComponent<UILabel>());
		Boot.SetField(tutorial, "scrollView", scroll = LoginScene.Child(go, "Scroll").AddComponent<UIScrollView>());
		GameObject bg = LoginScene.Child(go, "spr_TutorialBg");
		// The background's pop-in uses this TweenScale.
		bg.AddComponent<TweenScale>();
		Boot.SetField(tutorial, "spr_TutorialBg", bg.AddComponent<UISprite>());
		go.SetActive(true);
		return tutorial;
	}

	[Fact]
	public void CommonDialogShowsTextAndRunsOkCancelAndQueuesItems()
	{
		BootApp();
		CommonDialog dialog = CommonDialog.self;
		string ran = "";
		// An OK callback set before OpenDialog still runs when that dialog's OK is pressed.
		dialog.SetOkBtn(() => ran += "ok");
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "題", "本文");
		Assert.Equal("題", Label("DialogWindow/lblTitle").text);
		Assert.Equal("本文", Label("DialogWindow/lblText").text);
		Assert.True(Active("OneButton"));
		Assert.False(Active("TwoButton"));
		Click("OneButton/OkButton");
		Assert.Equal("ok", ran);
		Assert.False(Active("DialogWindow"));

		dialog.SetCancelBtn(() => ran += "+cancel");
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON, "題2", "本文2");
		Assert.True(Active("TwoButton"));
		Click("TwoButton/CancelButton");
		Assert.Equal("ok+cancel", ran);
		Assert.False(Active("DialogWindow"));

		// Queued items appear in the grid at the next OpenDialog. The text is pushed down by eight
		// newlines and the scroll bar is shown.
		for (int i = 0; i < 3; i++) dialog.CreateGetItem("item" + i, "c_0001");
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "獲得", "アイテム");
		Transform grid = GameObject.Find("Scroll/Grid").transform;
		Assert.Equal(3, grid.childCount);
		Assert.Equal("\n\n\n\n\n\n\n\nアイテム", Label("DialogWindow/lblText").text);
		Assert.True(Active("DialogWindow/ScrollBar"));
		Click("OneButton/OkButton");
		// Unity's Destroy takes effect at the end of the frame, so the grid empties only after one
		// frame.
		Frames(1);
		Assert.Equal(0, grid.childCount);
		// The OK callback was consumed by the first dialog, so this OK adds nothing to ran.
		Assert.Equal("ok+cancel", ran);
	}

	[Fact]
	public void LoadingPanelsShowThenFadeAndCoverToggles()
	{
		GameObject root = new GameObject("UI Root");
		PnlLoading loading = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Common/PnlLoading_Long"), root.transform)).GetComponent<PnlLoading>();
		GameObject cover = loading.transform.Find("AlphaObj").gameObject;
		// The cover starts hidden and is shown only by StartLoad.
		Assert.False(cover.activeSelf);
		loading.StartLoad();
		loading.EndLoad();
		Assert.True(cover.activeSelf);
		// After EndLoad the cover stays fully opaque for at least 0.45 s. It starts fading within
		// the next 0.2 s and is hidden within another 0.4 s, about 1.05 s in all.
		EngineHost.RunSeconds(0.45f);
		Assert.True(cover.activeSelf);
		Assert.Equal(1f, cover.GetComponent<UIWidget>().alpha);
		Assert.True(RunUntil(() => cover.GetComponent<UIWidget>().alpha < 1f, 0.2f));
		Assert.True(RunUntil(() => !cover.activeSelf, 0.4f));
		Assert.True(loading.GetLoadEnd());
		// Alpha is reset to 1 after hiding, so the next StartLoad shows an opaque cover.
		Assert.Equal(1f, cover.GetComponent<UIWidget>().alpha);

		GameObject shortGo = new GameObject("PnlLoadingShort");
		// Built inactive for the same reason as the tutorial: the fields must be set before the
		// panel wakes.
		shortGo.SetActive(false);
		PnlLoadingShort loadingShort = shortGo.AddComponent<PnlLoadingShort>();
		GameObject shortCover = LoginScene.Child(shortGo, "AlphaObj");
		shortCover.AddComponent<UIWidget>();
		shortCover.AddComponent<TweenAlpha>();
		UISprite[] blocks = LoginScene.Blocks(shortCover);
		Boot.SetField(loadingShort, "alphaObg", shortCover);
		Boot.SetField(loadingShort, "spr_loadBlock", blocks);
		shortGo.SetActive(true);
		loadingShort.LoadStart();
		Assert.True(shortCover.activeSelf);
		EngineHost.RunSeconds(0.5f);
		// After half a second of spinning, only one block is enabled at a time.
		Assert.Equal(1, blocks.Count(b => b.enabled));
		loadingShort.LoadEnd();
		Assert.True(RunUntil(() => !shortCover.activeSelf, 0.5f));

		GameObject coverRoot = new GameObject("PnlScreenCover");
		coverRoot.SetActive(false);
		PnlScreenCover screenCover = coverRoot.AddComponent<PnlScreenCover>();
		GameObject bg = LoginScene.Child(coverRoot, "CoverBg");
		Boot.SetField(screenCover, "CoverBgObg", bg);
		coverRoot.SetActive(true);
		// One frame after activation, the screen cover has hidden its background; it is shown
		// again only through PnlScreenCover.self.
		Frames(1);
		Assert.False(bg.activeSelf);
		PnlScreenCover.self.SetScreenCoverActive(true);
		Assert.True(bg.activeSelf);
	}

	[Fact]
	public void InterstitialWithNoFillEndsFailedToLoadQuietlyAndCanBeAskedAgain()
	{
		BootApp();
		AdMob admob = Service<AdMob>();

		// Logged captures log output during the failed request, so any exception logged on the
		// no-fill path is caught.
		string log = Logged(() =>
		{
			admob.ShowInterstitial("ca-app-pub-unit");
			// The request reports Init and display on at once, then moves to FailedToLoad within a
			// second when nothing fills.
			Assert.Equal(AdMob.STATUS.Init, AdMob.status);
			Assert.True(admob.GetAdDisp());
			Assert.True(RunUntil(() => AdMob.status == AdMob.STATUS.FailedToLoad, 1f));
			Frames(3);
		});
		Assert.DoesNotContain("Exception", log);

		// A new request after a failure starts over at Init.
		admob.ShowInterstitial("ca-app-pub-unit");
		Assert.Equal(AdMob.STATUS.Init, AdMob.status);
	}

	[Fact]
	public void QADialogOpensAndClosesFromTheMenuButNotOnceStartWasPressed()
	{
		BootToTitle();
		Click("MenuButton");
		Click("MenuDialog/QAButton");
		Assert.True(Active("QADialog"));
		Assert.False(Active("MenuDialog"));
		Click("QADialog/CancelButton");
		Assert.False(Active("QADialog"));

		Click("MenuButton");
		// With the menu open, pressing start still counts, and it then blocks the QA button.
		Click("StartButton");
		Click("MenuDialog/QAButton");
		Assert.False(Active("QADialog"));
	}

	[Fact]
	public void RefusedSignInIsStoredAsCancelNotAskedAtNextTitleButAskedOnButtonTap()
	{
		// The counter is static and is not reset between tests, so each check is relative to this
		// starting value.
		int asked = Social.authenticateRequests;
		BootToTitle();
		// Refusing sign-in is stored as CANCEL under "soci".
		Assert.Equal((int)SOCIAL_PLATFORM.CANCEL, PlayerPrefs.GetInt("soci"));
		Assert.Equal(asked + 1, Social.authenticateRequests);

		// Reloading Login does not ask again while CANCEL is stored; the second login_user request
		// confirms the reload finished.
		LoadTransition.Load("Login");
		Assert.True(RunUntil(() => Server.RequestsTo("Members/login_user").Count == 2));
		Assert.Equal(asked + 1, Social.authenticateRequests);

		BuildSocialButton(out GameObject button);
		// A tap on the sign-in button asks again, and a second refusal keeps CANCEL.
		button.SendMessage("OnClick");
		Assert.Equal(asked + 2, Social.authenticateRequests);
		Assert.Equal(SOCIAL_PLATFORM.CANCEL, UserConfig.GetSocialPlatform());
	}

	/// <summary>The menu's sign-in button: a sprite, a button wired to OnClickSocial and SocialPlatformButton.</summary>
	static SocialPlatformButton BuildSocialButton(out GameObject go)
	{
		go = new GameObject("SocialButton");
		// Inactive while the button and sprite fields are set, as in BuildTutorial.
		go.SetActive(false);
		UISprite sprite = go.AddComponent<UISprite>();
		UIButton button = go.AddComponent<UIButton>();
		SocialPlatformButton social = go.AddComponent<SocialPlatformButton>();
		Boot.SetField(social, "btnSocialPlatform", button);
		Boot.SetField(social, "sprSocialPlatform", sprite);
		// Wires the click to OnClickSocial so that SendMessage("OnClick") reaches it through
		// UIButton.
		button.onClick.Add(new EventDelegate(social, "OnClickSocial"));
		go.SetActive(true);
		return social;
	}

	[Fact]
	public void VersionDisplayShowsVer()
	{
		BootApp();
		DispAppVersion version = new GameObject("DispAppVersion").AddComponent<DispAppVersion>();
		// A few frames let the component fill its private build_version field, which is read by
		// reflection.
		Frames(3);
		Assert.Equal("Ver 1.0.0", GetField(version, "build_version"));
	}

	// ---- Rules the jobs rest on ----

	[Fact]
	public void LoginWithoutSessionDataIsANewPlayerAndAFailedCreateGoesToError()
	{
		// An ok status with code 1 and data lacking session values is still handled as a new
		// player, and nothing is stored.
		Server.SetReply("Members/login_user", "{\"status\":\"ok\",\"response_code\":\"1\",\"data\":{\"uuid\":\"u-1\",\"mid\":\"7\"}}");
		// A failed account creation sends the player to Error and leaves uuid empty.
		Server.SetReply("Members/create_user", "{\"status\":\"ng\",\"response_code\":\"2\"}");

		BootToTitle();
		Assert.True(Active("TransferButton"));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("uuid"));

		Click("StartButton");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Error"));
		Assert.NotNull(Server.Last("Members/create_user"));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("uuid"));
	}

	[Fact]
	public void StartCountsOnlyAtTheWaitingButtonWhenNotBusyAndLocksTheOtherButtons()
	{
		BootApp();
		LoginControl login = GameObject.Find("LoginControl").GetComponent<LoginControl>();
		// A press before the title is waiting is ignored and does not lock the buttons.
		login.OnClickStartButton();
		Assert.False(BtnManager.self.GetUsedBtn());
		Assert.True(RunUntil(() => login.GetClickOK(), 15f));

		// While BtnManager reports a button in use, the start press is not counted, so GetClickOK
		// stays true. Once it is released, the press counts and GetClickOK turns false.
		BtnManager.self.SetUsedBtn(true);
		Click("StartButton");
		Assert.True(login.GetClickOK());
		BtnManager.self.SetUsedBtn(false);
		Click("StartButton");
		Assert.False(login.GetClickOK());

		// After start is counted, the menu button is ignored and the game goes on to Menu.
		Click("MenuButton");
		Assert.False(Active("MenuDialog"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu"));
	}

	[Fact]
	public void FailedTransferShowsTheFailureDialogAndStaysOnLogin()
	{
		Server.SetReply("Members/login_user", NewPlayerReply);
		// A chuser reply with status ng shows the failure dialog instead of reloading Login.
		Server.SetReply("Members/chuser", "{\"status\":\"ng\",\"response_code\":\"0\"}");
		BootToTitle();
		Click("TransferButton");
		Label("TransferDialog/Lbltransfer").text = "WRONG-CODE";

		Click("TransferDialog/OkButton");

		RunUntilRequest("Members/chuser");
		Assert.True(RunUntil(() => Active("DialogWindow")));
		Assert.Equal("送信に失敗しました。", Label("DialogWindow/lblText").text);
		Click("OneButton/OkButton");
		Frames(60);
		Assert.Equal("Login", Application.loadedLevelName);
		// A single login_user request proves Login was not reloaded after the failure.
		Assert.Single(Server.RequestsTo("Members/login_user"));
	}

	[Fact]
	public void CommonDialogIgnoresASecondOpenColoursTaggedTextAndKeepsAChainedOkCallback()
	{
		BootApp();
		CommonDialog dialog = CommonDialog.self;
		// The expected colour of the body text; the title stays white even when its text carries a
		// colour tag.
		var dark = new Color(0.137f, 0.137f, 0.137f);
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "[ff0000]赤[-]", "普通");
		// A second OpenDialog while one is open is ignored, so the first dialog's title and single
		// button remain.
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON, "二つ目", "無視");
		Assert.Equal("[ff0000]赤[-]", Label("DialogWindow/lblTitle").text);
		Assert.Equal(Color.white, Label("DialogWindow/lblTitle").color);
		Assert.Equal(dark, Label("DialogWindow/lblText").color);
		Assert.True(Active("OneButton"));
		Click("OneButton/OkButton");

		string ran = "";
		// The OK callback may set a new callback and reopen the dialog. The reopened dialog shows
		// "続き", and its OK runs "+second".
		dialog.SetOkBtn(() =>
		{
			ran += "first";
			dialog.SetOkBtn(() => ran += "+second");
			dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "次", "続き");
		});
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "最初", "本文");
		Click("OneButton/OkButton");
		Assert.Equal("続き", Label("DialogWindow/lblText").text);
		Click("OneButton/OkButton");
		// This third dialog has no callback, so ran stays "first+second".
		dialog.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "三つ目", "本文");
		Click("OneButton/OkButton");
		Assert.Equal("first+second", ran);
	}

	[Fact]
	public void PieceTutorialFlagIsReadBackAtTheNextTitleAndMyPageWritesNoFlag()
	{
		BootApp();
		AppConfig.gotoPageName = "Piece";
		// Init with a null callback is allowed; Piece writes its flag for the next title.
		BuildTutorial(out _, out _).Init(null);
		AppConfig.gotoPageName = "MyPage";
		BuildTutorial(out UILabel title, out _).Init(null);
		Assert.Equal("虹色コレクションにようこそ！", title.text);
		// The MyPage tutorial sets its title but writes no flag key.
		Assert.False(PlayerPrefs.HasKey("MyPage_TUTORIAL"));

		// Any non-empty value works here; the next title reads the stored Piece flag and blanks
		// it. CARENDER has no flag and keeps "Diary".
		AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.PIECE] = "PIece";
		LoginControl login = GameObject.Find("LoginControl").GetComponent<LoginControl>();
		Assert.True(RunUntil(() => login.GetClickOK(), 15f));
		Assert.Equal(string.Empty, AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.PIECE]);
		Assert.Equal("Diary", AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.CARENDER]);
	}

	[Fact]
	public void SignInButtonIsDisabledAndIdleBeforeAnySignIn()
	{
		BootApp();
		// With INIT stored, the button is disabled, shows its default sprite and starts no
		// sign-in.
		UserConfig.SetSocialPlatform(SOCIAL_PLATFORM.INIT);
		int asked = Social.authenticateRequests;
		BuildSocialButton(out GameObject go);
		Frames(2);
		Assert.Equal(UIButtonColor.State.Disabled, go.GetComponent<UIButton>().state);
		Assert.Equal("games_controller_128", go.GetComponent<UISprite>().spriteName);
		go.GetComponent<SocialPlatformButton>().OnClickSocial();
		Assert.Equal(asked, Social.authenticateRequests);
	}

	[Fact]
	public void InterstitialWithNoUnitIsNotRequested()
	{
		BootApp();
		AdMob admob = Service<AdMob>();
		admob.ShowInterstitial("ca-app-pub-unit");
		Assert.True(RunUntil(() => AdMob.status == AdMob.STATUS.FailedToLoad, 1f));
		// Display is switched off so that the empty and null calls below can be shown to leave it
		// off.
		admob.SetAdDisp(false);

		// An empty or null unit starts no request, so status stays FailedToLoad.
		admob.ShowInterstitial("");
		admob.ShowInterstitial(null);

		Assert.Equal(AdMob.STATUS.FailedToLoad, AdMob.status);
		Assert.False(admob.GetAdDisp());
	}

	[Fact]
	public void PrefabUtilLoadsUnderTheKeptCameraAndReusesAnObjectOfTheSameNameInDebugBuilds()
	{
		BootApp();
		UICamera cam = GameObject.Find("Camera").GetComponent<UICamera>();
		// Load resolves "Prefabs/<folder>/<name>". The one-argument call finds PnlLogin, which is
		// registered only under the Login folder.
		Resources.SetAsset("Prefabs/Common/Loading", Resources.CreatePrefab("Loading"));
		Resources.SetAsset("Prefabs/Login/PnlLogin", Resources.CreatePrefab("PnlLogin"));

		GameObject first = PrefabUtil.Load("Loading", cam, "Common");
		Assert.Equal("Loading", first.name);
		Assert.Equal(cam.transform, first.transform.parent);
		// Without the flag, loading the same name again returns the existing object. Setting the
		// flag forces one new instance, and the flag then clears itself.
		Assert.Same(first, PrefabUtil.Load("Loading", null, "Common"));
		PrefabUtil.isNoCheckDuplicateObject = true;
		Assert.NotSame(first, PrefabUtil.Load("Loading", null, "Common"));
		Assert.False(PrefabUtil.isNoCheckDuplicateObject);

		GameObject scenePrefab = PrefabUtil.Load("PnlLogin");
		// With no camera given, the prefab is still placed under the camera found in the scene.
		Assert.Equal(cam.transform, scenePrefab.transform.parent);
	}

	[Fact]
	public void ScalableUIRootFollowsTheScreenAspect()
	{
		GameObject go = new GameObject("UI Root");
		UIRoot root = go.AddComponent<UIRoot>();
		NGUIUtilScalableUIRoot scalable = go.AddComponent<NGUIUtilScalableUIRoot>();
		// Inactive until its first frame, when it sets the root's heights from the 640x1136
		// screen.
		Assert.False(scalable.isActive);
		Frames(1);
		Assert.Equal(1136, root.manualHeight);
		Assert.Equal(1137, scalable.getHeight());
		Assert.Equal(1, root.minimumHeight);
		Assert.Equal(int.MaxValue, root.maximumHeight);
		try
		{
			// A 1280x960 screen changes the heights to 960 for manualHeight and 1281 for getWidth.
			Screen.SetResolution(1280, 960, true);
			Frames(1);
			Assert.Equal(960, root.manualHeight);
			Assert.Equal(1281, scalable.getWidth());
		}
		finally { Screen.SetResolution(640, 1136, true); }
	}
}
