/*
 * Drives the roulette and piece pages through the booted app and a stubbed game server, checking
 * private fields read by reflection. Open boots the app, sets which page the Menu scene shows
 * first and returns that page's control. OpenRoulette and OpenPieces then wait until the server
 * replies have reached the screen. Tests that need other server data edit a stored reply file with
 * string or regex replacement and register it with Server.SetReply before opening the page, so the
 * first request already gets it. Helpers such as Wheel, Ring, Card and Slots look up their
 * components again on every call, so they return the current objects even after a card is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The roulette and pieces: the footer's Roulette and Piece pages, opened by MenuControl.</summary>
public class RoulettePieceTests : AppTest
{
	/// <summary>Boots, enters the Menu scene with the page as its first page, and returns the page once it is open.</summary>
	T Open<T>(string page) where T : PageBaseControl
	{
		BootApp();
		// Any page name other than "Roulette" gets the piece page setup.
		if (page == "Roulette") RoulettePieceScene.UseRoulettePage();
		else RoulettePieceScene.UsePiecePage();
		// gotoPageName is set before Enter so that the Menu scene opens on this page rather than
		// its default.
		AppConfig.gotoPageName = page;
		// GetPnlActive gives the panel that Enter opened, and GetComponent<T> returns null if that
		// panel is not a T.
		return MenuScene.Enter(true, AppConfig.TUTORIAL_ID.ROULETTE, AppConfig.TUTORIAL_ID.PIECE).GetPnlActive().GetComponent<T>();
	}

	/// <summary>
	/// Reads a private field by name and casts it, so a wrong T fails here with an
	/// InvalidCastException.
	/// </summary>
	static T F<T>(object o, string field) { return (T)GetField(o, field); }

	/// <summary>
	/// Loads the stored reply for an endpoint path. For example, "Gachas/get_gacha_data" reads
	/// Gachas/get_gacha_data.json from the replies directory, and tests edit the result before
	/// passing it to SetReply.
	/// </summary>
	string Reply(string path) { return System.IO.File.ReadAllText(System.IO.Path.Combine(Server.RepliesDirectory, path + ".json")); }

	// ---------------------------------------------------------------- roulette

	PnlRouletteControl roulette;
	/// <summary>
	/// Index 0 is the standard wheel and index 1 the other one, as their rate sprite prefixes
	/// "normal" and "11times" show.
	/// </summary>
	WgtRoulleteControl Wheel(int i) { return F<GameObject[]>(roulette, "wgtRouletteControl")[i].GetComponent<WgtRoulleteControl>(); }

	void OpenRoulette()
	{
		roulette = Open<PnlRouletteControl>("Roulette");
		// The wait ends when the gacha data request has been made and the cost label is no longer
		// empty, which shows the reply has reached the page. The five frames that follow give the
		// page time to settle before the assertions.
		Assert.True(RunUntil(() => Server.Last("Gachas/get_gacha_data") != null && F<UILabel>(roulette, "lblUseDiaNum_Normal").text != ""), "no wheels");
		Frames(5);
	}

	[Fact]
	public void RouletteShowsBothWheelsFromItsData()
	{
		OpenRoulette();

		// The single-spin and ten-spin costs both come from the stored get_gacha_data reply.
		Assert.Equal("5", F<UILabel>(roulette, "lblUseDiaNum_Normal").text);
		Assert.Equal("50", F<UILabel>(roulette, "lblUseDiaNum_Ten").text);
		Assert.Equal("ルーレットイベント", F<UILabel>(roulette, "lblEventName_Normal").text);
		Assert.True(F<GameObject>(roulette, "wgtEventInfo_Normal").activeSelf);
		for (int w = 0; w < 2; w++)
		{
			UISprite[] items = F<UISprite[]>(Wheel(w), "sprItemPanel");
			UISprite[] rates = F<UISprite[]>(Wheel(w), "sprRatePanel");
			SprItemCover[] covers = F<SprItemCover[]>(Wheel(w), "sprItemCover");
			// Both wheels use the same eight rate panels and differ only in prefix. For example,
			// panel 3 of wheel 1 is "11times_3_01".
			Assert.Equal(new[] { "_1_01", "_2_01", "_1_01", "_3_01", "_1_01", "_2_01", "_1_01", "_5_01" }.Select(s => (w == 0 ? "normal" : "11times") + s), rates.Select(r => r.spriteName));
			Assert.Equal("item_diamond", items[1].spriteName);
			Assert.Equal("item_rcard_n", items[3].spriteName);
			Assert.Equal("item_rcard_m", items[6].spriteName);
			// In the stored data, panel 6 is the only covered item on each wheel.
			Assert.Equal(new[] { false, false, false, false, false, false, true, false }, covers.Select(c => c.gameObject.activeSelf));
			Assert.False(Wheel(w).GetSpecialMode());
		}
	}

	/// <summary>
	/// Element 0 of the wheel's rolette array is the outer ring and element 1 the inner ring, as
	/// their stop-angle offsets of 155 and 50 show.
	/// </summary>
	static object Ring(WgtRoulleteControl w, int i) { return F<Array>(w, "rolette").GetValue(i); }
	/// <summary>
	/// The phase is compared by the enum value's name, so the tests never use the enum type
	/// directly.
	/// </summary>
	static string Phase(WgtRoulleteControl w) { return GetField(w, "roulettePhase").ToString(); }

	/// <summary>Spins the standard wheel and runs until both rings have stopped.</summary>
	void SpinNormal()
	{
		roulette.OnClick_Normal_RouletteStart();
		// The phase reaches RESULT only after both rings have braked to a stop, which is why the
		// timeout is generous.
		Assert.True(RunUntil(() => Phase(Wheel(0)) == "RESULT", 60f), "the wheel did not stop");
	}

	static CommonDialog Dialog { get { return CommonDialog.self; } }
	static string DialogText(string field) { return F<UILabel>(Dialog, field).text; }

	/// <summary>Runs until the result dialog is open with its prize row filled in.</summary>
	static void WaitForResult()
	{
		// The dialog title appears before the prize row is filled in, so the row label needs a
		// second wait.
		Assert.True(RunUntil(() => DialogText("lblTitle") == "ルーレット結果", 10f));
		WgtDialogGetItem row = F<UIGrid>(Dialog, "gridDialog").GetComponentInChildren<WgtDialogGetItem>();
		// The expected label is the prize from the stored exec_gacha reply: four pieces.
		Assert.True(RunUntil(() => F<UILabel>(row, "lblText").text == "ピースx4"));
	}

	[Fact]
	public void SpinPostsTheWheelIdAndStopsOnThePrizeTheAnswerNames()
	{
		OpenRoulette();
		roulette.OnClick_Normal_RouletteStart();

		// Id 1 is the standard wheel's id from the gacha data reply.
		Assert.Equal("1", RunUntilRequest("Gachas/exec_gacha").Form["id"]);
		WgtRoulleteControl w = Wheel(0);
		Assert.True(RunUntil(() => Phase(w) == "OUT_ROLL"));
		// item_id 2 on the outer ring (2*45+155), rate_id 1 on the inner (1*45+50); the hit marks point at them.
		Assert.Equal(245f, (float)GetField(Ring(w, 0), "stopAngle"));
		// Inner ring: rate_id 1 gives 1*45+50 = 95. The outer ring follows the same pattern:
		// 2*45+155 = 245.
		Assert.Equal(95f, (float)GetField(Ring(w, 1), "stopAngle"));
		GameObject[] hits = F<GameObject[]>(w, "hitEffect");
		// The hit marks are already placed while the rings are still rolling out, before either
		// ring stops.
		Assert.Equal(270f, hits[0].transform.localEulerAngles.z, 2);
		Assert.Equal(315f, hits[1].transform.localEulerAngles.z, 2);
		GameObject[] rings = F<GameObject[]>(w, "wgtRoulette");
		Assert.True(RunUntil(() => (bool)GetField(Ring(w, 0), "rollStop"), 30f));
		// When rollStop turns true, each ring is within 5 degrees of its stop angle (245 outer, 95
		// inner). Braking then carries it on to the final rest position.
		Assert.InRange(rings[0].transform.localEulerAngles.z, 240f, 250f);
		Assert.True(RunUntil(() => (bool)GetField(Ring(w, 1), "rollStop"), 30f));
		Assert.InRange(rings[1].transform.localEulerAngles.z, 90f, 100f);
		Assert.True(RunUntil(() => Phase(w) == "RESULT", 30f));
		// Braking from the stop angle, each ring comes to rest on its prize's segment (id*45).
		Assert.InRange(rings[0].transform.localEulerAngles.z, 80f, 100f);
		Assert.InRange(rings[1].transform.localEulerAngles.z, 35f, 55f);
		// The next roulette is fetched only after the result dialog is confirmed, so no request
		// has been made yet.
		Assert.Null(Server.Last("Gachas/get_next_gacha_data"));
	}

	[Fact]
	public void ResultOkBringsTheNextRouletteBehindTheCurtainWhoseSpecialTimeEndsAndBothResultsPlayTheNormalSound()
	{
		// The roulette after the spin is special for one second.
		Server.SetReply("Gachas/get_next_gacha_data", Reply("Gachas/get_next_gacha_data").Replace("2016-01-15 12:05:00", "2016-01-15 12:00:01"));
		OpenRoulette();
		// seDic_ maps clip names to the clips the page plays. The result sounds are told apart by
		// name: s_073 is expected here and s_075 must not appear.
		var se = (Dictionary<string, AudioClip>)GetField(roulette, "seDic_");
		AudioSource seSrc = F<AudioSource>(Service<SoundManager>(), "seSrc");
		// Clears the one-shot log after checking it, so the sounds of the second spin are judged
		// on their own.
		void NormalResultSound()
		{
			WaitForResult();
			Assert.Contains(se["s_073"], seSrc.oneShotLog);
			Assert.DoesNotContain(se["s_075"], seSrc.oneShotLog);
			seSrc.oneShotLog.Clear();
		}
		SpinNormal();
		NormalResultSound();
		Assert.EndsWith("アイテムGET!", DialogText("lblText"));
		GameObject curtain = F<GameObject>(PnlCurtainManager.self, "curtainObj");
		// Pressing OK starts the curtain, and the next roulette is fetched while the curtain is
		// playing.
		Dialog.OnClickOk();
		Assert.True(PnlCurtainManager.self.GetPlayCurtain());
		Assert.True(RunUntil(() => Server.Last("Gachas/get_next_gacha_data") != null));
		// A curtain height of 80 or lower at the moment of the request shows that the curtain had
		// already come down.
		Assert.True(curtain.transform.localPosition.y <= 80f, "the curtain was not down before the next roulette");
		Assert.True(RunUntil(() => !PnlCurtainManager.self.GetPlayCurtain()));
		Assert.False(Wheel(0).GetPlayRoulette());
		// The next roulette of the spun wheel is a special one (its reply has a time): frame, counter and label.
		Assert.True(Wheel(0).GetSpecialMode());
		Assert.False(Wheel(1).GetSpecialMode());
		Assert.Equal("normal_l_02", F<GameObject[]>(Wheel(0), "sprRouletteBoard")[0].GetComponent<UISprite>().spriteName);
		Assert.True(F<UILabel[]>(roulette, "lblSellTime")[0].gameObject.activeSelf);
		// Once the curtain lifts, buttons are usable again.
		Assert.False(BtnManager.self.GetUsedBtn());
		// Clearing the log means the later wait can only be met by a get_gacha_data request made
		// after the special period.
		Server.ClearRequests();

		// Sleeps 2.1 seconds of real time, which is longer than the one-second special period. The
		// page then reloads the gacha data behind the curtain and returns the wheel to its normal
		// board.
		System.Threading.Thread.Sleep(2100);
		Assert.True(RunUntil(() => Server.Last("Gachas/get_gacha_data") != null && !PnlCurtainManager.self.GetPlayCurtain()));
		Assert.False(Wheel(0).GetSpecialMode());
		Assert.False(F<UILabel[]>(roulette, "lblSellTime")[0].gameObject.activeSelf);
		Assert.Equal("normal_l_01", F<GameObject[]>(Wheel(0), "sprRouletteBoard")[0].GetComponent<UISprite>().spriteName);

		SpinNormal();
		NormalResultSound();
	}

	[Fact]
	public void NextRouletteWithoutAnEventStillComesBehindTheCurtain()
	{
		// Removes the whole "event" object and its trailing comma. The pattern [^}]* only matches
		// while that object contains no nested braces.
		Server.SetReply("Gachas/get_next_gacha_data", System.Text.RegularExpressions.Regex.Replace(Reply("Gachas/get_next_gacha_data"), "\"event\":{[^}]*},", ""));
		OpenRoulette();
		SpinNormal();
		WaitForResult();
		Dialog.OnClickOk();

		Assert.True(RunUntil(() => Server.Last("Gachas/get_next_gacha_data") != null));
		Assert.True(RunUntil(() => !PnlCurtainManager.self.GetPlayCurtain()));
		Assert.False(Wheel(0).GetPlayRoulette());
		Assert.False(BtnManager.self.GetUsedBtn());
	}

	[Fact]
	public void TooFewDiamondsOpensThePurchaseDialogInsteadOfSpinning()
	{
		string data = Reply("Gachas/get_gacha_data");
		// Four diamonds is less than the single-spin cost of 5.
		Server.SetReply("Gachas/get_gacha_data", data.Replace("\"diamond\":100", "\"diamond\":4"));
		OpenRoulette();

		roulette.OnClick_Normal_RouletteStart();

		Assert.True(F<UISprite>(DiaPurchaseDialog.self, "sprWindow").gameObject.activeSelf);
		// The purchase dialog requests Users/status. The 30 frames after that show that no
		// exec_gacha request is sent.
		RunUntilRequest("Users/status");
		Frames(30);
		Assert.Null(Server.Last("Gachas/exec_gacha"));
		Assert.False(Wheel(0).GetPlayRoulette());
	}

	// ---------------------------------------------------------------- roulette rules

	[Fact]
	public void StopAngleIsTheIdTimes45PlusTheRingOffsetBelow360()
	{
		OpenRoulette();
		WgtRoulleteControl w = Wheel(1);
		// Each tuple is (item id, rate id, expected outer angle, expected inner angle). Outer is
		// item*45+155 wrapped below 360, so 5 gives 380-360 = 20. Inner is rate*45+50, so 7 gives
		// 365-360 = 5.
		foreach (var (item, rate, outer, inner) in new[] { (0, 0, 155f, 50f), (4, 6, 335f, 320f), (5, 7, 20f, 5f), (7, 2, 110f, 140f) })
		{
			// StartRoulette is called directly with the prize pair, so no server request is
			// involved.
			w.StartRoulette(new[] { item, rate });
			Assert.Equal(outer, (float)GetField(Ring(w, 0), "stopAngle"));
			Assert.Equal(inner, (float)GetField(Ring(w, 1), "stopAngle"));
		}
	}

	// ---------------------------------------------------------------- pieces

	PnlPieceControl piece;
	/// <summary>
	/// Card 0 is the card currently shown and card 1 is created but inactive.
	/// </summary>
	PieceManager Card(int i) { return F<GameObject[]>(piece, "managerObj")[i].GetComponent<PieceManager>(); }
	PieceBase[] Slots(PieceManager m) { return F<GameObject[]>(m, "pieceBase").Select(g => g.GetComponent<PieceBase>()).ToArray(); }
	/// <summary>
	/// Gives one digit per slot, joined by commas: "1" where the slot's mask texture is active.
	/// Digit n is therefore at character 2n.
	/// </summary>
	static string Shown(PieceBase[] slots) { return string.Join(",", slots.Select(b => F<UITexture>(b, "texMask").gameObject.activeSelf ? "1" : "0")); }

	void OpenPieces()
	{
		piece = Open<PnlPieceControl>("Piece");
		// The page counts as ready once its loading coroutine is cleared, the loading panel has
		// finished and the page's event flag is set.
		Assert.True(RunUntil(() => GetField(piece, "loadColoutine") == null && PnlLoading.self.GetLoadEnd() && piece.GetEventF()), "cards not shown");
	}

	[Fact]
	public void PiecesShowsThisWeeksCardsWithTheirSlotsAndTimeLeft()
	{
		OpenPieces();

		Assert.NotNull(Server.Last("Pieces/get_piece_data"));
		Assert.Equal(2, F<GameObject[]>(piece, "managerObj").Length);
		Assert.Equal("ひだまりの午後", F<UILabel>(Card(0), "lblPosit").text);
		Assert.Equal("秋風の散歩道", F<UILabel>(Card(1), "lblPosit").text);
		Assert.Equal(24, Slots(Card(0)).Length);
		// This matches the stored piece_data of card 201, whose ten filled slots agree with its
		// piece_num of 10.
		Assert.Equal("1,1,1,0,0,1,1,0,0,1,0,0,1,1,0,0,0,1,0,0,1,0,0,0", Shown(Slots(Card(0))));
		Assert.Equal("5", F<UILabel>(piece, "LblResultMax").text);
		Assert.Equal("1", F<UILabel>(piece, "LblResultNow").text);
		Assert.Equal("3日", F<UILabel>(piece, "LblTime").text);
		Assert.True(Card(0).gameObject.activeSelf);
		Assert.False(Card(1).gameObject.activeSelf);
	}

	static readonly string Zeros = string.Join(",", Enumerable.Repeat("0", 24));
	/// <summary>
	/// A card with slots 0 to 22 filled, so placing slot 23 completes it.
	/// </summary>
	static readonly string Last23 = "\"piece_data\":\"" + string.Join(",", Enumerable.Repeat("1", 23)) + ",0\",\"piece_num\":23";
	/// <summary>
	/// The exact text of card 201 in the stored replies, used as the anchor for Replace. If the
	/// stored text changes, the replacement quietly does nothing.
	/// </summary>
	const string Card201 = "\"piece_data\":\"1,1,1,0,0,1,1,0,0,1,0,0,1,1,0,0,0,1,0,0,1,0,0,0\",\"piece_num\":10";

	[Fact]
	public void PlacingAPiecePostsTheSlotAndShowsItFromTheAnswer()
	{
		// The use_piece reply is edited to answer slot 3: that slot becomes filled, piece_num goes
		// to 11 and the piece stock drops from 30 to 29.
		Server.SetReply("Pieces/use_piece", Reply("Pieces/use_piece").Replace(Card201, "\"piece_data\":\"1,1,1,1,0,1,1,0,0,1,0,0,1,1,0,0,0,1,0,0,1,0,0,0\",\"piece_num\":11").Replace("\"piece\":30", "\"piece\":29"));
		OpenPieces();
		PieceBase[] slots = Slots(Card(0));

		slots[3].OnClick_ChangeShader();

		var form = RunUntilRequest("Pieces/use_piece").Form;
		// pcid is the card id, pid the slot index, and gp "0" marks a normal piece.
		Assert.Equal(("201", "3", "0"), (form["pcid"], form["pid"], form["gp"]));
		Assert.True(RunUntil(() => GetField(piece, "loadColoutine") == null));
		Frames(2);
		// After the reply, the slots show the answer's piece_data, including slot 3.
		Assert.Equal("1,1,1,1,0,1,1,0,0,1,0,0,1,1,0,0,0,1,0,0,1,0,0,0", Shown(slots));
		Assert.Equal(11, Card(0).GetPieceData().GetPieceNum());
		Assert.Equal(29, piece.GetPieceCount());
		Assert.True(piece.GetEventF());
		Assert.False(BtnManager.self.GetUsedBtn());
	}

	[Fact]
	public void AGoldPieceFillsTheMissingSlotsOneAtATime()
	{
		OpenPieces();
		PieceManager card = Card(0);
		PieceBase[] slots = Slots(card);

		piece.OnClick_GPiece();
		Assert.Equal("ゴールドピース", DialogText("lblTitle"));
		Dialog.OnClickOk();

		var form = RunUntilRequest("Pieces/use_piece").Form;
		// For a gold piece, gp is "1" and pid is "0"; no particular slot is named.
		Assert.Equal(("201", "0", "1"), (form["pcid"], form["pid"], form["gp"]));
		var shown = new List<string> { Shown(slots) };
		var counts = new List<int> { card.GetPieceData().GetPieceNum() };
		Assert.True(RunUntil(() =>
		{
			// Records the display and the card count each time the shown slots change, so every
			// fill step is captured once.
			if (Shown(slots) != shown.Last()) { shown.Add(Shown(slots)); counts.Add(card.GetPieceData().GetPieceNum()); }
			return GetField(card, "action").ToString() == "PUZZLE_COMPLATE";
		}, 10f));
		// 14 slots were missing: each step fills the next of them and counts it once.
		int[] missing = { 3, 4, 7, 8, 10, 11, 14, 15, 16, 18, 19, 21, 22, 23 };
		// The initial state plus fourteen fill steps gives 15 entries.
		Assert.Equal(15, shown.Count);
		for (int k = 1; k < shown.Count; k++)
			Assert.Equal(missing[k - 1], Enumerable.Range(0, 24).Single(n => shown[k][2 * n] != shown[k - 1][2 * n]));
		// The count goes up by one per step, from 10 to 24.
		Assert.Equal(Enumerable.Range(10, 15), counts);
		Assert.Equal(string.Join(",", Enumerable.Repeat("1", 24)), card.GetPieceData().GetPiece_Data());
	}

	[Fact]
	public void CompletingACardCentresItSendsItOffAndBringsTheNextCard()
	{
		string data = Reply("Pieces/get_piece_data");
		Server.SetReply("Pieces/get_piece_data", data.Replace(Card201, Last23));
		// Turns the stored data reply into a use_piece answer with completed count 2 and card 201
		// replaced by an empty card 203 with a new title and asset.
		Server.SetReply("Pieces/use_piece", data.Replace("\"card_comp_num\":1", "\"card_comp_num\":2").Replace("ひだまりの午後\",\"card_asset_name\":\"c_01003_1", "星降る夜\",\"card_asset_name\":\"c_03003_1")
			.Replace(Card201, "\"piece_data\":\"" + Zeros + "\",\"piece_num\":0").Replace("\"pcid\":201", "\"pcid\":203"));
		OpenPieces();
		PieceManager card = Card(0);

		Slots(card)[23].OnClick_ChangeShader();

		Assert.Equal("23", RunUntilRequest("Pieces/use_piece").Form["pid"]);
		Assert.True(RunUntil(() => GetField(card, "action").ToString() == "PUZZLE_COMPLATE"));
		// After completion, the card must move to dispose within 2.1 seconds and take the new
		// card's data within 0.6 seconds after that.
		Assert.True(RunUntil(() => GetField(card, "action").ToString() == "PUZZLE_DISPOSE", 2.1f));
		Assert.True(RunUntil(() => card.GetPieceData().GetPc_ID() == 203, 0.6f));
		Assert.True(RunUntil(() => piece.GetEventF() && GetField(card, "action").ToString() == "NONE"));
		Assert.Equal("星降る夜", F<UILabel>(card, "lblPosit").text);
		Assert.Equal(Zeros, Shown(Slots(card)));
		Assert.Equal("2", F<UILabel>(piece, "LblResultNow").text);
		// The rare-card effect does not appear when another card replaces the completed one.
		Assert.Null(GameObject.Find("EffectGetR(Clone)"));
	}

	[Fact]
	public void ACompletedCardWithNoneLeftToReplaceItIsRemovedAndTapsStillWork()
	{
		string data = Reply("Pieces/get_piece_data");
		Server.SetReply("Pieces/get_piece_data", data.Replace(Card201, Last23));
		// Two cards shown, one left to do (5 - 4): the completed card goes and no new card comes.
		Server.SetReply("Pieces/use_piece", System.Text.RegularExpressions.Regex.Replace(data, @"\{[^{}]*""pcid"":201\},\s*", "")
			.Replace("\"card_count\":2", "\"card_count\":1").Replace("\"card_comp_num\":1", "\"card_comp_num\":4"));
		OpenPieces();
		GameObject done = Card(0).gameObject;

		Slots(Card(0))[23].OnClick_ChangeShader();

		RunUntilRequest("Pieces/use_piece");
		Server.ClearRequests();
		// A destroyed GameObject converts to false through Unity's bool operator, so !done becomes
		// true once the completed card is gone.
		Assert.True(RunUntil(() => !done && piece.GetEventF(), 5f), "the page stayed in " + GetField(piece, "action"));
		// Only card 202 remains in the page's list.
		Assert.Equal(new[] { 202 }, F<GameObject[]>(piece, "managerObj").Select(g => g.GetComponent<PieceManager>().GetPieceData().GetPc_ID()));
		Assert.True(Card(0).gameObject.activeSelf);
		// Tapping a slot on the remaining card still posts its own id and slot.
		Slots(Card(0))[5].OnClick_ChangeShader();
		var form = RunUntilRequest("Pieces/use_piece").Form;
		Assert.Equal(("202", "5"), (form["pcid"], form["pid"]));
	}

	[Fact]
	public void CompletingTheLastCardShowsTheRareEffectThenQueuesItsRewards()
	{
		string data = Reply("Pieces/get_piece_data");
		// With card_count 1, a single card is on the page. The answer's count of 0 and completion
		// count of 5 reach the maximum of 5.
		Server.SetReply("Pieces/get_piece_data", data.Replace(Card201, Last23).Replace("\"card_count\":2", "\"card_count\":1"));
		Server.SetReply("Pieces/use_piece", data.Replace("\"card_count\":2", "\"card_count\":0").Replace("\"card_comp_num\":1", "\"card_comp_num\":5"));
		OpenPieces();
		GameObject card = Card(0).gameObject;

		Slots(Card(0))[23].OnClick_ChangeShader();

		Assert.Equal("23", RunUntilRequest("Pieces/use_piece").Form["pid"]);
		Assert.True(RunUntil(() => GameObject.Find("EffectGetR(Clone)") != null, 4f));
		// The completed card has been destroyed by the time the rare effect shows.
		Assert.False(card);
		Assert.Equal("CLEAREFFECT", GetField(piece, "action").ToString());
		Assert.True(RunUntil(() => DialogText("lblTitle") == "レアカード獲得", 10f));
		// The rare effect is removed before the reward dialog appears.
		Assert.Null(GameObject.Find("EffectGetR(Clone)"));
		WgtDialogGetItem row = F<UIGrid>(Dialog, "gridDialog").GetComponentInChildren<WgtDialogGetItem>();
		Assert.True(RunUntil(() => F<UILabel>(row, "lblText").text == "ピースコンプリート\n「ひだまりの午後」"));
		Assert.Equal("5", F<UILabel>(piece, "LblResultNow").text);
	}

	// ---------------------------------------------------------------- piece rules

	[Fact]
	public void PieceSlotsLieRowByRowFromBottomLeftAndKeepOneDigitEachAt2n()
	{
		OpenPieces();
		PieceBase[] slots = Slots(Card(0));

		// Slots go in rows of four, from x -150 to 150 and y -250 to 250 in steps of 100. Slot
		// index is row*4 + column, so slot 4 starts the second row.
		Assert.Equal(new Vector3(-150, -250, 0), slots[0].transform.localPosition);
		Assert.Equal(new Vector3(150, -250, 0), slots[3].transform.localPosition);
		Assert.Equal(new Vector3(-150, -150, 0), slots[4].transform.localPosition);
		Assert.Equal(new Vector3(150, 250, 0), slots[23].transform.localPosition);
		Assert.Equal(new Vector3(150, 150, 2), slots[19].transform.localPosition);
		PieceData data = Card(1).GetPieceData();
		// SetPieceRezult marks one slot in the comma-joined string, and GetPieceResult reads the
		// digit back from character 2n.
		data.SetPieceRezult(0);
		data.SetPieceRezult(23);
		Assert.Equal("1," + string.Join(",", Enumerable.Repeat("0", 22)) + ",1", data.GetPiece_Data());
		Assert.Equal((1, 0, 1), (data.GetPieceResult(0), data.GetPieceResult(1), data.GetPieceResult(23)));
	}

	[Fact]
	public void TimeLabelShowsWeekDaysHoursOrSecondsLeft()
	{
		OpenPieces();
		// UpdataTime is private, so it is fetched by reflection and called with true.
		var updataTime = typeof(PnlPieceControl).GetMethod("UpdataTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		// Each case sets an end time relative to the fixed server time. More than seven days gives
		// the "or more" label, seven days and one second gives "7 days", one day and one second
		// gives "1 day", and five hours thirty minutes thirty seconds gives "05:30". An end time
		// in the past gives "0 seconds".
		foreach (var (end, label) in new[] { ("01-23 12:00:01", "7日以上"), ("01-22 12:00:01", "7日"), ("01-16 12:00:01", "1日"), ("01-15 17:30:30", "05:30"), ("01-15 11:59:55", "0秒") })
		{
			Boot.SetField(piece, "jsonData", LitJson.JsonMapper.ToObject("{\"user_data\":{\"ndate\":\"2016-01-15 12:00:00\"},\"data\":{\"end_date\":\"2016-" + end + "\"}}"));
			updataTime.Invoke(piece, new object[] { true });
			Frames(1);
			Assert.Equal(label, F<UILabel>(piece, "LblTime").text);
		}
		Boot.SetField(piece, "jsonData", LitJson.JsonMapper.ToObject("{\"user_data\":{\"ndate\":\"2016-01-15 12:00:00\"},\"data\":{\"end_date\":\"2016-01-15 12:00:40\"}}"));
		updataTime.Invoke(piece, new object[] { true });
		Frames(1);
		// With 40 seconds left, either 39 or 40 is accepted, which allows one second of slack.
		Assert.Matches("^(39|40)秒$", F<UILabel>(piece, "LblTime").text);
	}
}
