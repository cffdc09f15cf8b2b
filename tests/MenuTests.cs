/*
 * Drives the Menu scene through the test host: each test boots the app, enters the scene through
 * MenuScene, scripts server answers with Server.SetReply, then steps frames with RunUntil or
 * Frames and checks labels, active objects, recorded requests and saved prefs. Small builders
 * (Reply, MyTop, Present, ListReply) write JSON bodies with single quotes, which Reply turns into
 * double quotes at the end. OpenGMenu and EnterMyPage each start from BootApp, and OpenPresentBox
 * goes through EnterMyPage, so it clears the login bonus dialog first. A reply set before one of
 * these helpers runs is the one its requests receive.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Menu scene (header, footer, my page, global menu and settings), present box, diamond purchase, shop page.</summary>
public class MenuTests : AppTest
{
	/// <summary>
	/// The true argument also searches inactive children, and First throws when no label has that
	/// name, so a renamed label fails the test instead of yielding null.
	/// </summary>
	static UILabel Lbl(GameObject root, string name) { return root.GetComponentsInChildren<UILabel>(true).First(l => l.name == name); }

	/// <summary>
	/// transform.Find takes a slash-separated path below root, such as "BtnKaraoke/FrontIcon"; a
	/// missing path gives null and the .gameObject access throws.
	/// </summary>
	static GameObject Obj(GameObject root, string path) { return root.transform.Find(path).gameObject; }

	/// <summary>A server answer with its user_data block; single quotes stand for double quotes.</summary>
	static string Reply(int code, string data, int dia = 100, int star = 5, int piece = 30)
	{
		// Every reply carries user_data, so the header counters can be checked after any request;
		// for example, Reply(1, "{}", 200) makes the header show 200 diamonds.
		return ("{'response_code':" + code + ",'data':" + data + ",'user_data':{'piece':" + piece + ",'star':" + star + ",'diamond':" + dia
			+ ",'ndate':'2016-01-15 12:00:00'}}").Replace('\'', '"');
	}

	static string MyTop(int isLogin, int presents, string achievements)
	{
		// achievement_count comes from the list text: "'ach_a','ach_b'" splits on commas into 2
		// entries, and RemoveEmptyEntries makes an empty list count 0 rather than 1.
		return "{'is_login':" + isLogin + ",'present_count':" + presents + ",'unread_count':0,'asset_name':'t_001','mypage_char_id':1,"
			+ "'achievement_list':[" + achievements + "],'achievement_count':" + achievements.Split(',', StringSplitOptions.RemoveEmptyEntries).Length + "}";
	}

	static string Present(int id, string title, string name, string asset, int num, string date)
	{
		// Fields are spliced in without escaping, so a title or name holding a single quote would
		// break the JSON once Reply swaps the quotes.
		return "{'id':" + id + ",'title':'" + title + "','message':'m','item_name':'" + name + "','item_asset_name':'" + asset + "','item_num':" + num + ",'get_date':'" + date + "'}";
	}

	[Fact]
	public void EnterMenuInitsShopPostsLaunchLinkAndOpensMyPageWithBgm()
	{
		BootApp();
		// Set before Enter so the scene finds the launch link as it starts; its code value is
		// expected below as the posted code field.
		Platform.PlatformUtil.launchURL = "app://?code=ABC123";

		MenuControl menu = MenuScene.Enter();

		ShopObject shop = Service<ShopObject>();
		Assert.NotNull(shop);
		Assert.Contains("dia_0050", shop.ItemJson);
		Assert.Equal(UserConfig.html_base, shop.BaseUrl);
		// Server.Last returns the most recent request to that endpoint, and Form holds its posted
		// fields.
		Assert.Equal("ABC123", Server.Last("URL_Schemes/index").Form["code"]);
		Assert.Equal("PnlMyPage", menu.GetPnlActive().name);
		Assert.Equal("BGM_COMMON", SoundManager.self.bgmSrc.clip.name);

		// A launch link whose request fails still opens My page.
		Server.SetReply("URL_Schemes/index", "", 500);
		// The 500 reply replaces the earlier one, and launchURL is still set, so this second Enter
		// posts the link again and must still reach My page.
		Assert.Equal("PnlMyPage", MenuScene.Enter().GetPnlActive().name);
	}

	[Fact]
	public void MyPageShowsStatusBonusQuizMarkBadgeAndReportsAchievements()
	{
		BootApp();
		// The MyTop user_data (9, 8, 7) is overwritten by the login bonus reply, so the header
		// ends on 105 diamonds with the default 5 stars and 30 pieces.
		Server.SetReply("Mytops/get_data", Reply(1, MyTop(1, 12, "'ach_a','ach_b'"), 9, 8, 7));
		Server.SetReply("Loginbonus/login_bonus", Reply(1, "{'item_count':1,'item_list':[{'name':'1日目','item_name':'ダイヤ','item_asset_name':'d_001','item_desc':null,'item_num':5}]}", 105));
		// Counts the earlier reports so that only those made during this Enter are compared at the
		// end.
		int reported = Social.reportedProgress.Count;

		MenuScene.Enter();
		GameObject page = MenuControl.self.GetPnlActive();
		// Waits for the bonus request and the end of loading together, so the checks below see the
		// state after the bonus answer.
		Assert.True(RunUntil(() => Server.Last("Loginbonus/login_bonus") != null && PnlLoading.self.GetLoadEnd()));

		Assert.NotNull(Server.Last("Quizs/get_quiz_data"));
		Assert.Equal("105", Lbl(MenuScene.Header, "lblDiaNum").text);
		Assert.Equal("5", Lbl(MenuScene.Header, "lblStarNum").text);
		Assert.Equal("30", Lbl(MenuScene.Header, "lblPieceNum").text);
		Assert.True(Obj(page, "SprQuizEvent").activeSelf);
		// A present count of 12 shows as 9 with lbl_PresentItera turned on, the same cap the
		// paging tests expect when 10 presents remain.
		Assert.Equal("9", Lbl(page, "lbl_PresentNum").text);
		Assert.True(Lbl(page, "lbl_PresentItera").gameObject.activeSelf);
		// The bonus name and item are joined into one label: "1日目", a newline, then "ダイヤ", "×" and
		// the count 5.
		Assert.Equal("1日目\nダイヤ×5", CommonDialog.self.GetComponentsInChildren<WgtDialogGetItem>(true).Single().GetComponentInChildren<UILabel>().text);
		Assert.Equal("アイテムGET!", Lbl(CommonDialog.self.gameObject, "lblText").text.Trim());
		// One report per achievement id, in list order.
		Assert.Equal(new[] { "ach_a", "ach_b" }, Social.reportedProgress.Skip(reported).Select(p => p.Key));
	}

	/// <summary>
	/// SendMessage calls OnClick on every component of the object, the way NGUI delivers a tap to a
	/// UIButton.
	/// </summary>
	static void Click(GameObject root, string path) { Obj(root, path).SendMessage("OnClick"); }

	[Fact]
	public void NewPlayersMyPageShowsTutorialThenLoginBonusThenInformationInTurn()
	{
		BootApp();
		// The MYPAGE tutorial, the login bonus and the information page are queued on My page; the
		// info flag is set after Enter and is still honoured.
		MenuScene.Enter(false, AppConfig.TUTORIAL_ID.MYPAGE);
		AppConfig.myPage_Info = AppConfig.MYPAGE_INFO_ACTIVE.ACTIVE;
		GameObject tutorial = (GameObject)GetField(MenuControl.self, "obj_TutorialDialog");
		GameObject dialog = (GameObject)GetField(CommonDialog.self, "dialogWindow");

		Assert.True(RunUntil(() => tutorial.activeSelf));
		// While the tutorial is open, the bonus dialog stays hidden.
		Assert.False(dialog.activeSelf);
		tutorial.GetComponent<TutorialControl>().CloseTutorialDialog();
		Assert.True(RunUntil(() => dialog.activeSelf));
		Assert.Equal("ログインボーナス", Lbl(dialog, "lblTitle").text);
		// The information dialog waits until the bonus dialog is dismissed.
		Assert.False(MenuScene.InfoDialog.activeSelf);
		DialogOk();
		Assert.True(RunUntil(() => MenuScene.InfoDialog.activeSelf));
	}

	[Fact]
	public void FooterTabOpensItsPageHighlightsItAndIgnoresTheSameTab()
	{
		BootApp();
		// MusicList gets a page carrying only PageBaseControl, so the footer tab has an object to
		// open.
		MenuScene.SetPage("MusicList", go => go.AddComponent<PageBaseControl>());
		MenuScene.Enter();

		Click(MenuScene.Footer, "BtnKaraoke");
		Assert.True(RunUntil(() => MenuControl.self.GetPnlActive().name == "PnlMusicList"));
		GameObject page = MenuControl.self.GetPnlActive();

		Assert.True(Obj(MenuScene.Footer, "BtnKaraoke/FrontIcon").activeSelf);
		Assert.False(Obj(MenuScene.Footer, "BtnMypage/FrontIcon").activeSelf);
		// The selected tab's sprite has its depth set to 7.
		Assert.Equal(7, Obj(MenuScene.Footer, "BtnKaraoke").GetComponent<UISprite>().depth);
		Click(MenuScene.Footer, "BtnKaraoke");
		Frames(3);
		// Unity's bool conversion is false for a destroyed object, so this proves that the second
		// click on the same tab did not replace the page.
		Assert.True(page);
		Assert.Same(page, MenuControl.self.GetPnlActive());

		// A footer told its tab before its Start still draws its tabs before its first Update.
		FooterControl early = ((GameObject)UnityEngine.Object.Instantiate(MenuScene.Footer)).GetComponent<FooterControl>();
		// Called right after Instantiate, before the copy's Start has run.
		early.SetButtonName("BtnKaraoke");
		// Logged captures log output over the two frames; an exception there means the early call
		// left the footer unable to draw.
		Assert.DoesNotContain("Exception", Logged(() => Frames(2)));
	}

	/// <summary>Opens the global menu and waits for its account data.</summary>
	WgtGMenu OpenGMenu()
	{
		BootApp();
		MenuScene.Enter();
		WgtGMenu.self.Open();
		// loadOk is a private flag read by reflection; it turns true once the account answer has
		// been applied.
		Assert.True(RunUntil(() => (bool)GetField(WgtGMenu.self, "loadOk")));
		return WgtGMenu.self;
	}

	[Fact]
	public void GlobalMenuLoadsAccountDataAndOpensOneSubWindowAtATime()
	{
		WgtGMenu g = OpenGMenu();

		// The account data request is posted with type 2.
		Assert.Equal("2", Server.Last("Stores/getUserData").Form["type"]);
		Click(g.gameObject, "BtnUserData");
		GameObject user = Obj(g.gameObject, "WgtUserData");
		Assert.True(user.activeSelf);
		Assert.Equal("100001", Lbl(user, "lblUserID").text);
		Assert.Equal("0個", Lbl(user, "lblDiaBuy").text);
		Assert.Equal("100個", Lbl(user, "lblDiaFree").text);
		Click(g.gameObject, "BtnHelp");
		// Help is ignored while the user data window is open and works once that window is closed.
		Assert.False(Obj(g.gameObject, "WgtHelpWin").activeSelf);
		Click(user, "BtnClose");
		Click(g.gameObject, "BtnHelp");
		Assert.True(Obj(g.gameObject, "WgtHelpWin").activeSelf);
	}

	[Fact]
	public void SettingsSlidersSaveAndApplyAtOnceAndCloseRestoresOpeningValues()
	{
		WgtGMenu g = OpenGMenu();
		// Known BGM, SE and voice volumes are saved first, so the values restored on close must be
		// 0.8, 0.6 and 0.4.
		SoundManager.self.SaveSoundVol(0.8f, 0.6f, 0.4f);
		Click(g.gameObject, "BtnConfig");
		GameObject win = Obj(g.gameObject, "WgtSettingWin");

		// Setting UISlider.value fires its change callback, which saves the value and applies it
		// to the BGM source at once.
		Obj(win, "sldBGM").GetComponent<UISlider>().value = 0.25f;
		Obj(win, "sldVoice").GetComponent<UISlider>().value = 1f;

		Assert.Equal(0.25f, PlayerPrefs.GetFloat("SoundManager_bgm"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("SoundManager_voice"));
		Assert.Equal(0.25f, SoundManager.self.bgmSrc.volume);
		// Close puts back the volumes held when the window opened, in prefs and on the playing
		// source alike.
		Click(win, "BtnClose");
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("SoundManager_bgm"));
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("SoundManager_se"));
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("SoundManager_voice"));
		Assert.Equal(0.8f, SoundManager.self.bgmSrc.volume);
		Assert.False(win.activeSelf);
	}

	[Fact]
	public void HelpShowsTextsSupportMailCarriesIdsAndTransferCodeIsShownAndMailed()
	{
		WgtGMenu g = OpenGMenu();
		Click(g.gameObject, "BtnHelp");
		GameObject help = Obj(g.gameObject, "WgtHelpWin");
		Click(help, "BtnHelp10");
		GameObject text = Obj(g.gameObject, "WgtGMenuTextWin");

		Assert.Equal("ＦＡＱ", Obj(text, "lblTitle").GetComponent<UILabel>().text);
		Assert.Contains(text.GetComponentsInChildren<UILabel>(), l => l.text == "support@help-desk.example");
		// The text window's button opens a mail link, which Application.OpenedURLs records.
		text.SendMessage("OnClickButton");
		string mail = Application.OpenedURLs.Last();
		Assert.StartsWith("mailto:support@help-desk.example?subject=", mail);
		// The mail body is percent-escaped, so the expected line is escaped the same way before
		// the search; 100001 is the ID shown in the user data window.
		Assert.Contains(Uri.EscapeDataString("お客様のユーザーID：100001\n"), mail);
		Assert.Contains("INFO-0001", mail);

		Click(help, "BtnClose");
		Click(g.gameObject, "BtnCode");
		// The transfer code takes two steps: the first window's BtnCode opens the second window,
		// which shows the code.
		Click(Obj(g.gameObject, "WgtMenuCode1"), "BtnCode");
		GameObject code2 = Obj(g.gameObject, "WgtMenuCode2");
		Assert.True(code2.activeSelf);
		Assert.Contains(code2.GetComponentsInChildren<UILabel>(), l => l.text.Contains("ABCD1234EF"));
		Click(code2, "BtnCode");
		// Mailing the code leaves the recipient empty, unlike the support mail above.
		Assert.StartsWith("mailto:?subject=", Application.OpenedURLs.Last());
		Assert.Contains(Uri.EscapeDataString("引き継ぎコード：ABCD1234EF\n"), Application.OpenedURLs.Last());
	}

	[Fact]
	public void InformationPageOpensInWebViewWithDesignMarginsAndCloseRunsCallbackOnce()
	{
		// The web view margins depend on screen size; finally restores 640 x 1136 even when an
		// assert fails.
		Screen.SetResolution(750, 1334, true);
		try
		{
			BootApp();
			MenuControl menu = MenuScene.Enter();
			int calls = 0;

			menu.OpenInfoDialog(() => calls++);

			Assert.True(MenuScene.InfoDialog.activeSelf);
			WebViewObject view = GameObject.Find("WebViewObject").GetComponent<WebViewObject>();
			Assert.Equal((79, 224, 79, 135), view.Margins);
			Assert.True(RunUntil(() => view.LoadedUrls.Any(u => u.Contains("Informations/index"))));
			Click(MenuScene.InfoDialog, "BtnClose");
			Assert.False(MenuScene.InfoDialog.activeSelf);
			// Calling the close handler again after the button close must not rerun the callback,
			// so calls stays at 1.
			menu.OnClick_CloseInfoDialog();
			Assert.Equal(1, calls);
		}
		finally { Screen.SetResolution(640, 1136, true); }
	}

	/// <summary>Enters the menu, waits until My page is done and closes its login bonus dialog.</summary>
	GameObject EnterMyPage()
	{
		BootApp();
		MenuScene.Enter();
		// An empty bonus item label means the dialog has not been filled yet, so the test waits
		// for text.
		Assert.True(RunUntil(() => PnlLoading.self.GetLoadEnd() && CommonDialog.self.GetComponentInChildren<WgtDialogGetItem>().GetComponentInChildren<UILabel>().text != ""));
		DialogOk();
		return MenuControl.self.GetPnlActive();
	}

	/// <summary>Enters the menu and opens the present box from My page; returns the box once its list is shown.</summary>
	GameObject OpenPresentBox()
	{
		GameObject page = EnterMyPage();
		Click(page, "BtnPresentBox");
		// GetLoadEnd turns true once the list is drawn; waiting on the request alone could check
		// the rows too early.
		Assert.True(RunUntil(() => Server.Last("Presents/present_list") != null && page.GetComponentInChildren<PnlPresentBoxControl>().GetLoadEnd()));
		return page.GetComponentInChildren<PnlPresentBoxControl>().gameObject;
	}

	/// <summary>
	/// GetComponentsInChildren without true skips inactive rows, so only shown rows count.
	/// </summary>
	static wgtPresentHolder[] Rows(GameObject box) { return box.GetComponentsInChildren<wgtPresentHolder>(); }

	/// <summary>
	/// Presses OK on the one-button row, so the dialog must be showing a one-button message.
	/// </summary>
	static void DialogOk() { Click(CommonDialog.self.gameObject, "DialogWindow/WgtOneButton/BtnOk"); }

	static string DialogText() { return Lbl(CommonDialog.self.gameObject, "lblText").text; }

	[Fact]
	public void PresentBoxListsRowsAndClaimingOneShowsItemAndUpdatesCountAndBadge()
	{
		GameObject box = OpenPresentBox();
		GameObject page = MenuControl.self.GetPnlActive();

		// The first page is requested with no offset field.
		Assert.False(Server.Last("Presents/present_list").Form.ContainsKey("offset"));
		wgtPresentHolder[] rows = Rows(box);
		Assert.Equal(3, rows.Length);
		Assert.Equal("ログインボーナス", Lbl(rows[0].gameObject, "lblTitle").text);
		Assert.Equal("メンテナンスのお詫びです。", Lbl(rows[1].gameObject, "lblContent").text);
		Assert.Equal(new[] { "30分前", "1日前", "1ヶ月前" }, rows.Select(r => Lbl(r.gameObject, "lblTime").text));
		// The label reads current page over total pages.
		Assert.Equal("1/1", Lbl(box, "lbl_PageNateLabel").text);

		// Replacing the list reply before the claim makes the refresh after it return all_count 2.
		Server.SetReply("Presents/present_list", Reply(1, "{'all_count':2,'item_list':[]}", 105));
		Click(rows[0].gameObject, "BtnGet");
		var claim = RunUntilRequest("Presents/get_present");
		// A single claim from row 0 posts a, p and i as 0, 1 and 3; the claim of a whole page
		// below posts 1, 1 and 0.
		Assert.Equal(("0", "1", "3"), (claim.Form["a"], claim.Form["p"], claim.Form["i"]));
		Assert.True(RunUntil(() => DialogText().Contains("アイテムGet!")));
		Assert.Equal("ログインボーナス\nダイヤ×5", CommonDialog.self.GetComponentInChildren<WgtDialogGetItem>().GetComponentInChildren<UILabel>().text);
		DialogOk();
		// Closing the result dialog sends a second list request, and its all_count of 2 becomes
		// the badge.
		Assert.True(RunUntil(() => Server.RequestsTo("Presents/present_list").Count == 2));
		Assert.Equal("2", Lbl(page, "lbl_PresentNum").text);
	}

	[Fact]
	public void PresentBoxPageClaimMergesItemsByAsset()
	{
		// Two ピース presents share asset i_00001 (counts 2 and 3), and a third present has its own
		// asset.
		Server.SetReply("Presents/present_list", Reply(1, "{'all_count':3,'item_list':[" + Present(3, "a", "ピース", "i_00001", 2, "2016-01-15 11:59:30") + ","
			+ Present(2, "b", "ピース", "i_00001", 3, "2016-01-15 11:00:00") + "," + Present(1, "c", "朝", "c_01001_0", 1, "2016-01-15 11:00:00") + "]}"));
		GameObject box = OpenPresentBox();

		Click(box, "BtnAll");
		var claim = RunUntilRequest("Presents/get_present");
		Assert.Equal(("1", "1", "0"), (claim.Form["a"], claim.Form["p"], claim.Form["i"]));
		Assert.True(RunUntil(() => DialogText().Contains("アイテムGet!") && CommonDialog.self.GetComponentsInChildren<UILabel>().All(l => l.text != "")));
		// Items with the same asset merge into one line with a summed count, 2 + 3 = 5; the other
		// item's name is shown in 「」.
		Assert.Equal(new[] { "一括受け取り\nピース×5", "一括受け取り\n「朝」×1" },
			CommonDialog.self.GetComponentsInChildren<WgtDialogGetItem>().Select(w => w.GetComponentInChildren<UILabel>().text));
		DialogOk();
		Frames(2);
		// Once the page is claimed and the dialog closed, the box is destroyed and the My page
		// present button hides.
		Assert.False(box);
		Assert.False(Obj(MenuControl.self.GetPnlActive(), "BtnPresentBox").activeSelf);
	}

	[Fact]
	public void PresentListCodeTwoShowsNothingToReceiveAndClosesTheBox()
	{
		// Response code 2 on the list means nothing is left to receive.
		Server.SetReply("Presents/present_list", Reply(2, "{}"));
		GameObject box = OpenPresentBox();

		Assert.Contains("受け取れるアイテムがありません", DialogText());
		DialogOk();
		Frames(1);
		Assert.False(box);
	}

	[Fact]
	public void PresentClaimAnswerCodesAreReadFromTheClaimReply()
	{
		GameObject box = OpenPresentBox();
		// Waiting for the short spinner's cover to hide first keeps the opening load from being
		// taken for the claim's.
		GameObject spinner = (GameObject)GetField(PnlLoadingShort.self, "alphaObg");
		Assert.True(RunUntil(() => !spinner.activeSelf));
		// Code 3 on a claim shows the already-received message; code 2 further down sends the app
		// to the Error scene.
		Server.SetReply("Presents/get_present", Reply(3, "{}"));

		Click(Rows(box)[1].gameObject, "BtnGet");
		Assert.True(RunUntil(() => DialogText().Length > 0));
		Assert.Contains("このアイテムはすでに受け取っています", DialogText());
		// The claim's spinner ends before the dialog, as it does for a received item.
		Assert.True(RunUntil(() => !spinner.activeSelf, 3f));
		DialogOk();
		// Dismissing the message reloads the list, which makes the second list request.
		Assert.True(RunUntil(() => box.GetComponent<PnlPresentBoxControl>().GetLoadEnd() && Server.RequestsTo("Presents/present_list").Count == 2));

		Server.SetReply("Presents/get_present", Reply(2, "{}"));
		Click(Rows(box)[1].gameObject, "BtnGet");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Error"));
	}

	[Fact]
	public void DiamondPurchaseListsShopItemsAndUnpaidBuyLeavesBalance()
	{
		EnterMyPage();

		DiaPurchaseDialog.self.OpenDiaPurchaseDialog();
		// Three shop items give three rows; the window height is 220 plus 153 per row, so 679
		// here.
		Assert.True(RunUntil(() => DiaPurchaseDialog.self.GetComponentsInChildren<WgtDiaPurchase>().Length == 3));
		GameObject dlg = DiaPurchaseDialog.self.gameObject;
		Assert.Equal("所持数：100", Lbl(dlg, "lblPlayerDiaNum").text);
		WgtDiaPurchase[] rows = dlg.GetComponentsInChildren<WgtDiaPurchase>();
		// The row text carries NGUI colour markup, [232323] to open and [-] to close.
		Assert.Equal("[232323]ダイヤ100個[-]", Lbl(rows[2].gameObject, "lblItemNum").text);
		Assert.Equal("￥1,200", Lbl(rows[2].gameObject, "lblPriceNum").text);
		Assert.Equal("お得", Lbl(rows[2].gameObject, "lblItemDesc").text);
		Assert.Equal(220 + 3 * 153, Obj(dlg, "SprWindow").GetComponent<UISprite>().height);

		// One status request is still sent, but its 200 diamonds must not show, because the
		// purchase was never paid.
		Server.SetReply("Users/status", Reply(1, "{}", 200));
		Click(rows[1].gameObject, "BtnPurchase");
		Frames(5);

		// Tapping row 1 asks the shop for dia_0050 only.
		Assert.Equal(new[] { "dia_0050" }, Service<ShopObject>().BuyRequests);
		Assert.Equal(0, ShopInfo.active);
		Assert.Single(Server.RequestsTo("Users/status"));
		Assert.Equal("所持数：100", Lbl(dlg, "lblPlayerDiaNum").text);
		Assert.Equal("100", Lbl(MenuScene.Header, "lblDiaNum").text);
		// The shared button lock must not stay held after the unpaid buy.
		Assert.False(BtnManager.self.GetUsedBtn());
	}

	[Fact]
	public void ShopPageShowsBackNumbersPerCharacterAndGoesBackToMyPage()
	{
		BootApp();
		// MenuScene.Shop builds the page for the Shop key; opening it hides the footer background.
		MenuScene.SetPage("Shop", MenuScene.Shop);
		MenuScene.Enter();
		GameObject shop = MenuScene.Open("Shop");
		Assert.False(MenuScene.FooterBg.activeSelf);

		Click(shop, "BtnBackNumber_H");
		Frames(2);
		Assert.Equal("バックナンバー：なっちゃん", Lbl(shop, "lblBackNumberCharName").text);
		WgtShopCardInfo[] cards = shop.GetComponentsInChildren<WgtShopCardInfo>();
		Assert.Equal(5, cards.Length);
		Assert.Equal("Card Id:4", Lbl(cards[4].gameObject, "lblCardName").text);
		// Card 1 is listed without a buy button.
		Assert.False(Obj(cards[1].gameObject, "BtnBuy").activeSelf);
		Assert.True(Obj(shop, "WgtBackNumberPage").activeSelf);

		Click(shop, "BtnBack");
		Assert.True(RunUntil(() => MenuControl.self.GetPnlActive().name == "PnlMyPage"));
	}

	[Fact]
	public void DebugItemCommandPostsSetItemAndRefreshesHeader()
	{
		EnterMyPage();
		Server.SetReply("Develops/set_item", Reply(1, "{}", 200));

		Click(MenuScene.DebugObj, "DebugPanel/DebugMenu/DiaUp");
		var req = RunUntilRequest("Develops/set_item");

		// DiaUp posts set_item with i 0, c 2 and n 100; the 200-diamond reply then shows in the
		// header.
		Assert.Equal(("0", "2", "100"), (req.Form["i"], req.Form["c"], req.Form["n"]));
		Assert.True(RunUntil(() => DialogText().Contains("ダイヤを100個増やしました")));
		Assert.Equal("200", Lbl(MenuScene.Header, "lblDiaNum").text);
		DialogOk();

		Click(MenuScene.DebugObj, "DebugPanel/DebugMenu/RhythmMode");
		Frames(1);
		Click(MenuScene.DebugObj, "DebugPanel/DebugMenu/RhythmMode");
		Frames(1);
		// Two presses of RhythmMode step the debug game mode on to the 50000 debug mode.
		Assert.Equal(AppConfig.RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL_DEBUG_50000, AppConfig.debug_GameMode);
	}

	// ---- rules ----

	[Theory]
	[InlineData("app://?a=1?b=2", "/URL_Schemes/index", "", "a,b")]
	[InlineData("app://serial/code?c=9&d&e=1=2", "/URL_Schemes/index/serial/code", "c", "d,e")]
	public void LaunchLinkAppendsItsPathAndSendsOnlyKeyValuePairsOfASingleQuery(string link, string path, string sent, string dropped)
	{
		// In case one, the second ? stays inside the only query, so neither a nor b is sent; in
		// case two, serial/code is appended, c=9 is sent, and d (no value) and e=1=2 (two '=') are
		// dropped.
		BootApp();
		Platform.PlatformUtil.launchURL = link;

		MenuControl menu = MenuScene.Enter(false);

		// RunUntilRequest steps frames until the endpoint is called and returns that request.
		var req = RunUntilRequest("URL_Schemes/index");
		Assert.EndsWith(path, req.FullPath);
		// An empty sent string splits to nothing, so case one checks only the dropped keys.
		Assert.All(sent.Split(',', StringSplitOptions.RemoveEmptyEntries), k => Assert.True(req.Form.ContainsKey(k)));
		Assert.All(dropped.Split(','), k => Assert.False(req.Form.ContainsKey(k)));
	}

	[Fact]
	public void PresentAgeLabelCountsSecondsToYears()
	{
		DateTime now = new DateTime(2016, 1, 15, 12, 0, 0);
		// Negative ages show 0 seconds, 59.5 minutes truncates to 59, 29.9 days is still days, and
		// 45, 364 and 800 days show 1 month, 12 months and 2 years.
		var cases = new (TimeSpan age, string label)[] {
			(TimeSpan.FromSeconds(-5), "0秒前"), (TimeSpan.FromSeconds(30), "30秒前"), (TimeSpan.FromMinutes(59.5), "59分前"),
			(TimeSpan.FromHours(5), "5時間前"), (TimeSpan.FromDays(29.9), "29日前"), (TimeSpan.FromDays(45), "1ヶ月前"),
			(TimeSpan.FromDays(364), "12ヶ月前"), (TimeSpan.FromDays(800), "2年前") };
		foreach (var c in cases)
		{
			var data = new PresentBoxData();
			// The get date and now are passed separately, so here the label depends only on their
			// difference.
			data.SetBoxData(0, "t", "m", "n", "a", 1, 1, now - c.age, now);
			Assert.Equal(c.label, data.GetCalcTime());
		}
	}

	static string ListReply(int all, int count, int firstId)
	{
		// Ids count down from firstId: ListReply(11, 10, 11) gives ids 11 to 2 titled t11 to t2,
		// and ListReply(11, 1, 1) gives the single id 1 titled t1.
		var items = Enumerable.Range(0, count).Select(i => Present(firstId - i, "t" + (firstId - i), "ピース", "i_00001", 1, "2016-01-15 11:00:00"));
		// all_count is set apart from the rows, so a reply can report 11 in total while carrying
		// only 10 rows.
		return Reply(1, "{'all_count':" + all + ",'item_list':[" + string.Join(",", items) + "]}");
	}

	[Fact]
	public void PresentPagingFetchesByOffsetCachesPagesAndStepsBackWhenTheLastPageEmpties()
	{
		// 11 presents make two pages, and the left button is disabled on the first.
		Server.SetReply("Presents/present_list", ListReply(11, 10, 11));
		GameObject box = OpenPresentBox();
		Assert.Equal("1/2", Lbl(box, "lbl_PageNateLabel").text);
		Assert.False(Obj(box, "BtnLeft").GetComponent<UIButton>().enabled);

		Server.SetReply("Presents/present_list", ListReply(11, 1, 1));
		Click(box, "BtnRight");
		Assert.True(RunUntil(() => Lbl(box, "lbl_PageNateLabel").text == "2/2"));
		// The offset sent is the page index, 1 for the second page, not an item count.
		Assert.Equal("1", Server.Last("Presents/present_list").Form["offset"]);
		Assert.False(Obj(box, "BtnRight").GetComponent<UIButton>().enabled);
		Assert.Equal("t1", Lbl(Rows(box)[0].gameObject, "lblTitle").text);
		Assert.Single(Rows(box));
		Click(box, "BtnLeft");
		Assert.True(RunUntil(() => Lbl(box, "lbl_PageNateLabel").text == "1/2" && box.GetComponent<PnlPresentBoxControl>().GetLoadEnd()));
		// Going back to page 1 sends no new request, so the cached page is shown and the total
		// stays at two.
		Assert.Equal(2, Server.RequestsTo("Presents/present_list").Count);

		Click(box, "BtnRight");
		Assert.True(RunUntil(() => Lbl(box, "lbl_PageNateLabel").text == "2/2" && box.GetComponent<PnlPresentBoxControl>().GetLoadEnd()));
		// After the only item on page 2 is claimed, the total falls to 10 and one page is left.
		Server.SetReply("Presents/present_list", ListReply(10, 10, 11));
		Click(Rows(box)[0].gameObject, "BtnGet");
		Assert.True(RunUntil(() => DialogText().Contains("アイテムGet!")));
		DialogOk();
		Assert.True(RunUntil(() => Lbl(box, "lbl_PageNateLabel").text == "1/1"));
		// The box steps back to 1/1 and fetches page 1 again without an offset, while the badge
		// shows 9.
		Assert.False(Server.Last("Presents/present_list").Form.ContainsKey("offset"));
		Assert.Equal("9", Lbl(MenuControl.self.GetPnlActive(), "lbl_PresentNum").text);
	}

	[Fact]
	public void PresentPageClaimOnAShortLastPageRemovesOnlyThatPagesItems()
	{
		// 13 presents split into 10 on page 1 and 3 on page 2.
		Server.SetReply("Presents/present_list", ListReply(13, 10, 13));
		GameObject box = OpenPresentBox();
		Server.SetReply("Presents/present_list", ListReply(13, 3, 3));
		Click(box, "BtnRight");
		Assert.True(RunUntil(() => Lbl(box, "lbl_PageNateLabel").text == "2/2" && box.GetComponent<PnlPresentBoxControl>().GetLoadEnd()));

		Server.SetReply("Presents/present_list", ListReply(10, 10, 13));
		// Claiming the whole of page 2 takes 13 down to 10, so the box returns to a single page.
		Click(box, "BtnAll");
		Assert.True(RunUntil(() => DialogText().Contains("アイテムGet!")));
		DialogOk();
		Assert.True(RunUntil(() => Lbl(box, "lbl_PageNateLabel").text == "1/1"));
		// Ten left: the badge shows 9 and the "more" mark.
		Assert.Equal("9", Lbl(MenuControl.self.GetPnlActive(), "lbl_PresentNum").text);
	}
}
