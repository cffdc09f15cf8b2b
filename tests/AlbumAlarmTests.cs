/*
 * Tests drive the album and alarm pages built by AlbumAlarmScene by calling their handlers
 * directly. Each test seeds server replies or PlayerPrefs keys, boots the app and opens a page
 * with OpenPage. It then waits with RunUntil or Frames for loading and tweens to finish. Results
 * are checked through labels, PlayerPrefs, the voice AudioSource and LocalNotify's scheduled
 * pushes, with private fields read by name through GetField. Next and Label reproduce the page's
 * time text so that dialog texts can be compared exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The album (cards, details, voices) and the alarm (settings, voice sets, scheduled pushes).</summary>
public class AlbumAlarmTests : AppTest
{
	// ---------------------------------------------------------------- helpers

	static string Nick(int c) { return AppConfig.nickName[(AppConfig.CardCharID)c]; }

	static SoundManager Sound { get { return Service<SoundManager>(); } }

	/// <summary>
	/// Reads the private voiceSrc by name, so a rename fails only when a test runs.
	/// </summary>
	static AudioSource VoiceSrc { get { return (AudioSource)GetField(Sound, "voiceSrc"); } }

	/// <summary>
	/// CommonDialog.self is one shared dialog, so these getters show whatever the last opened
	/// dialog wrote.
	/// </summary>
	static string DialogTitle { get { return ((UILabel)GetField(CommonDialog.self, "lblTitle")).text; } }

	static string DialogText { get { return ((UILabel)GetField(CommonDialog.self, "lblText")).text; } }

	/// <summary>
	/// GetComponentInChildren skips inactive objects, so null here means the panel is not open or
	/// is hidden. The tests rely on that to check that a dialog closed.
	/// </summary>
	static T Opened<T>() where T : Component { return GameObject.Find("Camera").GetComponentInChildren<T>(); }

	/// <summary>Cards with ids 1..n: character (i % 4) + 1, rarity i % 3, owned when given.</summary>
	void CardReply(int n, Func<int, bool> owned)
	{
		// data is an object keyed "0" to "n-1" rather than an array, and each entry ends in a
		// comma so card_count can follow. For i = 4 this gives id 5, char_id 1, rare_id 1 and
		// asset "c_00005_1", with owned asked about id 5.
		var sb = new StringBuilder("{\"response_code\":1,\"data\":{");
		for (int i = 0; i < n; i++)
			sb.Append($"\"{i}\":{{\"id\":{i + 1},\"char_id\":{i % 4 + 1},\"rare_id\":{i % 3},\"is_get\":{(owned(i + 1) ? 1 : 0)},\"name\":\"card{i + 1}\",\"asset_name\":\"c_{i + 1:D5}_{i % 3}\"}},");
		sb.Append($"\"card_count\":{n}}},\"user_data\":{{\"piece\":1,\"star\":2,\"diamond\":3,\"ndate\":\"2016-01-15 12:00:00\"}}}}");
		// Must run before the album opens, because the page fetches the list while loading.
		Server.SetReply("Cards/get_card_list", sb.ToString());
	}

	/// <summary>n owned voices of card 1 by character 1, ids 1..n.</summary>
	void VoiceReply(int n)
	{
		// Every voice targets card 1 and character 1; for i = 7 this gives id 8, message "line8"
		// and asset "v_01001_0008", which the paging test matches.
		var sb = new StringBuilder("{\"response_code\":1,\"data\":{");
		for (int i = 0; i < n; i++)
			sb.Append($"\"{i}\":{{\"id\":{i + 1},\"target_id\":1,\"char_id\":1,\"is_get\":1,\"message\":\"line{i + 1}\",\"asset_name\":\"v_01001_{i + 1:D4}\"}},");
		sb.Append($"\"voice_count\":{n}}},\"user_data\":{{\"piece\":1,\"star\":2,\"diamond\":3,\"ndate\":\"2016-01-15 12:00:00\"}}}}");
		Server.SetReply("Cards/get_voice_list", sb.ToString());
	}

	PnlAlbumControl OpenAlbum()
	{
		BootApp();
		PnlAlbumControl page = AlbumAlarmScene.OpenPage<PnlAlbumControl>("Album");
		Assert.NotNull(page);
		// Loading counts as done only once icons exist and Loadflag has cleared; it fails with a
		// message after 20 s.
		Assert.True(RunUntil(() => Icons(page).Count > 0 && !page.Loadflag, 20f), "album did not load");
		return page;
	}

	static List<GameObject> Icons(PnlAlbumControl page) { return (List<GameObject>)GetField(page, "icon"); }

	static AlbumCardData CardOf(GameObject icon) { return (AlbumCardData)GetField(icon.GetComponent<IconMove>(), "cardData"); }

	/// <summary>The ids of the icons that show a card, in grid order.</summary>
	static List<int> ShownIds(PnlAlbumControl page)
	{
		// The grid always holds its icon slots; a slot without a card keeps its UITexture
		// disabled. Filtering on enabled therefore makes a short last page yield a short list.
		return Icons(page).Where(i => i.GetComponent<UITexture>().enabled).Select(i => CardOf(i).id).ToList();
	}

	static string PageLabel(PnlAlbumControl page) { return ((UILabel)GetField(page, "PageNumberText")).text; }

	/// <summary>Opens the search dialog, taps the given items and OK, then waits for the grid to be built.</summary>
	static void Search(PnlAlbumControl page, params string[] items)
	{
		page.OnClickSearch();
		AlbumDialog dialog = Opened<AlbumDialog>();
		// SendMessage calls OnClickItem plus the key, e.g. "OnClickItem05", by name, so an unknown
		// key fails only at run time.
		foreach (string item in items) dialog.SendMessage("OnClickItem" + item);
		dialog.OnClickOk();
		// OK starts a rebuild, and the helper returns only after Loadflag clears.
		Assert.True(RunUntil(() => !page.Loadflag, 10f));
	}

	PnlAlarmControl OpenAlarm()
	{
		BootApp();
		PnlAlarmControl page = AlbumAlarmScene.OpenPage<PnlAlarmControl>("Alarm");
		Assert.NotNull(page);
		// Waits until every entry of seDic_ is filled, then gives 40 more frames before any
		// handler is called.
		Assert.True(RunUntil(() => page.seDic_ != null && page.seDic_.Values.All(c => c != null), 10f), "alarm did not load");
		Frames(40);
		return page;
	}

	static LocalNotify Notify { get { return Service<LocalNotify>(); } }

	/// <summary>The next hour:minute after now, as the scheduling rule gives it (strictly earlier is tomorrow).</summary>
	static DateTime Next(int hour, int minute)
	{
		// Compares against now with seconds dropped. At 14:20, Next(9, 0) gives tomorrow 9:00 and
		// Next(16, 5) gives today 16:05.
		DateTime t = DateTime.Today.AddHours(hour).AddMinutes(minute);
		DateTime now = DateTime.Now;
		return t < DateTime.Today.AddHours(now.Hour).AddMinutes(now.Minute) ? t.AddDays(1) : t;
	}

	/// <summary>
	/// Month, day, hour and minute are not zero-padded, so hour 7 minute 5 gives "7時 5分". This
	/// differs from the page's "07 : 05" timer label.
	/// </summary>
	static string Label(DateTime t) { return t.Month + "月 " + t.Day + "日  " + t.Hour + "時 " + t.Minute + "分\nに"; }

	static void SaveAlarm(int flag, int hour, int minute, int snooze, int set, int chara)
	{
		int[] v = { flag, hour, minute, snooze, set, chara };
		// Keys PnlAlarmControl00 to 05 hold flag, hour, minute, snooze, voice set and character in
		// that order. The "0" + i pattern only works for single-digit i.
		for (int i = 0; i < 6; i++) PlayerPrefs.SetInt("PnlAlarmControl0" + i, v[i]);
	}

	// ---------------------------------------------------------------- album jobs

	[Fact]
	public void AlbumListLinksVoicesAndShowsSavedFilterAndOrder()
	{
		PlayerPrefs.SetInt("PnlAlbumControl01", 1);	// by rarity
		PlayerPrefs.SetInt("PnlAlbumControl03", 1);	// owned only
		PnlAlbumControl page = OpenAlbum();

		Assert.NotNull(Server.Last("Cards/get_card_list"));
		Assert.NotNull(Server.Last("Cards/get_voice_list"));
		Assert.Equal(20, Icons(page).Count);
		// Card 2 comes first because it is the only rarity-1 card shown.
		Assert.Equal(new[] { 2, 1, 4 }, ShownIds(page));	// rarity 1, then 0; card 3 is not owned
		Assert.Equal("1 / 1", PageLabel(page));
		List<GameObject> icons = Icons(page);
		// Grid icons use the "_m" picture; the detail panel later checks for "_l".
		Assert.Contains("c_02001_1_m", icons[0].GetComponent<UITexture>().mainTexture.name);
		// Card 1 carries its two voices (target_id 1): the speaker badge of its character shows.
		GameObject speaker = (GameObject)GetField(icons[1].GetComponent<IconMove>(), "Voice");
		// icons[1] is card 1 here because the rarity order put card 2 first.
		Assert.Equal(2, CardOf(icons[1]).voice_size);
		Assert.True(speaker.activeSelf);
		Assert.Equal("speaker_ss_02", speaker.GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void AlbumOwnedOnlyWithNoneOwnedShowsNoCardsDialog()
	{
		CardReply(3, id => false);
		PlayerPrefs.SetInt("PnlAlbumControl03", 1);
		BootApp();
		PnlAlbumControl page = AlbumAlarmScene.OpenPage<PnlAlbumControl>("Album");

		// No icon ever gets a card here, so the wait is on the dialog title instead of on icons.
		Assert.True(RunUntil(() => DialogTitle == "カードがありません", 20f));
		Assert.Equal(0, page.IsGet);
		CommonDialog.self.OnClickOk();	// OK opens the search dialog
		Assert.NotNull(Opened<AlbumDialog>());
	}

	[Fact]
	public void AlbumSearchDialogOkSavesChoicesAndRebuildsList()
	{
		PnlAlbumControl page = OpenAlbum();
		Assert.Equal(new[] { 1, 2, 3, 4 }, ShownIds(page));

		Search(page, "00", "05", "08", "09");	// all characters, by ID, descending, owned only

		// Keys 00 to 03 are read back after OK to show the four choices were saved.
		Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { "00", "01", "02", "03" }.Select(k => PlayerPrefs.GetInt("PnlAlbumControl" + k)));
		Assert.Equal(new[] { 4, 2, 1 }, ShownIds(page));
		Assert.Null(Opened<AlbumDialog>());
	}

	[Fact]
	public void TappingOwnedCardOpensDetailWithLargePictureAndVoiceLines()
	{
		PnlAlbumControl page = OpenAlbum();
		List<GameObject> icons = Icons(page);

		icons[2].GetComponent<IconMove>().OnClickIcon();	// card 3 is not owned: nothing opens
		Frames(2);
		Assert.Null(Opened<PnlAlbumDetailControl>());

		icons[0].GetComponent<IconMove>().OnClickIcon();
		PnlAlbumDetailControl detail = Opened<PnlAlbumDetailControl>();
		UITexture picture = (UITexture)GetField(detail, "MainTexture");
		// The large picture loads asynchronously, so the title and texture name are checked only
		// after it arrives.
		Assert.True(RunUntil(() => picture.mainTexture != null, 10f));
		Assert.Equal("はじまりの朝", ((UILabel)GetField(detail, "Title")).text);
		Assert.Contains("c_01001_0_l", picture.mainTexture.name);
		Assert.Equal(2, ((AudioClip[])GetField(detail, "voiceClip")).Length);

		detail.OnClickVoiceText();
		Assert.Equal("ボイステキスト", DialogTitle);
		// Each voice row's labels are joined with "|" so speaker and line compare as one string.
		string[] rows = CommonDialog.self.GetComponentsInChildren<WgtDialogGetItemVoice>()
			.Select(w => string.Join("|", ((UILabel[])GetField(w, "lblText")).Select(l => l.text))).ToArray();
		Assert.Equal(new[] { Nick(1) + "|「おはよう！」", Nick(1) + "|「今日もいい天気だね。一緒に出かけようよ！」" }, rows);
	}

	[Fact]
	public void CardZoomPlaysClipsInTurnWithBgmLoweredThenRestored()
	{
		PnlAlbumControl page = OpenAlbum();
		Icons(page)[0].GetComponent<IconMove>().OnClickIcon();
		PnlAlbumDetailControl detail = Opened<PnlAlbumDetailControl>();
		// The zoom is opened only after both clips of the detail panel have loaded.
		Assert.True(RunUntil(() => GetField(detail, "voiceClip") != null, 10f));
		// bgmVol is captured as the volume the BGM must return to afterwards.
		float bgm = Sound.bgmVol;

		detail.OnClickVoice();
		PnlAlbumVoiceControl zoom = Opened<PnlAlbumVoiceControl>();
		var played = new List<string>();
		bool lowered = false;
		Assert.True(RunUntil(() =>
		{
			// A name is added only when the playing clip differs from the last one recorded, so a
			// clip spanning many frames counts once.
			if (VoiceSrc.isPlaying && (played.Count == 0 || played[^1] != VoiceSrc.clip.name)) played.Add(VoiceSrc.clip.name);
			// lowered latches: one frame at 0.1 is enough.
			lowered |= Sound.bgmSrc.volume == 0.1f;
			// Done when both clips have played and the source is idle with its clip cleared.
			return played.Count == 2 && !VoiceSrc.isPlaying && VoiceSrc.clip == null;
		}, 20f));

		Assert.Equal(2, played.Count);
		Assert.Contains("v_01001_0001", played[0]);
		Assert.Contains("v_01001_0002", played[1]);
		Assert.True(lowered);
		Assert.Equal(bgm, Sound.bgmSrc.volume);
		// The zoomed picture ends at scale 1.2, compared to two decimal places.
		Assert.Equal(1.2f, ((GameObject)GetField(zoom, "MainTexture")).transform.localScale.x, 2);
	}

	[Fact]
	public void VoiceListShowsOwnedLinesPlaysOneAndAllTurningPagesAndStops()
	{
		PnlAlbumControl page = OpenAlbum();
		page.OnClickVoiceList();
		PnlAlbumVoiceList list = null;
		Assert.True(RunUntil(() => (list = Opened<PnlAlbumVoiceList>()) != null, 5f));
		GameObject parent = (GameObject)GetField(list, "VoiceListItemParent");
		// The parent has six children but only four carry VoiceListItem, and the wait requires
		// both counts.
		Assert.True(RunUntil(() => parent.transform.childCount == 6 && parent.GetComponentsInChildren<VoiceListItem>().Length == 4, 10f));

		VoiceListItem[] items = parent.GetComponentsInChildren<VoiceListItem>();
		// A long line is cut with "..." in its row; the full text appears in NowVoiceText when
		// tapped.
		Assert.Equal(new[] { Nick(1) + "「おはよう！」", Nick(1) + "「今日もいい天気だね。...", Nick(2) + "「また明日ね。」", Nick(4) + "「虹が出てるよ。」" },
			items.Select(i => ((UILabel)GetField(i, "VoiceText")).text));
		Assert.Equal("1 / 1", ((UILabel)GetField(list, "PageText")).text);

		// One line on tap: its full text shows, it plays with the BGM lowered, then everything is restored.
		float bgm = Sound.bgmVol;
		items[1].OnClickVoiceTextUpdata();
		Assert.Equal(Nick(1) + "「今日もいい天気だね。一緒に出かけようよ！」", ((UILabel)GetField(list, "NowVoiceText")).text);
		Assert.True(RunUntil(() => VoiceSrc.isPlaying, 2f));
		Assert.Contains("v_01001_0002", VoiceSrc.clip.name);
		Assert.Equal(0.1f, Sound.bgmSrc.volume);
		// ButtonPlay coming back marks the end of playback.
		Assert.True(RunUntil(() => ((GameObject)GetField(list, "ButtonPlay")).activeSelf, 10f));
		Assert.Equal(bgm, Sound.bgmSrc.volume);

		// Play all, then stop part way.
		list.OnClickContinuityPlay();
		// Play-all starts with the first row's clip.
		Assert.True(RunUntil(() => VoiceSrc.isPlaying, 2f));
		Assert.Contains("v_01001_0001", VoiceSrc.clip.name);
		Assert.True(((GameObject)GetField(list, "ButtonStop")).activeSelf);
		list.OnClickStop();
		// Stop takes effect at once, with no frames run in between.
		Assert.False(VoiceSrc.isPlaying);
		Assert.True(((GameObject)GetField(list, "ButtonPlay")).activeSelf);
		Assert.Equal(bgm, Sound.bgmSrc.volume);
	}

	// ---------------------------------------------------------------- alarm jobs

	[Fact]
	public void AlarmPageLoadsSettingsAndEachControlSavesItsKey()
	{
		// Alarm on at 7:30 with snooze, voice set 1 and character 2.
		SaveAlarm(1, 7, 30, 1, 1, 2);
		PnlAlarmControl page = OpenAlarm();

		// The page pads the timer to two digits, unlike Label.
		Assert.Equal("07 : 30", ((UILabel)GetField(page, "TimerLabel")).text);
		Assert.Equal("まっつんボイス", ((UILabel)GetField(page, "VoiceSetName")).text);
		Assert.Equal(1f, ((UISlider)GetField(page, "OnOffSwitch")).value);
		Assert.Equal(1f, ((UISlider)GetField(page, "SnoozeSwitch")).value);

		// Time dialog: the wheels centred on an hour 12 h from now and 05, then save.
		int h = (DateTime.Now.Hour + 12) % 24;
		page.OnClickTime();
		PnlAlarmSetControl set = Opened<PnlAlarmSetControl>();
		Frames(1);
		foreach (var (wheel, value) in new[] { ("Hour", h.ToString("D2")), ("Minute", "05") })
		{
			Transform w = ((GameObject)GetField(set, wheel)).transform;
			w.GetComponent<UICenterOnChild>().CenterOn(w.Find(value));
		}
		set.OnClickSave();
		Assert.Equal(new[] { 1, h, 5, 1, 1, 2 }, Enumerable.Range(0, 6).Select(i => PlayerPrefs.GetInt("PnlAlarmControl0" + i)));
		Assert.Equal(h.ToString("D2") + " : 05", ((UILabel)GetField(page, "TimerLabel")).text);
		Assert.Equal("時間セット", DialogTitle);
		Assert.Equal(Label(Next(h, 5)) + "時間を設定しました。", DialogText);
		CommonDialog.self.OnClickOk();

		// The switches save their own key only.
		PlayerPrefs.SetInt("PnlAlarmControl01", 9);
		page.OnReleaseOnOffSwitch();
		page.OnReleaseSnoozeSwitch();
		// Both switches went from 1 to 0, and the minute saved earlier is untouched.
		Assert.Equal(new[] { 0, 9, 5, 0 }, Enumerable.Range(0, 4).Select(i => PlayerPrefs.GetInt("PnlAlarmControl0" + i)));
		Assert.Equal(0f, ((UISlider)GetField(page, "OnOffSwitch")).value);
		// The second on/off release turns the alarm back on and shows the set-alarm dialog for the
		// saved time.
		page.OnReleaseOnOffSwitch();
		Assert.Equal(1, PlayerPrefs.GetInt("PnlAlarmControl00"));
		Assert.Equal("アラームセット", DialogTitle);
		Assert.Equal(Label(Next(h, 5)) + "アラームを設定しました。", DialogText);
		CommonDialog.self.OnClickOk();

		// Voice set and character, chosen in the voice panel's dialogs.
		page.OnClickVoiceSet();
		PnlAlarmVoiceSet voices = Opened<PnlAlarmVoiceSet>();
		Frames(40);
		voices.OnClickSelectSet();
		AlarmSetDialog setDialog = Opened<AlarmSetDialog>();
		Assert.Equal(new[] { "おはようセット", "タイマーセット" }, setDialog.GetComponentsInChildren<AlarmSetDialogItem>().Select(i => ((UILabel)GetField(i, "ItemName")).text));
		setDialog.GetComponentsInChildren<AlarmSetDialogItem>()[0].OnClickItem();
		setDialog.OnClickOk();
		// Picking the first row of the set dialog stores voice set 0.
		Assert.Equal(0, PlayerPrefs.GetInt("PnlAlarmControl04"));
		voices.OnClickSelect();
		AlarmCharcterDialog chara = Opened<AlarmCharcterDialog>();
		chara.OnClickItem03();
		chara.OnClickOk();
		Assert.Equal(3, PlayerPrefs.GetInt("PnlAlarmControl05"));
		Frames(10);
		// After choosing character 3, each listed asset ends in "_3".
		Assert.Equal(new[] { "a_00001_3", "a_00002_3", "a_00003_3" },
			((GameObject)GetField(voices, "VoiceListItemParent")).GetComponentsInChildren<VoiceListItem>().Select(i => i.Voice.asset_name));
	}

	[Fact]
	public void LeavingWithAlarmOnCancelsOldPushesAndSchedulesAlarmAndSnooze()
	{
		DateTime at = DateTime.Now.AddHours(2);
		SaveAlarm(1, at.Hour, at.Minute, 1, 0, 2);
		PnlAlarmControl page = OpenAlarm();
		// An extra push exists before leaving; the count of exactly two afterwards shows it was
		// cancelled.
		Notify.addLocalPush(DateTime.Now, "old", "old", "old");

		page.OnClickReturn();

		DateTime when = Next(at.Hour, at.Minute);
		Assert.Equal(2, Notify.ScheduledPushes.Count);
		// The snooze push comes five minutes after the alarm push.
		Assert.Equal(new[] { when, when.AddMinutes(5) }, Notify.ScheduledPushes.Select(p => p.time));
		foreach (LocalNotify.Push p in Notify.ScheduledPushes)
		{
			// The body picks the line, and its index n fixes the sound a_0000{n+1}_2 for character
			// 2.
			int n = new[] { "おはよう。朝だよ", "そろそろ起きようか", "今日も一日がんばろう" }.ToList().IndexOf(p.body);
			Assert.True(n >= 0, p.body);
			Assert.Equal($"alarm/Android/a_0000{n + 1}_2.mp3", p.soundPath);
			Assert.Equal(Nick(2), p.title);
		}
		Assert.Equal(when.Month + "月 " + when.Day + "日  " + when.Hour + "時 " + when.Minute + "分\nまっつんボイス\nスヌーズあり\nで設定しました。", DialogText);

		CommonDialog.self.OnClickOk();	// on to MyPage; the page's OnDestroy schedules them again
		Assert.True(RunUntil(() => !page && GameObject.Find("PnlMyPage") != null, 5f));
		// Still two, so scheduling again on destroy replaces the pushes rather than adding to
		// them.
		Assert.Equal(2, Notify.ScheduledPushes.Count);
	}

	[Fact]
	public void SwitchingAlarmOffCancelsScheduledPushesOnLeaving()
	{
		SaveAlarm(1, 6, 0, 0, 0, 1);
		PnlAlarmControl page = OpenAlarm();
		// A push left from before; turning the alarm off and leaving must clear it.
		Notify.addLocalPush(DateTime.Today.AddDays(1).AddHours(6), "alarm/Android/a_00001_1.mp3", Nick(1), "おはよう");	// set on an earlier visit

		page.OnReleaseOnOffSwitch();	// tap: off
		Assert.Equal(0, PlayerPrefs.GetInt("PnlAlarmControl00"));
		page.OnClickReturn();

		Assert.True(RunUntil(() => !page && GameObject.Find("PnlMyPage") != null, 5f));
		Assert.Empty(Notify.ScheduledPushes);
	}

	[Fact]
	public void TappingVoiceRowPreviewsItThroughLocalNotifyWithBgmLowered()
	{
		// Alarm off, voice set 1, character 4; the voice panel lists three rows.
		SaveAlarm(0, 7, 0, 0, 1, 4);
		PnlAlarmControl page = OpenAlarm();
		float bgm = Sound.bgmVol;
		page.OnClickVoiceSet();
		PnlAlarmVoiceSet voices = Opened<PnlAlarmVoiceSet>();
		GameObject parent = (GameObject)GetField(voices, "VoiceListItemParent");
		Assert.True(RunUntil(() => parent.GetComponentsInChildren<VoiceListItem>().Length == 3, 5f));
		VoiceListItem row = parent.GetComponentsInChildren<VoiceListItem>()[1];
		Assert.Equal(Nick(4) + "「" + row.Voice.messeage + "」", ((UILabel)GetField(row, "VoiceText")).text);

		row.OnClickVoiceTextUpdata();
		Assert.Equal(0.1f, Sound.bgmSrc.volume);
		// The preview plays through LocalNotify, seen as PlayingSound holding the mp3 path.
		Assert.True(RunUntil(() => Notify.PlayingSound != null, 2f));
		Assert.Equal("alarm/Android/" + row.Voice.asset_name + ".mp3", Notify.PlayingSound);
		Assert.True(((GameObject)GetField(voices, "ButtonStop")).activeSelf);
		// Still playing 0.2 s before the voice's length runs out, and stopped within a second
		// after.
		EngineHost.RunSeconds(row.Voice.time - 0.2f);
		Assert.NotNull(Notify.PlayingSound);
		Assert.True(RunUntil(() => Notify.PlayingSound == null, 1f));
		Assert.Equal(bgm, Sound.bgmSrc.volume);
		Assert.True(((GameObject)GetField(voices, "ButtonPlay")).activeSelf);
	}

	// ---------------------------------------------------------------- rules

	[Fact]
	public void AlbumSortAndFilterRules()
	{
		// For example, id 5 is character 1, rarity 1 and not owned.
		CardReply(8, id => id != 5);	// id: char (id-1)%4+1, rarity (id-1)%3
		PnlAlbumControl page = OpenAlbum();
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, ShownIds(page));

		Search(page, "08");	// by ID, descending
		Assert.Equal(new[] { 8, 7, 6, 5, 4, 3, 2, 1 }, ShownIds(page));
		Search(page, "06", "07");	// by rarity ascending: 2, 1, 0, ids ascending inside
		// Rarities by id: 1, 4, 7 are 0; 2, 5, 8 are 1; 3, 6 are 2. That gives 3, 6, then 2, 5, 8,
		// then 1, 4, 7.
		Assert.Equal(new[] { 3, 6, 2, 5, 8, 1, 4, 7 }, ShownIds(page));
		Search(page, "08");	// by rarity descending: 0, 1, 2, ids descending inside
		Assert.Equal(new[] { 7, 4, 1, 8, 5, 2, 6, 3 }, ShownIds(page));
		Search(page, "01", "05", "07");	// character 1 only
		// Character (id-1)%4+1 is 1 for ids 1 and 5 only.
		Assert.Equal(new[] { 1, 5 }, ShownIds(page));
		Search(page, "09");	// and owned only
		// Id 5 is not owned, so only card 1 remains.
		Assert.Equal(new[] { 1 }, ShownIds(page));
	}

	[Fact]
	public void AlbumAndVoiceListPagingRules()
	{
		// 25 cards with id 22 not owned, and eight voices for card 1.
		CardReply(25, id => id != 22);
		VoiceReply(8);
		PnlAlbumControl page = OpenAlbum();
		BoxCollider left = (BoxCollider)GetField(page, "LeftPage"), right = (BoxCollider)GetField(page, "RightPage");

		Assert.Equal("1 / 2", PageLabel(page));
		Assert.Equal(Enumerable.Range(1, 20), ShownIds(page));
		Frames(40);	// the icons' slide-in ends on their grid spots: 4 columns, rows 135 apart
		List<GameObject> icons = Icons(page);
		// Columns are 135 apart around zero: ±67.5 and ±202.5.
		Assert.Equal(new[] { -202.5f, -67.5f, 67.5f, 202.5f }, icons.Take(4).Select(i => i.transform.localPosition.x));
		// Twenty icons make five rows, so the last is four rows below the first.
		Assert.Equal(icons[0].transform.localPosition.y - 135f * 4, icons[19].transform.localPosition.y);
		Assert.False(left.enabled);
		Assert.True(right.enabled);

		page.OnClickPageNoetherRight();
		Assert.True(RunUntil(() => !page.Loadflag, 10f));
		Assert.Equal("2 / 2", PageLabel(page));
		Assert.Equal(new[] { 21, 22, 23, 24, 25 }, ShownIds(page));
		Assert.True(left.enabled);
		Assert.False(right.enabled);
		page.OnClickPageNoetherRight();	// past the last page: stays
		Assert.Equal("2 / 2", PageLabel(page));

		// 24 owned cards still need two pages of 20.
		Search(page, "09");	// owned only: 24 cards, still two pages; back on page 1
		Assert.Equal("1 / 2", PageLabel(page));
		Assert.Equal(Enumerable.Range(1, 20), ShownIds(page));

		// Voice list: 8 owned lines, 6 a page; playing all turns to page 2.
		page.OnClickVoiceList();
		PnlAlbumVoiceList list = null;
		Assert.True(RunUntil(() => (list = Opened<PnlAlbumVoiceList>()) != null, 5f));
		UILabel pageText = (UILabel)GetField(list, "PageText");
		GameObject parent = (GameObject)GetField(list, "VoiceListItemParent");
		// The voice list shows six rows a page, so eight lines make two pages.
		Assert.True(RunUntil(() => parent.GetComponentsInChildren<VoiceListItem>().Length == 6, 10f));
		Assert.Equal("1 / 2", pageText.text);
		list.OnClickContinuityPlay();
		var played = new List<string>();
		Assert.True(RunUntil(() =>
		{
			if (VoiceSrc.isPlaying && (played.Count == 0 || played[^1] != VoiceSrc.clip.name)) played.Add(VoiceSrc.clip.name);
			return ((GameObject)GetField(list, "ButtonPlay")).activeSelf;
		}, 60f));
		// Twelve characters from "v_" cut the id part out of whatever name the clip carries.
		Assert.Equal(Enumerable.Range(1, 8).Select(i => $"v_01001_{i:D4}"), played.Select(n => n.Substring(n.IndexOf("v_"), 12)));
		Assert.Equal("2 / 2", pageText.text);
		Assert.Equal(new[] { "line7", "line8" }, parent.GetComponentsInChildren<VoiceListItem>().Select(i => i.Voice.messeage));
	}

	[Fact]
	public void NextAlarmTimeRule()
	{
		DateTime now = DateTime.Now;
		SaveAlarm(1, now.Hour, now.Minute, 0, 0, 1);
		PnlAlarmControl page = OpenAlarm();
		// today holds today's date at the current hour, and each case adds days and minutes to it.
		DateTime today = DateTime.Today.AddHours(now.Hour);

		Assert.Equal(Label(today.AddDays(1).AddMinutes(now.Minute)), page.Dtime());	// this minute: tomorrow
		// Each branch is skipped when the shifted hour or minute would leave its range, so at hour
		// 0 or 23 fewer cases run.
		if (now.Hour > 0)
		{
			page.Hour = now.Hour - 1;	// an earlier hour: tomorrow
			Assert.Equal(Label(today.AddDays(1).AddHours(-1).AddMinutes(now.Minute)), page.Dtime());
			// Snooze is off here, so leaving schedules a single push.
			page.OnClickReturn();	// the push follows the same rule
			Assert.Equal(today.AddDays(1).AddHours(-1).AddMinutes(now.Minute), Assert.Single(Notify.ScheduledPushes).time);
		}
		if (now.Hour < 23)
		{
			page.Hour = now.Hour + 1;	// a later hour: today
			Assert.Equal(Label(today.AddHours(1).AddMinutes(now.Minute)), page.Dtime());
		}
		if (now.Minute > 0)
		{
			page.Hour = now.Hour;
			page.Minute = now.Minute - 1;	// an earlier minute of this hour: tomorrow
			Assert.Equal(Label(today.AddDays(1).AddMinutes(now.Minute - 1)), page.Dtime());
		}
	}

	[Fact]
	public void AlarmCharacterToEntryTable()
	{
		SaveAlarm(1, 6, 0, 0, 1, 0);
		PnlAlarmControl page = OpenAlarm();
		// Twelve sound paths: j gives a_0000(j/4+4)_(j%4+1), so j = 5 gives a_00005_2.
		string[] timer = Enumerable.Range(0, 12).Select(j => "alarm/Android/a_" + (j / 4 + 4).ToString("D5") + "_" + (j % 4 + 1) + ".mp3").ToArray();

		for (int c = 0; c <= 4; c++)
		{
			page.SelectChera = c;
			var seen = new HashSet<string>();
			// Leaving is repeated many times (300 for character 0, 60 otherwise) and every chosen
			// sound collected, so all entries that can be picked appear.
			for (int k = 0; k < (c == 0 ? 300 : 60); k++)
			{
				page.OnClickReturn();
				LocalNotify.Push p = Assert.Single(Notify.ScheduledPushes);
				seen.Add(p.soundPath);
				int j = Array.IndexOf(timer, p.soundPath);
				// The title must match the character encoded in the sound's last digit.
				Assert.Equal(Nick(j % 4 + 1), p.title);
			}
			// Character 0: any of the 12 entries; character k: entries k-1, k+3, k+7.
			var expected = c == 0 ? timer : new[] { timer[c - 1], timer[c + 3], timer[c + 7] };
			// For c = 2 this is entries 1, 5 and 9: a_00004_2, a_00005_2 and a_00006_2.
			Assert.Equal(expected.OrderBy(s => s), seen.OrderBy(s => s));
		}
	}
}
