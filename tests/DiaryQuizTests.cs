using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The diary and quiz: the pages as MenuControl opens them, and the rules they rest on.</summary>
public class DiaryQuizTests : AppTest
{
	// The server's clock (ndate), today but never the 1st, so that a day before it lies in the same month.
	static readonly DateTime Today = DateTime.Today.Day == 1 ? DateTime.Today.AddDays(1) : DateTime.Today;

	static string Day(DateTime d) { return d.ToString("yyyyMMdd"); }

	static string Month(int offset) { return Day(new DateTime(Today.Year, Today.Month, 1).AddMonths(offset)); }

	/// <summary>A get_diary_data answer for a month: stamp rows "yyyyMMdd:login,music,gacha,quiz[,comp]" and events.</summary>
	static string DiaryReply(string clientDay, int isGetItem = 0, string[] rows = null, string events = "", int diamond = 100)
	{
		rows = rows ?? new string[0];
		string data = string.Join(",", rows.Select(r =>
		{
			string[] p = r.Split(':');
			string[] v = p[1].Split(',');
			return "{\"calendar_date\":\"" + p[0] + "\",\"login\":" + v[0] + ",\"music\":" + v[1] + ",\"gacha\":" + v[2] + ",\"quiz\":" + v[3]
				+ ",\"comp_flag\":" + (v.Length > 4 ? v[4] : "null") + "}";
		}));
		int eventCount = events.Length == 0 ? 0 : events.Split("},{").Length;
		return "{\"response_code\":1,\"data\":{\"client_day\":\"" + clientDay + "\",\"is_get_item\":" + isGetItem
			+ ",\"data_count\":" + rows.Length + ",\"data_list\":[" + data + "],\"event_count\":" + eventCount + ",\"event_list\":[" + events + "]},"
			+ "\"user_data\":{\"piece\":30,\"star\":5,\"diamond\":" + diamond + ",\"ndate\":\"" + Today.ToString("yyyy-MM-dd") + " 12:00:00\"}}";
	}

	static string Event(string day, int type, int sort, int id, int isRead, string title)
	{
		return "{\"calendar_date\":\"" + day + "\",\"type\":" + type + ",\"sort_id\":" + sort + ",\"id\":" + id + ",\"is_read\":" + isRead
			+ ",\"read_flag\":1,\"title\":\"" + title + "\",\"link_url\":\"https://a.gameapp.example/news/" + id + "\"}";
	}

	/// <summary>
	/// Answers the next requests on a path in turn: each is held until the test has put the following answer in
	/// place, so the order does not depend on timing.
	/// </summary>
	void Serve(string path, params string[] bodies)
	{
		int before = Server.RequestsTo(path).Count;
		Server.SetStall(path);
		Server.SetReply(path, bodies[0]);
		for (int i = 0; i < bodies.Length; i++)
		{
			Assert.True(RunUntil(() => Server.RequestsTo(path).Count > before + i), "request " + (i + 1) + " to " + path);
			if (i + 1 < bodies.Length) Server.SetReply(path, bodies[i + 1]);
			else Server.SetStall(path, 0);
			Server.ReleaseStalls();
		}
	}

	PnlDiaryControl OpenDiary(params string[] thisPrevNext)
	{
		BootApp();
		DiaryQuizScene.StandInDiary();
		PnlDiaryControl diary = DiaryQuizScene.OpenPage("Diary").GetPnlActive().GetComponent<PnlDiaryControl>();
		Serve("Diarys/get_diary_data", thisPrevNext);
		Assert.True(RunUntil(() => diary.GetLoadEnd() && diary.GetCollisionF() && !BtnManager.self.GetUsedBtn(), 10f), "diary did not finish opening");
		return diary;
	}

	static DiaryBlockManager Center(PnlDiaryControl diary)
	{
		GameObject[] blocks = (GameObject[])GetField(diary, "obj_DiaryManager");
		return blocks[diary.GetManagerCenter()].GetComponent<DiaryBlockManager>();
	}

	static DiaryBlockBase Cell(PnlDiaryControl diary, string day)
	{
		GameObject[] cells = (GameObject[])GetField(Center(diary), "Obj_Block");
		return cells.Select(c => c.GetComponent<DiaryBlockBase>()).Single(c => (string)GetField(c, "blockDay") == day);
	}

	static bool[] Stamps(DiaryBlockBase cell)
	{
		return ((UISprite[])GetField(cell, "sprDayBounus")).Select(s => s.gameObject.activeSelf).ToArray();
	}

