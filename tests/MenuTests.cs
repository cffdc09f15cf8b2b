using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Issue 7: the Menu scene (header, footer, my page, global menu and settings), present box, diamond purchase, shop page.</summary>
public class MenuTests : AppTest
{
	static UILabel Lbl(GameObject root, string name) { return root.GetComponentsInChildren<UILabel>(true).First(l => l.name == name); }

	static GameObject Obj(GameObject root, string path) { return root.transform.Find(path).gameObject; }

	[Fact]
	public void EnterMenuInitsShopPostsLaunchLinkAndOpensMyPageWithBgm()
	{
		BootApp();
		Platform.PlatformUtil.launchURL = "app://?code=ABC123&bad&x=1=2&n=5";

		MenuControl menu = MenuScene.Enter();

		ShopObject shop = Service<ShopObject>();
		Assert.NotNull(shop);
		Assert.Contains("dia_0050", shop.ItemJson);
		Assert.Equal(UserConfig.html_base, shop.BaseUrl);
		var link = Server.Last("URL_Schemes/index");
		Assert.Equal("ABC123", link.Form["code"]);
		Assert.Equal("5", link.Form["n"]);
		Assert.False(link.Form.ContainsKey("bad") || link.Form.ContainsKey("x"));
		Assert.Equal("PnlMyPage", menu.GetPnlActive().name);
		Assert.Equal("BGM_COMMON", SoundManager.self.bgmSrc.clip.name);
	}

	[Fact]
	public void MyPageShowsStatusBonusQuizMarkBadgeAndReportsAchievements()
	{
		BootApp();
		Server.SetReply("Mytops/get_data", "{\"response_code\":1,\"data\":{\"is_login\":1,\"present_count\":12,\"unread_count\":0,\"asset_name\":\"t_001\",\"mypage_char_id\":1,"
			+ "\"achievement_list\":[\"ach_a\",\"ach_b\"],\"achievement_count\":2},\"user_data\":{\"piece\":7,\"star\":8,\"diamond\":9,\"ndate\":\"2016-01-15 12:00:00\"}}");
		Server.SetReply("Loginbonus/login_bonus", "{\"response_code\":1,\"data\":{\"item_count\":1,\"item_list\":[{\"name\":\"1日目\",\"item_name\":\"ダイヤ\",\"item_asset_name\":\"d_001\",\"item_desc\":null,\"item_num\":5}]},"
			+ "\"user_data\":{\"piece\":30,\"star\":5,\"diamond\":105,\"ndate\":\"2016-01-15 12:00:00\"}}");
		int reported = Social.reportedProgress.Count;

		MenuScene.Enter();
		GameObject page = MenuControl.self.GetPnlActive();
		Assert.True(RunUntil(() => Server.Last("Loginbonus/login_bonus") != null && PnlLoading.self.GetLoadEnd()));

		Assert.NotNull(Server.Last("Quizs/get_quiz_data"));
		Assert.Equal("105", Lbl(MenuScene.Header, "LblDiaNum").text);
		Assert.Equal("5", Lbl(MenuScene.Header, "LblStarNum").text);
		Assert.Equal("30", Lbl(MenuScene.Header, "LblPieceNum").text);
		Assert.True(Obj(page, "SprQuizEvent").activeSelf);
		Assert.Equal("9", Lbl(page, "LblPresentNum").text);
		Assert.True(Lbl(page, "LblPresentItera").gameObject.activeSelf);
		Assert.Equal("1日目\nダイヤ×5", CommonDialog.self.GetComponentsInChildren<WgtDialogGetItem>(true).Single().GetComponentInChildren<UILabel>().text);
		Assert.Equal("アイテムGET!", Lbl(CommonDialog.self.gameObject, "LblText").text.Trim());
		Assert.Equal(new[] { "ach_a", "ach_b" }, Social.reportedProgress.Skip(reported).Select(p => p.Key));
	}
}
