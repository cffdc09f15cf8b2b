using System;
using System.IO;
using System.Text;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>Issue 9: the rhythm game (scene "RhythmGame") and its pages (MusicList, Result) in "Menu".</summary>
public class RhythmGameTests : AppTest, IDisposable
{
	public RhythmGameTests()
	{
		RhythmGameScene.Register();
	}

	public void Dispose()
	{
		RhythmGameScene.Unregister();
	}

	// ------------------------------------------------------------------ helpers

	/// <summary>Boots, gives the song 10 s of sound, loads "RhythmGame" and runs until the notes start.</summary>
	RhythmGameManager StartGame(float songSeconds = 10f)
	{
		BootApp();
		Server.SetAsset("m_001_l", GameServer.SilentWav(songSeconds));
		Application.LoadLevel("RhythmGame");
		Assert.True(RunUntil(() => NotesManager.self != null && NotesManager.self.GetPlayBGM(), 30f), "the notes did not start");
		return RhythmGameManager.self;
	}

	static AudioSource Bgm { get { return Service<SoundManager>().getBgmAudioSource(); } }

	/// <summary>Runs until the note clock reaches the time, then presses (and, unless held, releases) the lane.</summary>
	static void Tap(int lane, float at, bool hold = false)
	{
		Assert.True(RunUntil(() => RhythmGameManager.self.GetMusicTime() >= at, 15f), "clock did not reach " + at);
		GameObject button = RhythmGameScene.LaneButton(lane);
		button.SendMessage("OnPress", true);
		if (!hold) button.SendMessage("OnPress", false);
		Console.WriteLine("DBG tap " + lane + " at " + RhythmGameManager.self.GetMusicTime() + " p" + NotesManager.self.GetPefectCnt() + " g" + NotesManager.self.GetGoodCnt() + " m" + NotesManager.self.GetMissCnt());
	}

	static void Release(int lane, float at)
	{
		Assert.True(RunUntil(() => RhythmGameManager.self.GetMusicTime() >= at, 15f), "clock did not reach " + at);
		RhythmGameScene.LaneButton(lane).SendMessage("OnPress", false);
	}

	static EffectGameEnd EndEffect() { return GameObject.Find("GameEndObj").GetComponentInChildren<EffectGameEnd>(); }

	/// <summary>A get_game_data reply with the given notes ("lane,time,type" each), fever window and BPM.</summary>
	static string Chart(string[] notes, float feverStart, float feverEnd, int bpm = 120)
	{
		StringBuilder n = new StringBuilder();
		for (int i = 0; i < notes.Length; i++)
		{
			string[] p = notes[i].Split(',');
			n.Append(i == 0 ? "" : ",").Append("{\\\"id\\\":" + (i + 1) + ",\\\"lane\\\":" + p[0] + ",\\\"time\\\":" + p[1] + ",\\\"type\\\":" + p[2] + "}");
		}
		return "{\"response_code\":1,\"data\":{\"msid\":101,\"title\":\"T\",\"artist\":\"A\",\"char_asset_name\":\"char_001\","
			+ "\"jacket_asset_name\":\"j_001\",\"music_asset_name\":\"m_001\",\"difficulty_id\":0,\"difficulty_num\":1,"
			+ "\"GAME_SCORE_LIST\":{\"0\":[100,70,10],\"1\":[150,105,15]},\"combo\":" + notes.Length + ",\"GAME_MAX_BASE_SCORE\":100000,"
			+ "\"notes\":\"{\\\"noteData\\\":[" + n + "],\\\"feverCount\\\":1,\\\"fever\\\":{\\\"start\\\":[" + feverStart + "],\\\"end\\\":[" + feverEnd + "]},\\\"BPM\\\":" + bpm + "}\"},"
			+ "\"user_data\":{\"piece\":30,\"star\":5,\"diamond\":100,\"ndate\":\"2016-01-15 12:00:00\"}}";
	}

	// ------------------------------------------------------------------ jobs: the game