	[Fact]
	public void DiaryOpensOnThisMonthShowsStampsAndEventsReadsAnEventAndTurnsMonths()
	{
		string today = Day(Today), first = Month(0), stampDay = first;
		PnlDiaryControl diary = OpenDiary(
			DiaryReply(today, rows: new[] { stampDay + ":1,0,1,0" }, events: Event(today, 3, 2, 12, 0, "新曲追加") + "," + Event(today, 1, 1, 11, 1, "お知らせ")),
			DiaryReply(Month(-1)), DiaryReply(Month(1)));

		var asked = Server.RequestsTo("Diarys/get_diary_data");
		Assert.False(asked[0].Form.ContainsKey("day"));
		Assert.Equal(Month(-1), asked[1].Form["day"]);
		Assert.Equal(Month(1), asked[2].Form["day"]);

		DiaryBlockManager center = Center(diary);
		Assert.Equal(first, center.GetManagerDay());
		Assert.Equal("04_monthly_number" + Today.ToString("MM"), ((UISprite)GetField(center, "sprMonth")).spriteName);
		Assert.Equal("02_Yea_" + Today.Year, ((UISprite)GetField(center, "sprYear")).spriteName);
		// Login and gacha of the stamp day: bits 1 and 4.
		Assert.Equal(new[] { true, false, true, false, true }, Stamps(Cell(diary, stampDay)));
		// Today has an unread news event and a read anime event: icons by sort_id, and the unread mark.
		DiaryBlockBase todayCell = Cell(diary, today);
		UISprite[] icons = (UISprite[])GetField(todayCell, "sprIcon");
		Assert.Equal(new[] { "06_icon00", "06_icon01" }, icons.Where(i => i.gameObject.activeSelf).Select(i => i.spriteName));
		Assert.EndsWith("未", ((UILabel)GetField(todayCell, "lblDay")).text);

		// A tap on today opens the day list; the unread event of the row is read on the server, then opened.
		todayCell.SendMessage("OnClick_Diary");
		DiaryListManager list = ((GameObject)GetField(diary, "obj_listManager")).GetComponent<DiaryListManager>();
		Assert.True(RunUntil(() => list.GetListEnable() && !diary.GetAction_Flag()));
		DiaryListBase row = list.GetComponentsInChildren<DiaryListBase>().Single(r => (string)GetField(r, "listDay") == today);
		UILabel[] titles = (UILabel[])GetField(row, "lblEvent");
		Assert.Equal(new[] { "お知らせ", "新曲追加" }, titles.Take(2).Select(l => l.text));
		Assert.Equal(new[] { false, true }, ((GameObject[])GetField(row, "objNoRead")).Take(2).Select(o => o.activeSelf));
		Server.ClearRequests();
		row.SendMessage("OnClick_Event1");
		Serve("Diarys/get_diary_data", DiaryReply(today, events: Event(today, 3, 2, 12, 1, "新曲追加") + "," + Event(today, 1, 1, 11, 1, "お知らせ")));
		Assert.True(RunUntil(() => Application.OpenedURLs.Count > 0));
		Assert.Equal("12", Server.Last("Diarys/set_read").Form["id"]);
		Assert.Equal(first, Server.Last("Diarys/get_diary_data").Form["day"]);
		Assert.Equal("https://a.gameapp.example/news/12", Application.OpenedURLs.Last());
		Assert.True(Server.Last("Diarys/set_read").Time < Server.Last("Diarys/get_diary_data").Time);

		// Back from the browser the row is refreshed; the list closes, and the arrow turns to next month, which
		// fetches the month after it.
		diary.SendMessage("OnApplicationPause", false);
		Assert.False(((GameObject[])GetField(row, "objNoRead"))[1].activeSelf);
		list.OnClick_BackButton();
		Assert.True(RunUntil(() => !list.gameObject.activeSelf && !diary.GetAction_Flag()));
		Server.ClearRequests();
		((UISprite[])GetField(diary, "sprArrow"))[1].SendMessage("OnClick");
		Serve("Diarys/get_diary_data", DiaryReply(Month(2)));
		Assert.Equal(Month(2), Server.Last("Diarys/get_diary_data").Form["day"]);
		Assert.True(RunUntil(() => diary.GetLoadEnd() && diary.GetCollisionF()));
		Assert.Equal(Month(1), Center(diary).GetManagerDay());
	}

