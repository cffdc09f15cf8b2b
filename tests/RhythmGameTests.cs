/*
 * Drives the rhythm game end to end with xUnit. Each test boots the app against the stub `Server`,
 * sets replies or assets, and loads either the "RhythmGame" scene or a "Menu" page. It then
 * advances frames with `RunUntil` and `Frames` and reads private fields through `GetField`. Play
 * is steered by `Tap` and `Release`, which wait on the game's music clock and send `OnPress` to a
 * lane button. `Chart` builds `get_game_data` replies so a test can pick its own notes and fever
 * window. The page helpers chain into one another: `OpenPage` feeds `MusicList`, then
 * `SelectSong`; `ResultPage` feeds `TapNext`, then `TapReplayButton`.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>The rhythm game (scene "RhythmGame") and its pages (MusicList, Result) in "Menu".</summary>
public class RhythmGameTests : AppTest, IDisposable
{
	/// <summary>
	/// xUnit builds a new instance of this class for every test, so the scene is registered before
	/// each test and unregistered by `Dispose` after it.
	/// </summary>
	public RhythmGameTests()
	{
		RhythmGameScene.Register();
	}

	/// <summary>
	/// Runs after every test and undoes the constructor's registration, so no test inherits the
	/// scene setup of another.
	/// </summary>
	public void Dispose()
	{
		RhythmGameScene.Unregister();
	}

	// ------------------------------------------------------------------ helpers

	/// <summary>Boots, gives the song 10 s of sound, loads "RhythmGame" and runs until the notes start.</summary>
	RhythmGameManager StartGame(float songSeconds = 10f)
	{
		BootApp();
		// The silent song is stored under "m_001_l" before the level loads. Its length bounds how
		// far the music, and so the note clock, can run.
		Server.SetAsset("m_001_l", GameServer.SilentWav(songSeconds));
		Application.LoadLevel("RhythmGame");
		// Waits up to 30 s for `NotesManager` to exist and report that the music is playing, since
		// notes only come from then on. The message is shown on timeout.
		Assert.True(RunUntil(() => NotesManager.self != null && NotesManager.self.GetPlayBGM(), 30f), "the notes did not start");
		return RhythmGameManager.self;
	}

	/// <summary>
	/// A getter, so the music source is looked up on every read and stays current after a scene
	/// reload.
	/// </summary>
	static AudioSource Bgm { get { return Service<SoundManager>().getBgmAudioSource(); } }

	/// <summary>Runs until the note clock reaches the time, then presses (and, unless held, releases) the lane.</summary>
	static void Tap(int lane, float at, bool hold = false)
	{
		// Waits on the music clock rather than on frames, so taps land at chart times whatever the
		// frame rate. A tap may land a frame after `at`.
		Assert.True(RunUntil(() => RhythmGameManager.self.GetMusicTime() >= at, 15f), "clock did not reach " + at);
		GameObject button = RhythmGameScene.LaneButton(lane);
		// A press followed at once by a release is a tap. With `hold`, the lane stays pressed
		// until `Release`, which is how long notes are played.
		button.SendMessage("OnPress", true);
		if (!hold) button.SendMessage("OnPress", false);
		// Logs the actual tap time and the perfect, good and miss counts after each tap, which
		// helps when a judging assertion fails.
		Console.WriteLine("DBG tap " + lane + " at " + RhythmGameManager.self.GetMusicTime() + " p" + NotesManager.self.GetPefectCnt() + " g" + NotesManager.self.GetGoodCnt() + " m" + NotesManager.self.GetMissCnt());
	}

	/// <summary>
	/// The second half of a held tap: `Tap(lane, start, hold: true)` followed by `Release(lane,
	/// end)` plays a long note from start to end.
	/// </summary>
	static void Release(int lane, float at)
	{
		Assert.True(RunUntil(() => RhythmGameManager.self.GetMusicTime() >= at, 15f), "clock did not reach " + at);
		RhythmGameScene.LaneButton(lane).SendMessage("OnPress", false);
	}

	/// <summary>
	/// Tests poll this with `RunUntil` to learn when the end-of-song effect has appeared.
	/// </summary>
	static EffectGameEnd EndEffect() { return GameObject.Find("GameEndObj").GetComponentInChildren<EffectGameEnd>(); }

	/// <summary>A get_game_data reply with the given notes ("lane,time,type" each), fever window and BPM.</summary>
	static string Chart(string[] notes, float feverStart, float feverEnd, int bpm = 120)
	{
		// Builds the `noteData` items one by one. Each "lane,time,type" string is split on commas
		// and written as bare numbers, with ids counted from 1.
		StringBuilder n = new StringBuilder();
		for (int i = 0; i < notes.Length; i++)
		{
			string[] p = notes[i].Split(',');
			// The notes JSON sits as a string inside the outer reply, so its quotes are written as
			// \\\" here and arrive as \" in the reply. For example, "0,0.5,0" at i = 0 becomes
			// {\"id\":1,\"lane\":0,\"time\":0.5,\"type\":0}.
			n.Append(i == 0 ? "" : ",").Append("{\\\"id\\\":" + (i + 1) + ",\\\"lane\\\":" + p[0] + ",\\\"time\\\":" + p[1] + ",\\\"type\\\":" + p[2] + "}");
		}
		// `combo` is the note count. Score list "0" (100/70/10) is used outside fever and "1"
		// (150/105/15) inside it, and both are shares of `GAME_MAX_BASE_SCORE`. The tests treat a
		// note's time as 2 s before it is due on the music clock, while the fever start and end
		// are used as given.
		return "{\"response_code\":1,\"data\":{\"msid\":101,\"title\":\"T\",\"artist\":\"A\",\"char_asset_name\":\"char_001\","
			+ "\"jacket_asset_name\":\"j_001\",\"music_asset_name\":\"m_001\",\"difficulty_id\":0,\"difficulty_num\":1,"
			+ "\"GAME_SCORE_LIST\":{\"0\":[100,70,10],\"1\":[150,105,15]},\"combo\":" + notes.Length + ",\"GAME_MAX_BASE_SCORE\":100000,"
			+ "\"notes\":\"{\\\"noteData\\\":[" + n + "],\\\"feverCount\\\":1,\\\"fever\\\":{\\\"start\\\":[" + feverStart + "],\\\"end\\\":[" + feverEnd + "]},\\\"BPM\\\":" + bpm + "}\"},"
			+ "\"user_data\":{\"piece\":30,\"star\":5,\"diamond\":100,\"ndate\":\"2016-01-15 12:00:00\"}}";
	}

	/// <summary>Boots and opens a page of "Menu" as the game does (AppConfig.gotoPageName, then the scene).</summary>
	GameObject OpenPage(string page)
	{
		BootApp();
		// Set before entering, since the menu picks its opening page from this name.
		// `GetPnlActive` then gives the page object the tests search.
		AppConfig.gotoPageName = page;
		return MenuScene.Enter(true, AppConfig.TUTORIAL_ID.MUSICLIST).GetPnlActive();
	}

	/// <summary>
	/// Tests edit a copy of a stored reply with `string.Replace`. If a file's text changes,
	/// `Replace` quietly matches nothing and the test sees the unedited reply.
	/// </summary>
	string Reply(string path) { return File.ReadAllText(Path.Combine(Server.RepliesDirectory, path + ".json")); }

	static WgtMusicBanner[] Banners(GameObject list)
	{
		// `includeInactive` is true, so hidden banners are found too and the indices stay stable.
		return list.GetComponentsInChildren<WgtMusicBanner>(true);
	}

	/// <summary>
	/// The cast throws if the named field holds something other than a `UILabel`, and `Sprite`
	/// below does the same for `UISprite`.
	/// </summary>
	static string Text(object owner, string label) { return ((UILabel)GetField(owner, label)).text; }

	static string Sprite(object owner, string sprite) { return ((UISprite)GetField(owner, sprite)).spriteName; }

	// ------------------------------------------------------------------ jobs: the pages

	[Fact]
	public void MusicListShowsBannersAndCyclesDifficulty()
	{
		GameObject list = OpenPage("MusicList");
		PnlMusicListControl control = list.GetComponent<PnlMusicListControl>();
		// The page's first list request asks for difficulty "0". The active calibration button
		// with no button in use marks the page as ready for taps.
		Assert.Equal("0", RunUntilRequest("RhythmGames/get_music_list").Form["difficulty"]);
		Assert.True(RunUntil(() => ((GameObject)GetField(control, "calibrationBtnObj")).activeSelf && !BtnManager.self.GetUsedBtn(), 15f));

		WgtMusicBanner[] b = Banners(list);
		Assert.Equal("はじまりのメロディ", Text(b[0], "lblTitle"));
		Assert.Equal("消費     フリー", Text(b[0], "lblUseLife"));
		Assert.Equal("消費     5", Text(b[1], "lblUseLife"));
		// The high score is padded to seven digits with thousands commas: 85000 is shown as
		// "0,085,000".
		Assert.Equal("HighScore 0,085,000", Text(b[0], "lblHighScore"));
		Assert.Equal(new[] { "level_A_01", "hyphen" }, new[] { Sprite(b[0], "sprLevel"), Sprite(b[1], "sprLevel") });
		Assert.Equal("full", Sprite(b[0], "sprComboStatus"));
		// The third banner's song is locked, so its cover object is shown.
		Assert.True(((GameObject)GetField(b[2], "lockCoverObj")).activeSelf);

		// Each click moves the difficulty on, 0 to 1 to 2 and back to 0, and each step requests
		// the list again.
		foreach (string expected in new[] { "1", "2", "0" })
		{
			// Clearing first means `RunUntilRequest` awaits the request this click sends, not an
			// earlier one.
			Server.ClearRequests();
			control.OnClickChangeDiffculty();
			Assert.Equal(expected, RunUntilRequest("RhythmGames/get_music_list").Form["difficulty"]);
			// The next click waits until `BtnManager` no longer reports a button in use.
			Assert.True(RunUntil(() => !BtnManager.self.GetUsedBtn(), 10f));
		}
	}

	/// <summary>Opens MusicList and waits until it takes taps.</summary>
	PnlMusicListControl MusicList()
	{
		GameObject list = OpenPage("MusicList");
		PnlMusicListControl control = list.GetComponent<PnlMusicListControl>();
		// The request's reply is not checked here; only its arrival is awaited before waiting for
		// the buttons.
		RunUntilRequest("RhythmGames/get_music_list");
		Assert.True(RunUntil(() => ((GameObject)GetField(control, "calibrationBtnObj")).activeSelf && !BtnManager.self.GetUsedBtn(), 15f));
		return control;
	}

	/// <summary>Taps a song's banner and waits until its details are in.</summary>
	static void SelectSong(PnlMusicListControl control, int index)
	{
		// Calls the banner's handler directly, then waits for the buttons to free up and ten more
		// frames before the details are read.
		Banners(control.gameObject)[index].OnClickMusicSelect();
		Assert.True(RunUntil(() => !BtnManager.self.GetUsedBtn(), 10f));
		Frames(10);
	}

	[Fact]
	public void SongDetailsShowJacketRewardsByScoreAndDemo()
	{
		// The first song's first-play rewards come lowest score first.
		Server.SetReply("RhythmGames/get_music_list", Reply("RhythmGames/get_music_list").Replace(
			"\"item_num\":15,\"item_get\":0,\"target_score\":90000", "\"item_num\":15,\"item_get\":0,\"target_score\":1000").Replace(
			"\"item_num\":5,\"item_get\":0,\"target_score\":0}", "\"item_num\":7,\"item_get\":0,\"target_score\":95000}"));
		// The edited list reply is in place before the page opens, so the first request already
		// receives it.
		PnlMusicListControl control = MusicList();

		SelectSong(control, 0);

		Assert.Equal("j_001_l", ((UITexture)GetField(control, "texJacketImage")).mainTexture.name);
		Assert.Equal("難易度 1", Text(control, "lblDifficultNum"));
		GameObject[] rows = (GameObject[])GetField(control, "wgtFirstRewardItemObj");
		// Each reward row's first count label holds text of the form "×n".
		string[] nums = Array.ConvertAll(rows, r => ((UILabel[])GetField(r.GetComponent<WgtRewardItemInfo>(), "lblItmeNum"))[0].text);
		Assert.Equal(new[] { "×7", "×10", "×5", "×15" }, nums);
		Assert.Equal("level_S_02", Sprite(rows[0].GetComponent<WgtRewardItemInfo>(), "sprLevelIcon"));
		// The song's demo clip ends in "_s" and plays on the music source within 3 s.
		Assert.True(RunUntil(() => Bgm.clip != null && Bgm.clip.name == "m_001_s", 3f), "the demo did not play");
	}

	[Fact]
	public void StartSongPostsGamePlayAndLoadsRhythmGame()
	{
		PnlMusicListControl control = MusicList();
		SelectSong(control, 1);

		// The second banner's song has mid 102. Starting it posts `set_game_play` and then loads
		// the game scene.
		control.OnClickGameStart();

		Assert.Equal("102", RunUntilRequest("RhythmGames/set_game_play").Form["mid"]);
		Assert.True(RunUntil(() => Application.loadedLevelName == "RhythmGame", 5f));
	}

	[Fact]
	public void StartSongRefusedForDiamondsOpensPurchase()
	{
		// With `response_code` 4 in the play reply, the diamond purchase window opens instead of
		// the game.
		Server.SetReply("RhythmGames/set_game_play", Reply("RhythmGames/set_game_play").Replace("\"response_code\":1", "\"response_code\":4"));
		PnlMusicListControl control = MusicList();
		SelectSong(control, 1);
		control.OnClickGameStart();
		RunUntilRequest("RhythmGames/set_game_play");
		Assert.True(RunUntil(() => ((UISprite)GetField(DiaPurchaseDialog.self, "sprWindow")).gameObject.activeSelf, 5f));
		// After thirty more frames the scene is still "Menu", so the refused start never loads the
		// game.
		Frames(30);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	// ------------------------------------------------------------------ jobs: the game

	[Fact]
	public void LoadChartFillsGameDataFromGetGameData()
	{
		RhythmGameManager game = StartGame();

		// The default chart comes from the stub's stored `get_game_data` reply, which holds 11
		// notes.
		Assert.NotNull(Server.Last("RhythmGames/get_game_data"));
		RhythmGameData data = game.GetRhythmData();
		Assert.Equal("101", data.msId);
		Assert.Equal(1, data.char_id);
		Assert.Equal(11, data.notesArray.Length);
		// Adding 0 turns `tapPoint` into an `int`, so all three values share one array type.
		Assert.Equal(new[] { 1, 5, 1 }, new[] { data.notesArray[4].tapPoint + 0, data.notesArray[4].id, data.notesArray[4].notesType });
		Assert.Equal(3.5f, data.notesArray[5].createTime);
		Assert.Equal(new[] { 1.0f }, data.feverStartTime);
		Assert.Equal(new[] { 7.0f }, data.feverEndTime);
		Assert.Equal(120, data.BPM);
		// (int)(100000 x pct / 100 / 11)
		Assert.Equal(new[] { 9090, 6363, 909 }, data.tapScoreData_normal);
		// The fever row follows the same formula with 150, 105 and 15: 100000 × 150 / 100 / 11 =
		// 13636.36, truncated to 13636, then 9545 and 1363.
		Assert.Equal(new[] { 13636, 9545, 1363 }, data.tapScoreData_fever);
	}

	/// <summary>
	/// `NONE` holds before the intro and again once the notes start.
	/// </summary>
	static ThreeBackManager.CAMERA CameraState() { return (ThreeBackManager.CAMERA)GetField(ThreeBackManager.self, "cameraState"); }

	[Fact]
	public void IntroMovesTheCameraPlaysTheStartVoiceAndSlidesTheGaugeIn()
	{
		BootApp();
		Server.SetAsset("m_001_l", GameServer.SilentWav(10f));
		Application.LoadLevel("RhythmGame");
		// The test loads the scene by hand, so it can watch the intro from the moment the camera
		// leaves `NONE`.
		Assert.True(RunUntil(() => ThreeBackManager.self != null && CameraState() != ThreeBackManager.CAMERA.NONE, 30f), "the camera did not move");
		Transform camera = (Transform)GetField(ThreeBackManager.self, "trsCamera");
		Transform gauge = (Transform)GetField(TensionManager.self, "trsGauge");
		Assert.Equal(ThreeBackManager.CAMERA.END, CameraState());
		// The tension gauge starts off screen at x = -300 and slides to 0.
		Assert.Equal(new Vector3(-300f, 0f, 0f), gauge.localPosition);
		Assert.NotEqual("s_088_1", Voice);

		// The start voice plays within 1 s while the camera is still moving. Its z lies strictly
		// between 0 and the end position.
		Assert.True(RunUntil(() => Voice == "s_088_1", 1f), "no start voice");
		Assert.Equal(ThreeBackManager.CAMERA.END, CameraState());
		Assert.InRange(camera.localPosition.z, RhythmGameScene.CameraEnd.z + 0.01f, -0.01f);
		// `END_MAX` marks the camera reaching `CameraEnd`.
		Assert.True(RunUntil(() => CameraState() == ThreeBackManager.CAMERA.END_MAX, 1f));
		Assert.Equal(RhythmGameScene.CameraEnd, camera.localPosition);

		Frames(15);
		// Fifteen frames in, the gauge is partway along its slide from -300 to 0.
		Assert.InRange(gauge.localPosition.x, -250f, -50f);
		Assert.True(RunUntil(() => NotesManager.self.GetPlayBGM(), 5f), "the notes did not start");
		Assert.Equal(Vector3.zero, gauge.localPosition);
		Assert.Equal(ThreeBackManager.CAMERA.NONE, CameraState());
	}

	[Fact]
	public void PerfectTapKeepsTheMusicPlaying()
	{
		RhythmGameManager game = StartGame();

		Tap(0, 2.5f);
		Frames(3);

		// The default chart's first note is in lane 0, due at 2.5.
		Assert.Equal(1, NotesManager.self.GetPefectCnt());
		Assert.True(Bgm.isPlaying, "the music stopped at a good tap");
		float before = game.GetMusicTime();
		Frames(10);
		Assert.True(game.GetMusicTime() > before);
		UISprite bar = (UISprite)GetField(GameObject.Find("timeLineObj").GetComponent<TimeLine>(), "sprTimeLine");
		// The song is 10 s long, so the timeline bar's fill is the play position divided by 10,
		// checked to two decimal places.
		Assert.Equal(Bgm.time / 10f, bar.fillAmount, 2);
	}

	/// <summary>Taps every note of the default chart on time (the long note held from 4.5 to 5.5).</summary>
	static void PlayDefaultChartPerfectly()
	{
		float[] hits = { 2.5f, 3.0f, 3.5f, 4.0f };
		int[] lanes = { 0, 1, 2, 0 };
		for (int i = 0; i < hits.Length; i++) Tap(lanes[i], hits[i]);
		// The long note is a head and a tail, so holding lane 1 from 4.5 to 5.5 scores two of the
		// chart's 11 notes along with the ten other taps.
		Tap(1, 4.5f, hold: true);
		Release(1, 5.5f);
		float[] rest = { 6.0f, 6.5f, 7.0f, 7.5f, 8.0f };
		int[] restLanes = { 2, 0, 1, 2, 0 };
		for (int i = 0; i < rest.Length; i++) Tap(restLanes[i], rest[i]);
		// Two frames let the last judgement register before callers read the counts.
		Frames(2);
	}

	/// <summary>A perfect run of the default chart through to the Result page.</summary>
	PnlResultControl ResultPage()
	{
		StartGame();
		PlayDefaultChartPerfectly();
		// After the last note the game posts its result by itself and returns to "Menu" on the
		// Result page.
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu" && GameObject.Find("PnlResult") != null, 20f));
		PnlResultControl page = GameObject.Find("PnlResult").GetComponent<PnlResultControl>();
		Assert.True(RunUntil(() => ((GameObject)GetField(page, "BtnNext")).activeSelf && !BtnManager.self.GetUsedBtn(), 15f));
		return page;
	}

	[Fact]
	public void WholeRunEndsWithPerfectClearPostsResultAndOpensResultPage()
	{
		StartGame();
		PlayDefaultChartPerfectly();
		int score = ScoreManager.self.GetScore();
		// The result reply now gives this run's score as the high score, the case the page shows
		// as a new record.
		Server.SetReply("RhythmGames/set_game_result", Reply("RhythmGames/set_game_result").Replace("\"high_score\":85000", "\"high_score\":" + score));

		Assert.Equal(11, NotesManager.self.GetPefectCnt());
		Assert.Equal(11, ComboManager.self.GetBestCombo());
		Assert.True(RunUntil(() => EndEffect() != null, 5f));
		Assert.Contains(EndEffect().GetComponentsInChildren<UISprite>(true), s => s.spriteName == "12_perfect_p");

		RecordedRequest result = RunUntilRequest("RhythmGames/set_game_result", 10f);
		// The score field is Base64 of UTF-8 text: song id 101, two counts of 11 and the score,
		// joined by commas.
		Assert.Equal("101,11,11," + score, Encoding.UTF8.GetString(Convert.FromBase64String(result.Form["score"])));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu" && GameObject.Find("PnlResult") != null, 10f));
		Assert.Equal("Result", AppConfig.gotoPageName);
		PnlResultControl page = GameObject.Find("PnlResult").GetComponent<PnlResultControl>();
		Assert.NotNull(RunUntilRequest("Ads/get_admob_id"));
		Assert.True(RunUntil(() => ((GameObject)GetField(page, "BtnNext")).activeSelf, 15f), "the scores were not counted up");
		Assert.Equal("はじまりのメロディ", Text(page, "lblTitle"));
		// NGUI colour tags: a grey "0" pads the count to two digits ahead of the coloured "11".
		Assert.Equal("[6f6f6f]0[-][e2aa00]11[-]", Text(page, "lblPerfectNum"));
		Assert.Equal("[6f6f6f]0[-][ff3366]11[-]", Text(page, "lblComboNum"));
		Assert.True(((UISprite)GetField(page, "sprNewRecord")).gameObject.activeSelf);
		Assert.Equal("perfect", Sprite(page, "sprComboStatus"));
		UISprite[] digits = (UISprite[])GetField(((GameObject[])GetField(page, "scoreObj"))[5].GetComponent<WgtScore>(), "sprScore");
		// 9 perfects in the fever window (13636) and 2 after it (9090); a leading zero is the blank digit 10.
		Assert.Equal(140904, score);
		// Seven digit sprites, highest first. 140904 has six digits, so the first slot shows the
		// blank sprite "number_s_10".
		Assert.Equal("10,1,4,0,9,0,4", string.Join(",", Array.ConvertAll(digits, d => d.spriteName.Substring("number_s_".Length))));
	}

	[Fact]
	public void CalibrationSliderSavesOnOkRestoresOnCancelAndShiftsTheClock()
	{
		PnlMusicListControl control = MusicList();
		PnlCalibration calibration = control.GetComponentInChildren<PnlCalibration>();
		control.OnClickCalibrationButton();
		Assert.True(((GameObject)GetField(calibration, "calibrationDialogObj")).activeSelf);

		// Each plus press moves the offset up one step. Three presses show "+3", and OK stores 3
		// under `CALIBRATION_ID`.
		for (int i = 0; i < 3; i++) calibration.OnClickCalibration_PlusButton();
		Frames(1);
		Assert.Equal("+3", Text(calibration, "lblCalibrationCount"));
		calibration.OnClickCalibration_OKButton();
		Assert.Equal(3, PlayerPrefs.GetInt("CALIBRATION_ID"));
		Assert.False(((GameObject)GetField(calibration, "calibrationDialogObj")).activeSelf);

		((UISlider)GetField(calibration, "slider")).value = 0f;
		Frames(1);
		// The slider's lowest end is -5.
		Assert.Equal("-5", Text(calibration, "lblCalibrationCount"));
		calibration.OnClickCalibration_CancelButton();
		Frames(1);
		// Cancel restores the label to the saved +3 and leaves the stored value alone.
		Assert.Equal("+3", Text(calibration, "lblCalibrationCount"));
		Assert.Equal(3, PlayerPrefs.GetInt("CALIBRATION_ID"));

		Server.SetAsset("m_001_l", GameServer.SilentWav(10f));
		Application.LoadLevel("RhythmGame");
		Assert.True(RunUntil(() => NotesManager.self != null && NotesManager.self.GetPlayBGM(), 30f));
		// Taking the audio position in seconds as `timeSamples` / 22050, the note clock runs 0.3 s
		// ahead: the saved +3 steps at 0.1 s each.
		Assert.Equal(0.3f, RhythmGameManager.self.GetMusicTime() - Bgm.timeSamples / 22050f, 3);
	}

	[Fact]
	public void PausePausesTheMusicOkResumesCancelRetiresToMusicList()
	{
		RhythmGameManager game = StartGame();
		// A tap at 1.0 comes before any note is due. The test only needs the clock to be running
		// before the pause.
		Tap(0, 1.0f);

		game.OnClickStopBgm();
		Assert.False(Bgm.isPlaying);
		Assert.Equal("ポーズ", Text(CommonDialog.self, "lblTitle"));
		Assert.Equal("はじまりのメロディ\nEASY\nCV:テスト", Text(CommonDialog.self, "lblText"));
		float paused = game.GetMusicTime();
		Frames(10);
		// While paused, the note clock stays put over ten frames.
		Assert.Equal(paused, game.GetMusicTime());
		CommonDialog.self.OnClickOk();
		Frames(2);
		Assert.True(Bgm.isPlaying);

		game.OnClickStopBgm();
		// Cancel on the pause dialog retires the song: it posts `set_game_retire` and returns to
		// the menu on MusicList.
		CommonDialog.self.OnClickCancel();
		Assert.NotNull(RunUntilRequest("RhythmGames/set_game_retire", 10f));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu" && GameObject.Find("PnlMusicList") != null, 10f));
		Assert.Equal("MusicList", AppConfig.gotoPageName);
	}

	static string DialogTitle { get { return Text(CommonDialog.self, "lblTitle"); } }

	/// <summary>The texts of the open dialog's item rows, once their pictures are in.</summary>
	static string[] DialogItems()
	{
		GameObject grid = ((UIGrid)GetField(CommonDialog.self, "gridDialog")).gameObject;
		string[] texts = null;
		// The assignment inside the lambda keeps the last texts read. The wait ends only when
		// there are rows and each row's label is filled.
		Assert.True(RunUntil(() => (texts = Array.ConvertAll(grid.GetComponentsInChildren<WgtDialogGetItem>(), i => Text(i, "lblText"))).Length > 0
			&& Array.TrueForAll(texts, t => !string.IsNullOrEmpty(t)), 5f), "no item rows");
		return texts;
	}

	/// <summary>Taps a button as a player can: only while it is shown.</summary>
	static void Click(GameObject button)
	{
		// `SendMessage` would reach a hidden button too, so this assertion makes the test fail
		// where a player could not tap.
		Assert.True(button.activeInHierarchy, button.name + " is not shown");
		button.SendMessage("OnClick");
	}

	/// <summary>
	/// The one-button layout's OK child closes the dialog.
	/// </summary>
	static void TapDialogOk() { Click(((UIWidget)GetField(CommonDialog.self, "wgtOneButton")).transform.Find("BtnOk").gameObject); }

	/// <summary>Taps the result page's Next and runs until the level page has counted its bars and put up the item dialog.</summary>
	static void TapNext(PnlResultControl page)
	{
		Click((GameObject)GetField(page, "BtnNext"));
		// The item dialog's title is the sign that the level page has finished counting and put up
		// its reward.
		Assert.True(RunUntil(() => DialogTitle == "アイテムGET！", 10f), "no item dialog");
	}

	/// <summary>Taps the level page's button and waits until the replay dialog that it opens takes taps.</summary>
	static GameObject TapReplayButton(PnlResultControl page)
	{
		Click((GameObject)GetField(WgtLevelPage.self, "BtnGoMusicList"));
		// The replay window is visible at once, and the test then waits for the buttons to take
		// taps.
		GameObject window = (GameObject)GetField(page.GetComponentInChildren<PnlRePlayDialog>(), "sprRePlayDialogObj");
		Assert.True(window.activeSelf);
		Assert.True(RunUntil(() => !BtnManager.self.GetUsedBtn(), 2f));
		return window;
	}

	[Fact]
	public void LevelPageShowsRankBarsRewardAndUnlockedSongThenReplayOkStartsTheSongAgain()
	{
		// Ten times the base score (1409085): 29 bars by score, capped at 20; the S reward was won and a song unlocked.
		Server.SetReply("RhythmGames/get_game_data", Reply("RhythmGames/get_game_data").Replace("\"GAME_MAX_BASE_SCORE\":100000", "\"GAME_MAX_BASE_SCORE\":1000000"));
		// `get_flag` 1 on the three-piece reward and a `new_music` entry make two dialogs follow
		// in turn: the S reward, then the unlocked song.
		Server.SetReply("RhythmGames/set_game_result", Reply("RhythmGames/set_game_result").Replace("\"item_num\":3,\"get_flag\":0", "\"item_num\":3,\"get_flag\":1")
			.Replace("\"new_music\":null", "\"new_music\":{\"title\":\"つぎのうた\",\"difficulty\":1}"));
		PnlResultControl page = ResultPage();
		GameObject replayButton = (GameObject)GetField(WgtLevelPage.self, "BtnGoMusicList");
		// The replay button stays hidden until Next has run the level page.
		Assert.False(replayButton.activeSelf);

		TapNext(page);

		UISprite rank = (UISprite)GetField(WgtLevelPage.self, "sprLevel");
		Assert.True(rank.gameObject.activeSelf);
		Assert.Equal("s", rank.spriteName);
		string[] bars = Array.ConvertAll((UISprite[])GetField(WgtLevelPage.self, "sprLevelBar"), b => b.spriteName);
		// Each bar's colour is the part after the first underscore of its sprite name: ten blue,
		// six green, three red and one rainbow, twenty bars in all.
		Assert.Equal("b,b,b,b,b,b,b,b,b,b,g,g,g,g,g,g,r,r,r,rainbow", string.Join(",", Array.ConvertAll(bars, b => b.Split('_')[1])));
		Assert.Equal("x3", Text(WgtLevelPage.self, "lblGetItemNum_S"));
		Assert.Equal("s_098_1", Voice);
		Assert.Equal(new[] { "レベル報酬\nLEVEL:S\nピースx3" }, DialogItems());

		TapDialogOk();
		Assert.Equal("曲が解放されました！", DialogTitle);
		// The unlocked song's difficulty 1 is shown as NORMAL.
		Assert.Equal(new[] { "つぎのうた\nNORMAL" }, DialogItems());
		TapDialogOk();
		Assert.False(((GameObject)GetField(CommonDialog.self, "dialogWindow")).activeSelf);

		Server.ClearRequests();
		Click(TapReplayButton(page).transform.Find("BtnOk").gameObject);
		Assert.Equal("101", RunUntilRequest("RhythmGames/set_game_play").Form["mid"]);
		Assert.True(RunUntil(() => Application.loadedLevelName == "RhythmGame", 5f));
	}

	[Fact]
	public void ReplayCancelShowsTheAdThenMusicList()
	{
		PnlResultControl page = ResultPage();
		TapNext(page);
		TapDialogOk();
		// With no song unlocked, the first OK closes the dialog and nothing follows.
		Assert.False(((GameObject)GetField(CommonDialog.self, "dialogWindow")).activeSelf, "a dialog followed with no song unlocked");

		Click(TapReplayButton(page).transform.Find("BtnCancel").gameObject);

		// Cancel on the replay window creates the interstitial ad before MusicList opens, and no
		// new play is posted.
		Assert.NotNull(GetField(Service<AdMob>(), "interstitial"));
		Assert.True(RunUntil(() => GameObject.Find("PnlMusicList") != null, 5f));
		Assert.Null(Server.Last("RhythmGames/set_game_play"));
	}

	/// <summary>Boots, answers get_game_data with the chart and starts the game on a 10 s song.</summary>
	RhythmGameManager StartChart(string chart)
	{
		// The reply is set before `StartGame` boots, so the game's first `get_game_data` request
		// already receives this chart.
		Server.SetReply("RhythmGames/get_game_data", chart);
		return StartGame();
	}

	static EffectFever Fever { get { return (EffectFever)GetField(NotesManager.self, "eff_Fever"); } }

	/// <summary>
	/// Returns the name of the clip on the voice source, or null when none is set.
	/// </summary>
	static string Voice { get { AudioSource v = (AudioSource)GetField(Service<SoundManager>(), "voiceSrc"); return v.clip == null ? null : v.clip.name; } }

	[Fact]
	public void ScoreComboAndFeverFollowTheTapsAndTheComboVoicePlays()
	{
		// 10 notes: the first due at 2.0 before the fever window (3.0 to 30.0), the rest due 3.5 to 7.5 in it.
		string[] notes = new string[10];
		notes[0] = "0,0.0,0";
		// Chart times 1.5 to 5.0 put these notes due at 3.5 to 7.5, in lanes 1, 2 and 0 in turn.
		for (int i = 1; i < 10; i++) notes[i] = (i % 3) + "," + (1.0f + 0.5f * i) + ",0";
		StartChart(Chart(notes, 3.0f, 30.0f));

		Tap(0, 2.0f);
		Assert.False(NotesManager.self.GetFeverMode());
		for (int i = 1; i < 10; i++) Tap(i % 3, 3.0f + 0.5f * i);
		Frames(2);

		Assert.True(NotesManager.self.GetFeverMode());
		// With 10 notes, a normal perfect is 100000 × 100 / 100 / 10 = 10000 and a fever perfect
		// is 150 % of that, 15000. One normal tap plus nine fever taps gives 145000.
		Assert.Equal(10000 + 9 * 15000, ScoreManager.self.GetScore());
		// Digit sprites from the ones up lie right to left, with a gap before each group of three.
		UISprite[] digits = (UISprite[])GetField(ScoreManager.self, "sprScore");
		// Digits sit 40 apart, with 10 more before each group of three: 190, 150, 110, then 60,
		// 20, -20, then -70.
		Assert.Equal(new[] { 190f, 150f, 110f, 60f, 20f, -20f, -70f }, digits.Take(7).Select(d => d.transform.localPosition.x));
		Assert.Equal(10, ComboManager.self.GetCombo());
		Assert.Equal(10, ComboManager.self.GetBestCombo());
		// Reaching a combo of 10 plays the voice "s_089_1".
		Assert.Equal("s_089_1", Voice);
	}

	[Fact]
	public void JudgingWindowsGradeTapsAndMisses()
	{
		// Due at 2.5, 3.0, 3.5, 4.0 and a long note 4.5 to 5.5; no fever.
		RhythmGameManager game = StartChart(Chart(new[] { "0,0.5,0", "1,1.0,0", "2,1.5,0", "0,2.0,0", "1,2.5,1", "1,3.5,2" }, 50f, 60f));

		Tap(0, 2.5f);                 // on time: Perfect
		// A perfect tap leaves the tension at 0, while the good tap below raises it to 0.02.
		Assert.Equal(0f, TensionManager.self.GetTension());
		Tap(1, 3.0f - 0.14f);         // 0.11..0.14 early: Good
		Assert.Equal(0.02f, TensionManager.self.GetTension(), 4);
		Tap(2, 3.5f - 0.30f);         // too early: nothing
		// The too-early tap counted as no grade at all.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { NotesManager.self.GetPefectCnt(), NotesManager.self.GetGoodCnt(), NotesManager.self.GetMissCnt() });
		Frames(2);
		Assert.Equal(2, ComboManager.self.GetBestCombo());
		Tap(2, 3.5f + 0.17f);         // 0.17..0.2 late: Bad
		Frames(2);
		// A Bad tap counts as a miss and resets the combo. The tension falls back to 0.
		Assert.Equal(0, ComboManager.self.GetCombo());
		Assert.Equal(1, NotesManager.self.GetMissCnt());
		Assert.Equal(0f, TensionManager.self.GetTension(), 4);

		// The note due at 4.0 and the long note's head pass by untapped: 1 + 2 misses.
		Assert.True(RunUntil(() => game.GetMusicTime() > 6.0f, 10f));
		Assert.Equal(4, NotesManager.self.GetMissCnt());
		// The best combo stays at the two taps before the Bad.
		Assert.Equal(2, ComboManager.self.GetBestCombo());
		// (int)(100000 x 100|70|10 / 100 / 6)
		Assert.Equal(16666 + 11666 + 1666, ScoreManager.self.GetScore());
	}

	[Fact]
	public void ClearTypeIsFullWhenAllGoodAndPlainWithAMiss()
	{
		// Both notes are tapped 0.14 s early, so both grade Good and none is missed.
		StartChart(Chart(new[] { "0,0.5,0", "1,1.0,0" }, 50f, 60f));
		Tap(0, 2.5f - 0.14f);
		Tap(1, 3.0f - 0.14f);
		Assert.True(RunUntil(() => EndEffect() != null, 15f));
		// All Good with no miss gives the "full" end sprite.
		Assert.Contains(EndEffect().GetComponentsInChildren<UISprite>(true), s => s.spriteName == "14_full_f");
		Assert.True(RunUntil(() => GameObject.Find("PnlResult") != null, 15f));

		// The reply is set again before the reload, so the second run uses the same two notes.
		Server.SetReply("RhythmGames/get_game_data", Chart(new[] { "0,0.5,0", "1,1.0,0" }, 50f, 60f));
		Application.LoadLevel("RhythmGame");
		Assert.True(RunUntil(() => NotesManager.self != null && NotesManager.self.GetPlayBGM(), 30f));
		// Only the second note is tapped, so the first is missed: a plain clear with no "full"
		// sprite.
		Tap(1, 3.0f);
		Assert.True(RunUntil(() => EndEffect() != null, 15f));
		Assert.Contains(EndEffect().GetComponentsInChildren<UISprite>(true), s => s.spriteName == "13_clear_c");
		Assert.DoesNotContain(EndEffect().GetComponentsInChildren<UISprite>(true), s => s.spriteName.StartsWith("14_full_"));
	}

	[Fact]
	public void FeverCountsDownBeforeTurnsOnCountsDownAfterAndTurnsOff()
	{
		// The fever window runs from 2.0 to 8.0 on the music clock.
		RhythmGameManager game = StartChart(Chart(new[] { "0,9.5,0" }, 2.0f, 8.0f));
		UISprite label = (UISprite)GetField(Fever, "SprFever_Label");
		GameObject counter = ((UISprite)GetField(Fever, "SprFever")).gameObject;

		Assert.True(RunUntil(() => game.GetMusicTime() >= 1.0f, 5f));
		Assert.False(NotesManager.self.GetFeverMode());
		// Before the window opens, the first label and the counter show the countdown to fever.
		Assert.Equal("ui_fever_01", label.spriteName);
		Assert.True(counter.activeSelf);

		Assert.True(RunUntil(() => game.GetMusicTime() >= 2.5f, 5f));
		Assert.True(NotesManager.self.GetFeverMode());
		Assert.False(counter.activeSelf);

		Assert.True(RunUntil(() => game.GetMusicTime() >= 4.0f, 5f));
		Assert.True(NotesManager.self.GetFeverMode());
		// Partway through fever, the second label and the counter show the countdown to its end.
		Assert.Equal("ui_fever_02", label.spriteName);
		Assert.True(counter.activeSelf);

		Assert.True(RunUntil(() => game.GetMusicTime() >= 8.5f, 10f));
		Assert.False(NotesManager.self.GetFeverMode());
		Assert.False(counter.activeSelf);
		// One fever window was counted.
		Assert.Equal(1, Fever.GetCount());
	}

	[Fact]
	public void ComboVoiceAt500PlaysOnce()
	{
		// 501 notes that come after the song: every combo voice is loaded, no note interferes.
		string[] notes = new string[501];
		// All notes are due at 100.0, past the end of the 10 s song.
		for (int i = 0; i < notes.Length; i++) notes[i] = (i % 3) + ",100.0,0";
		StartChart(Chart(notes, 50f, 60f));
		AudioSource voice = (AudioSource)GetField(Service<SoundManager>(), "voiceSrc");

		while (ComboManager.self.GetCombo() < 500)
		{
			// The combo is raised directly, one step per frame, so each step can trigger its
			// voice.
			ComboManager.self.AddCombo();
			Frames(1);
		}
		Assert.Equal("s_095_1", Voice);
		Frames(9);
		// After nine more frames the 500-combo voice has played past 0.25 s, so it was started
		// once and not restarted each frame.
		Assert.True(voice.time > 0.25f, "the 500-combo voice restarts every frame");
	}
}