	[Fact]
	public void LoadChartFillsGameDataFromGetGameData()
	{
		RhythmGameManager game = StartGame();

		Assert.NotNull(Server.Last("RhythmGames/get_game_data"));
		RhythmGameData data = game.GetRhythmData();
		Assert.Equal("101", data.msId);
		Assert.Equal(1, data.char_id);
		Assert.Equal(11, data.notesArray.Length);
		Assert.Equal(new[] { 1, 5, 1 }, new[] { data.notesArray[4].tapPoint + 0, data.notesArray[4].id, data.notesArray[4].notesType });
		Assert.Equal(3.5f, data.notesArray[5].createTime);
		Assert.Equal(new[] { 1.0f }, data.feverStartTime);
		Assert.Equal(new[] { 7.0f }, data.feverEndTime);
		Assert.Equal(120, data.BPM);
		// (int)(100000 x pct / 100 / 11)
		Assert.Equal(new[] { 9090, 6363, 909 }, data.tapScoreData_normal);
		Assert.Equal(new[] { 13636, 9545, 1363 }, data.tapScoreData_fever);
	}

	[Fact]
	public void PerfectTapKeepsTheMusicPlaying()
	{
		RhythmGameManager game = StartGame();

		Tap(0, 2.5f);
		Frames(3);

		Assert.Equal(1, NotesManager.self.GetPefectCnt());
		Assert.True(Bgm.isPlaying, "the music stopped at a good tap");
		float before = game.GetMusicTime();
		Frames(10);
		Assert.True(game.GetMusicTime() > before);
	}

	[Fact]
	public void WholeRunEndsWithPerfectClearPostsResultAndOpensResultPage()
	{
		StartGame();
		float[] hits = { 2.5f, 3.0f, 3.5f, 4.0f };
		int[] lanes = { 0, 1, 2, 0 };
		for (int i = 0; i < hits.Length; i++) Tap(lanes[i], hits[i]);
		Tap(1, 4.5f, hold: true);
		Release(1, 5.5f);
		float[] rest = { 6.0f, 6.5f, 7.0f, 7.5f, 8.0f };
		int[] restLanes = { 2, 0, 1, 2, 0 };
		for (int i = 0; i < rest.Length; i++) Tap(restLanes[i], rest[i]);
		Frames(2);
		int score = ScoreManager.self.GetScore();
		Server.SetReply("RhythmGames/set_game_result", File.ReadAllText(Path.Combine(Server.RepliesDirectory, "RhythmGames", "set_game_result.json"))
			.Replace("\"high_score\":85000", "\"high_score\":" + score));

		Assert.Equal(11, NotesManager.self.GetPefectCnt());
		Assert.Equal(11, ComboManager.self.GetBestCombo());
		Assert.True(RunUntil(() => EndEffect() != null, 5f));
		Assert.Contains(EndEffect().GetComponentsInChildren<UISprite>(true), s => s.spriteName == "12_perfect_p");

		RecordedRequest result = RunUntilRequest("RhythmGames/set_game_result", 10f);
		Assert.Equal("101,11,11," + score, Encoding.UTF8.GetString(Convert.FromBase64String(result.Form["score"])));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu" && GameObject.Find("PnlResult") != null, 10f));
		Assert.Equal("Result", AppConfig.gotoPageName);
		PnlResultControl page = GameObject.Find("PnlResult").GetComponent<PnlResultControl>();
		Assert.True(RunUntil(() => ((GameObject)GetField(page, "BtnNext")).activeSelf, 15f), "the scores were not counted up");
		Assert.Equal("はじまりのメロディ", ((UILabel)GetField(page, "lblTitle")).text);
		Assert.Equal("[6f6f6f]0[-][e2aa00]11[-]", ((UILabel)GetField(page, "lblPerfectNum")).text);
		Assert.Equal("[6f6f6f]0[-][ff3366]11[-]", ((UILabel)GetField(page, "lblComboNum")).text);
		Assert.True(((UISprite)GetField(page, "sprNewRecord")).gameObject.activeSelf);
		Assert.Equal("perfect", ((UISprite)GetField(page, "sprComboStatus")).spriteName);
		UISprite[] digits = (UISprite[])GetField(((GameObject[])GetField(page, "scoreObj"))[5].GetComponent<WgtScore>(), "sprScore");
		// 9 perfects in the fever window (13636) and 2 after it (9090); a leading zero is the blank digit 10.
		Assert.Equal(140904, score);
		Assert.Equal("10,1,4,0,9,0,4", string.Join(",", Array.ConvertAll(digits, d => d.spriteName.Substring("number_s_".Length))));
		Assert.Equal("s", ((UISprite)GetField(WgtLevelPage.self, "sprLevel")).spriteName);
	}
}