	[Fact]
	public void DiaryPlaysTheDayCompletionAnimationForACompletedDaySinceTheLastVisit()
	{
		string yesterday = Day(Today.AddDays(-1)), today = Day(Today);
		PlayerPrefs.SetString("PnlDiaryControl", yesterday);
		// Rows without the optional comp_flag, and an event without its title and link.
		string reply = DiaryReply(today, rows: new[] { yesterday + ":1,1,1,1", today + ":1,1,1,1" }, events: Event(today, 1, 1, 11, 1, "x"))
			.Replace(",\"comp_flag\":null", "").Replace(",\"title\":\"x\",\"link_url\":\"https://a.gameapp.example/news/11\"", "");
		PnlDiaryControl diary = OpenDiary(reply, DiaryReply(Month(-1)), DiaryReply(Month(1)));

		Transform gem = ((UISprite[])GetField(Cell(diary, today), "sprDayBounus"))[4].transform;
		Assert.Equal(today, PlayerPrefs.GetString("PnlDiaryControl"));
		Assert.True(RunUntil(() => gem.localScale.x > 4f, 5f));
		Assert.True(RunUntil(() => !diary.GetAction_Flag(), 5f));
		Assert.InRange(gem.localScale.x, 1f, 1.2f);
		// The day before the last visit was seen then: no animation for it.
		Assert.Equal(Vector3.one, ((UISprite[])GetField(Cell(diary, yesterday), "sprDayBounus"))[4].transform.localScale);
	}

	[Fact]
	public void DiaryMonthlyDiamondBonusIsClaimedAndCollectedFromTheCompletedDays()
	{
		string today = Day(Today), yesterday = Day(Today.AddDays(-1));
		PnlDiaryControl diary = OpenDiary(DiaryReply(today, isGetItem: 1, rows: new[] { yesterday + ":1,1,1,1", today + ":0,0,0,0,1" }), DiaryReply(Month(-1)), DiaryReply(Month(1)));

		Assert.Equal(Month(0), RunUntilRequest("Diarys/get_diary_item").Form["day"]);
		Serve("Diarys/get_diary_data", DiaryReply(today, rows: new[] { yesterday + ":1,1,1,1", today + ":0,0,0,0,1" }, diamond: 102));
		Assert.Equal(Month(0), Server.Last("Diarys/get_diary_data").Form["day"]);
		DiaryDiaBounus bonus = diary.GetDiaBounus();
		Assert.True(RunUntil(() => (DiaryDiaBounus.ACTION)GetField(bonus, "action") == DiaryDiaBounus.ACTION.DIA_DONE && !bonus.GetDiaActionFlag(), 5f));

		// Dragging over the two gems collects them; then the dialog names the month and the count.
		foreach (string day in new[] { yesterday, today }) Cell(diary, day).SendMessage("OnHoverOver");
		Assert.True(RunUntil(() => ((GameObject)GetField(CommonDialog.self, "dialogWindow")).activeSelf, 5f));
		UILabel item = (UILabel)GetField(CommonDialog.self.GetComponentsInChildren<WgtDialogGetItem>().Single(), "lblText");
		Assert.True(RunUntil(() => item.text.Length > 0));
		Assert.Equal(Today.Month + "月ダイヤボーナス\n虹色ダイヤ×2", item.text);
		Assert.Equal("ダイヤボーナス", ((UILabel)GetField(CommonDialog.self, "lblTitle")).text);
		CommonDialog.self.OnClickOk();
		Assert.True(RunUntil(() => !((GameObject)GetField(diary, "obj_pnlDiaBounus")).activeSelf && diary.GetCollisionF() && !diary.GetAction_Flag()));
		Assert.Equal("102", ((UILabel)GetField(((MenuControl)diary.m_PageBaseMenuControl).GetHeader(), "lblDiaNum")).text);
	}

	PnlQuizControl OpenQuiz()
	{
		BootApp();
		// My page has set the character whose voice the page plays.
		SoundConfig.SetCharID(AppConfig.CardCharID.HASHIBA_NATUKI, false);
		DiaryQuizScene.StandInQuiz();
		PnlQuizControl quiz = DiaryQuizScene.OpenPage("Quiz").GetPnlActive().GetComponent<PnlQuizControl>();
		Assert.True(RunUntil(() => ((GameObject)GetField(quiz, "btnQuizStart")).activeSelf), "quiz title did not show");
		return quiz;
	}

	static string Phase(PnlQuizControl quiz) { return GetField(quiz, "quizPhase").ToString(); }

	/// <summary>Answers each question by its choice number (0: lets the 5 s run out), up to the result rows.</summary>
	void Play(PnlQuizControl quiz, params int[] choices)
	{
		for (int q = 0; q < choices.Length; q++)
		{
			Assert.True(RunUntil(() => Phase(quiz) == "Q_START" && quiz.quizNum == q), "question " + (q + 1));
			float start = Time.realtimeSinceStartup;
			Assert.Equal("第" + (q + 1) + "問", ((UILabel)GetField(((GameObject)GetField(quiz, "objQstCard")).GetComponent<WgtQstCard>(), "LblNumText")).text);
			if (choices[q] > 0)
				((GameObject[])GetField(quiz, "objAnswer")).Take(quiz.answerMax).Select(a => a.GetComponent<WgtAnswer>()).Single(a => (int)GetField(a, "answerId") == choices[q]).SendMessage("OnClick");
			Assert.True(RunUntil(() => Phase(quiz) == "Q_ANSWER_CHECK"));
			float taken = Time.realtimeSinceStartup - start;
			Assert.True(choices[q] > 0 ? taken < 0.5f : taken >= PnlQuizControl.QUIZ_TIME && taken < PnlQuizControl.QUIZ_TIME + 0.2f, "answer time " + taken);
		}
		Assert.True(RunUntil(() => Phase(quiz) == "RESULT" && ((GameObject)GetField(quiz, "wgtResult")).activeSelf, 5f));
	}

	/// <summary>Waits for the reward dialog and its items, then presses OK; returns its title and the items' texts.</summary>
	string[] CloseRewards()
	{
		Assert.True(RunUntil(() => ((GameObject)GetField(CommonDialog.self, "dialogWindow")).activeSelf, 3f), "no reward dialog");
		Func<string[]> texts = () => CommonDialog.self.GetComponentsInChildren<WgtDialogGetItem>().Select(i => ((UILabel)GetField(i, "lblText")).text).ToArray();
		Assert.True(RunUntil(() => texts().All(t => t.Length > 0)), "reward items: " + string.Join("|", texts()));
		string[] shown = new[] { ((UILabel)GetField(CommonDialog.self, "lblTitle")).text }.Concat(texts()).ToArray();
		CommonDialog.self.OnClickOk();
		return shown;
	}

	static string[] Rows(PnlQuizControl quiz)
	{
		return ((GameObject)GetField(quiz, "wgtResult")).GetComponentsInChildren<WgtRsltParts>()
			.Select(r => ((UILabel)GetField(r, "lblDaiNMon")).text + " " + ((UILabel)GetField(r, "lblAns")).text).ToArray();
	}

	[Fact]
	public void QuizTitleShowsTheEventAndTheCost()
	{
		PnlQuizControl quiz = OpenQuiz();

		Assert.True(Server.Last("Ads/get_admob_id").Time < Server.Last("Quizs/get_quiz_data").Time);
		Assert.True(((GameObject)GetField(quiz, "wgtTitle")).activeSelf);
		Assert.True(((GameObject)GetField(quiz, "wgtEventInfo")).activeSelf);
		Assert.Equal("クイズイベント開催中", ((UILabel)GetField(quiz, "lblEventTitle")).text);
		Assert.Equal("1/15 12:00～1/18 23:59", ((UILabel)GetField(quiz, "lblEventTime")).text);
		Assert.Equal("消費    10", ((UILabel)GetField(quiz, "lblCostNum")).text);
		Assert.True(((GameObject)GetField(quiz, "wgtCost")).activeSelf);
		Assert.True(((GameObject)GetField(quiz.m_PageBaseMenuControl, "obj_TutorialDialog")).activeSelf);
	}

	[Fact]
	public void QuizPlaysFiveTimedQuestionsPostsTheAnswersAndShowsTheResult()
	{
		PnlQuizControl quiz = OpenQuiz();

		quiz.OnClick_QuizStartButton();
		RunUntilRequest("Quizs/start_quiz");
		// Right (7日), wrong, time up, right, right.
		Play(quiz, 3, 1, 0, 1, 2);

		Assert.Equal("MywxLDAsMSwy", Server.Last("Quizs/set_quiz_data").Form["score"]);
		Assert.Equal(new[] { 1, 0, -1, 1, 1 }, quiz.resultList);
		Assert.Equal(new[] { "第1問 正解", "第2問 不正解", "第3問 時間切れ", "第4問 正解", "第5問 正解" }, Rows(quiz));
		Assert.Equal(new[] { "アイテムGET!", "正解報酬\nピースx1", "全問正解報酬\nダイヤx5" }, CloseRewards());
		Assert.True(((GameObject)GetField(quiz, "btnNext")).activeSelf);
	}

	[Fact]
	public void QuizRetryStartsAgainAndExitShowsTheAdAndGoesToMyPage()
	{
		PnlQuizControl quiz = OpenQuiz();
		GameObject retry = (GameObject)GetField(quiz, "objRetry");
		quiz.OnClick_QuizStartButton();
		Play(quiz, 2, 2, 2, 2, 2);
		CloseRewards();
		Server.ClearRequests();
		quiz.OnClick_NextButton();
		Assert.True(RunUntil(() => retry.activeSelf));
		Assert.NotNull(Server.Last("Quizs/get_quiz_data"));

		// Yes: charged again, and the quiz starts over from question 1 without the result.
		retry.GetComponent<WgtQuizRetry>().OnClick_YesButton();
		RunUntilRequest("Quizs/start_quiz");
		Assert.True(RunUntil(() => Phase(quiz) == "Q_CARD_IN"));
		Assert.Equal(0, quiz.quizNum);
		Assert.False(((GameObject)GetField(quiz, "wgtResult")).activeSelf);
		Assert.False(retry.activeSelf);

		// All wrong this time: no reward, Next at once.
		Play(quiz, 1, 1, 2, 2, 1);
		Assert.True(RunUntil(() => ((GameObject)GetField(quiz, "btnNext")).activeSelf, 3f));
		Assert.False(((GameObject)GetField(CommonDialog.self, "dialogWindow")).activeSelf);
		quiz.OnClick_NextButton();
		Assert.True(RunUntil(() => retry.activeSelf));
		// No: the interstitial ad with the unit from get_admob_id, then My page.
		SetStatic(typeof(AdMob), "_status", AdMob.STATUS.Init);
		retry.GetComponent<WgtQuizRetry>().OnClick_NoButton();
		Assert.True(RunUntil(() => quiz == null));
		Assert.Equal("MyPage", AppConfig.gotoPageName);
		Assert.Equal("PnlMyPage", ((MenuControl)MenuControl.self).GetPnlActive().name);
		// The stand-in's ad network answers the request with no fill.
		Assert.Equal(AdMob.STATUS.FailedToLoad, AdMob.status);
	}

	[Fact]
	public void QuizStartRefusedWithCode2CanBeTriedAgain()
	{
		PnlQuizControl quiz = OpenQuiz();
		Server.SetReply("Quizs/start_quiz", "{\"response_code\":2,\"data\":{},\"user_data\":{\"piece\":30,\"star\":5,\"diamond\":100,\"ndate\":\"2016-01-15 12:00:00\"}}");

		quiz.OnClick_QuizStartButton();
		RunUntilRequest("Quizs/start_quiz");
		Frames(30);
		Assert.Equal("TITLE_00", Phase(quiz));
		Server.ClearOverrides();
		Server.ClearRequests();
		quiz.OnClick_QuizStartButton();
		RunUntilRequest("Quizs/start_quiz", 2f);
		Assert.True(RunUntil(() => Phase(quiz) == "Q_CARD_IN"));
	}

	[Fact]
	public void QuizPayloadFollowsQuizCountWithTimeUpsAsZeroAndTheResultCodeIsReadFromTheResult()
	{
		PnlQuizControl quiz = OpenQuiz();
		string q = "{\"question\":\"Q\",\"choices_count\":2,\"answer\":2,\"choices0\":\"A\",\"choices1\":\"B\"}";
		string user = ",\"user_data\":{\"piece\":30,\"star\":5,\"diamond\":100,\"ndate\":\"2016-01-15 12:00:00\"}}";
		Server.SetReply("Quizs/start_quiz", "{\"response_code\":1,\"data\":{\"quiz_count\":3,\"quiz_data\":[" + q + "," + q + "," + q + "]}" + user);
		Server.SetReply("Quizs/set_quiz_data", "{\"response_code\":7,\"data\":{\"normal_item_count\":0,\"perfect_item_count\":0}" + user);
		string log = Logged(() =>
		{
			quiz.OnClick_QuizStartButton();
			Play(quiz, 0, 2, 0);
		});

		Assert.Equal("MCwyLDA=", Server.Last("Quizs/set_quiz_data").Form["score"]);
		Assert.Equal(new[] { "第1問 時間切れ", "第2問 正解", "第3問 時間切れ" }, Rows(quiz));
		Assert.Contains("CB_QUIZ_DATA() code = 7", log);
		// No reward items: Next straight away.
		Assert.True(RunUntil(() => ((GameObject)GetField(quiz, "btnNext")).activeSelf, 3f));
	}

	[Fact]
	public void DiaryDateRulesMonthKeysWeekdaysAndLimits()
	{
		PnlDiaryControl diary = OpenDiary(DiaryReply(Day(Today)), DiaryReply(Month(-1)), DiaryReply(Month(1)));

		// Month keys: a month of another year is cached apart from the same month of any other year.
		diary.SetJsonDic(Month(-12), LitJson.JsonMapper.ToObject(DiaryReply(Month(-12), rows: new[] { Month(-12) + ":1,0,0,0" })));
		Assert.Equal(1, diary.GetDataCount(Month(-12)));
		Assert.Null(diary.GetJsonData(Month(-24)));
		Assert.Equal(-1, diary.GetDataCount(Month(-24)));
		Assert.Equal(0, diary.GetEventCount(Month(-24)));
		Assert.Equal(0, diary.GetDataCount(Month(1)));
		// Month steps carry across the year; the day is set to 01.
		Assert.Equal("20151201", diary.GetManagerDay(-1, "20160115"));
		Assert.Equal("20170101", diary.GetManagerDay(1, "20161231"));
		// Zeller (0 = Sunday) against the calendar, and month lengths with leap years.
		for (DateTime d = new DateTime(2015, 12, 1); d < new DateTime(2017, 3, 1); d = d.AddDays(1))
			Assert.Equal((int)d.DayOfWeek, diary.GetCalcDayOfTheWeek(d.Year, d.Month, d.Day));
		Assert.Equal(29, diary.GetMonthDay("20160201"));
		Assert.Equal(28, diary.GetMonthDay("20170201"));
		Assert.Equal(29, diary.GetAfterMonthDay("20160301"));
		Assert.Equal(31, diary.GetAfterMonthDay("20160101"));
		// Browsing: never into 2015 before December, never past two months ahead; an event counts as current until
		// the end of its day.
		Assert.False(diary.GetLimitDay("20151101"));
		Assert.True(diary.GetLimitDay(Month(2)));
		Assert.False(diary.GetLimitDay(Month(3)));
		Assert.True(diary.GetTime(Day(Today)));
		Assert.False(diary.GetTime(Day(Today.AddDays(-1))));
	}

	[Fact]
	public void DiaryCellsShowCompleteDaysAndTheListShowsWeekdaysAndTheMonthsDays()
	{
		string first = Month(0), today = Day(Today);
		PnlDiaryControl diary = OpenDiary(DiaryReply(today, rows: new[] { first + ":1,1,0,1", today + ":0,0,0,0,1" }), DiaryReply(Month(-1)), DiaryReply(Month(1)));

		// Not all four: the stamps over a dimmed mark; comp_flag 1: the complete mark alone, at full colour.
		Assert.Equal(new Color(0f, 0f, 0f, 0.3f), ((UISprite[])GetField(Cell(diary, first), "sprDayBounus"))[4].color);
		Assert.Equal(new[] { false, false, false, false, true }, Stamps(Cell(diary, today)));
		Assert.Equal(Color.white, ((UISprite[])GetField(Cell(diary, today), "sprDayBounus"))[4].color);

		DiaryListManager list = ((GameObject)GetField(diary, "obj_listManager")).GetComponent<DiaryListManager>();
		DiaryListBase[] rows = list.GetComponentsInChildren<DiaryListBase>(true);
		Assert.Equal(31, rows.Length);
		DateTime day1 = new DateTime(Today.Year, Today.Month, 1);
		DiaryListBase row1 = rows.Single(r => (string)GetField(r, "listDay") == first);
		string[] week = { "日", "月", "火", "水", "木", "金", "土" };
		Assert.Equal(Today.Month + "/1", ((UILabel)GetField(row1, "lblDay")).text);
		Assert.Equal("(" + week[(int)day1.DayOfWeek] + ")", ((UILabel)GetField(row1, "lblWeek")).text);
		Assert.Equal(DateTime.DaysInMonth(Today.Year, Today.Month), rows.Count(r => r.gameObject.activeSelf));
	}
}
