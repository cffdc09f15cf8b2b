using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using SIZE = DownLoadManager.SIZE;

/// <summary>Asset versions, bundle downloads, named resources, sound, cache clear, screen tap effect.</summary>
public class AssetsSoundTests : AppTest
{
	/// <summary>
	/// Url is what the app is asked to fetch and AssetPath is the path the test server records for
	/// it, so both must agree on folder and key.
	/// </summary>
	static string Url(string folder, string key) { return UserConfig.html_base + "res/assetbundles/" + folder + "/" + UserConfig.assetBundle + key + ".unitydata"; }

	static string AssetPath(string folder, string key) { return "res/assetbundles/" + folder + "/Android/" + key + ".unitydata"; }

	/// <summary>
	/// Only bundle fetches are kept, so login and version calls never enter the comparisons.
	/// </summary>
	string[] AssetRequests() { return Server.Requests.Where(r => r.Path.StartsWith("res/assetbundles/")).Select(r => r.Path).ToArray(); }

	[Fact]
	public void FirstBundleRequestFetchesAssetVersionsOnceAndAnErrorGoesToError()
	{
		BootApp();
		// Version keys carry the ".unitydata" suffix, and the lookups below use that same form.
		Server.SetReply("Downloads/getAssetVersion", "{\"status\":\"ok\",\"response_code\":1,\"version_data\":{\"s_003.unitydata\":7,\"b_001.unitydata\":2}}");
		AssetBundleControl abc = Service<AssetBundleControl>();
		int done = 0;
		AssetBundleCallback cb = (AssetBundleCallbackStatus s, ref AssetBundleContainer c) => { if (s == AssetBundleCallbackStatus.DONE) done++; };

		abc.RegisterDownloadQueue(Url("sound", "s_003"), 0, cb);
		abc.RegisterDownloadQueue(Url("sound", "b_001"), 0, cb);

		Assert.True(RunUntil(() => done == 2));
		// Two queued bundles share a single version fetch.
		Assert.Single(Server.RequestsTo("Downloads/getAssetVersion"));
		Assert.Equal(7, Common.getAssetBundleVersion("s_003.unitydata"));
		Assert.Equal(2, Common.assetBundleVersion["b_001.unitydata"]);

		// ResetVersion makes the next bundle fetch the versions again. A 500 on that fetch sends
		// the app to Error, and the bundle itself is never requested.
		abc.ResetVersion();
		Server.SetReply("Downloads/getAssetVersion", "{}", 500);
		abc.RegisterDownloadQueue(Url("sound", "s_004"), 0, cb);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Error"));
		Assert.Equal(2, Server.RequestsTo("Downloads/getAssetVersion").Count);
		Assert.Null(Server.Last(AssetPath("sound", "s_004")));
	}

	[Fact]
	public void BundleDownloadReportsInitStartProgressDoneAndALoadedBundleComesAtOnce()
	{
		BootApp();
		AssetBundleControl abc = Service<AssetBundleControl>();
		// The delay spreads the download over several frames, so PROGRESS gets reported.
		Server.SetDelay(AssetPath("texture", "t_001"), TimeSpan.FromMilliseconds(300));
		var seen = new List<AssetBundleCallbackStatus>();
		AssetBundleContainer got = null;
		object user = "t_001";

		abc.RegisterDownloadQueue(Url("texture", "t_001"), 0, (AssetBundleCallbackStatus s, ref AssetBundleContainer c) =>
		{
			// Each status is kept once, because PROGRESS can fire many times; the order check
			// compares first occurrences.
			if (!seen.Contains(s)) seen.Add(s);
			if (s == AssetBundleCallbackStatus.DONE) got = c;
		}, user);

		Assert.True(RunUntil(() => got != null));
		Assert.Equal(new[] { AssetBundleCallbackStatus.INIT, AssetBundleCallbackStatus.START, AssetBundleCallbackStatus.PROGRESS, AssetBundleCallbackStatus.DONE }, seen);
		Assert.IsType<Texture2D>(got.assetBundle.mainAsset);
		Assert.Same(user, got.userObject);

		AssetBundleContainer again = null;
		// A bundle already loaded is handed back inside RegisterDownloadQueue itself, with DONE
		// only and no frame in between.
		abc.RegisterDownloadQueue(Url("texture", "t_001"), 0, (AssetBundleCallbackStatus s, ref AssetBundleContainer c) => { Assert.Equal(AssetBundleCallbackStatus.DONE, s); again = c; });
		Assert.NotNull(again);
		Assert.Same(got.assetBundle, again.assetBundle);
		// Frames are run so that a stray second download would have time to show before the count.
		Frames(5);
		Assert.Single(Server.RequestsTo(AssetPath("texture", "t_001")));
	}

	[Fact]
	public void NamedResourcesAreDownloadedByKeyAndABadNameGetsTheFallback()
	{
		BootApp();
		DownLoadManager dl = DownLoadManager.self;
		// Card keys are name_size_number with a two-digit number, e.g. ("c12345", M, 5) gives
		// "c12345_m_05".
		dl.SetResource("c12345", SIZE.M, 5);
		dl.SetResource("s_003", SIZE.MAX);
		dl.SetResource("r_1_0", SIZE.MAX);
		dl.SetResource("c1", SIZE.M);

		dl.LoadStart();
		Assert.False(dl.GetLoadEnd());
		Assert.True(RunUntil(dl.GetLoadEnd));

		// Fetch order is not fixed, so paths are sorted; "c1" makes no request at all.
		Assert.Equal(new[] { AssetPath("card", "c12345_m_05"), AssetPath("sound", "s_003"), AssetPath("texture", "r_1_0") }, AssetRequests().OrderBy(p => p));
		Assert.Equal("c12345_m_05", dl.GetTexture("c12345", SIZE.M, 5).name);
		Assert.Equal(1f, dl.GetAudioClip("s_003").length);
		Assert.NotNull(dl.GetGameobject("r_1_0", SIZE.MAX));
		Assert.Same(((Texture[])GetField(dl, "texCardError"))[3], dl.GetTexture("c1", SIZE.M));
	}

	[Fact]
	public void SoundManagerKeepsVolumesAndPlaysBgmSeVoiceAndStops()
	{
		// Volumes are set before BootApp because they are read at startup.
		PlayerPrefs.SetFloat("SoundManager_bgm", 0.5f);
		PlayerPrefs.SetFloat("SoundManager_se", 0f);
		BootApp();
		SoundManager sm = SoundManager.self;
		AudioSource bgm = sm.bgmSrc, se = (AudioSource)GetField(sm, "seSrc"), voice = (AudioSource)GetField(sm, "voiceSrc");
		// Blank 1 s clips named by the ids, standing in for the downloaded ones.
		AudioClip ok = Resources.Load<AudioClip>(SoundConfig.SE_ID[SoundConfig.SE_Type.OK]);
		AudioClip b1 = Resources.Load<AudioClip>(SoundConfig.BGM_ID[SoundConfig.BGM_Type.LOGIN]), b3 = Resources.Load<AudioClip>(SoundConfig.BGM_ID[SoundConfig.BGM_Type.COMMON]);
		AudioClip v = Resources.Load<AudioClip>(SoundConfig.GetVoice(SoundConfig.VOICE_Type.RESULT_RANK_S, (int)AppConfig.CardCharID.MATHUNAGA_TOMOYA));
		Assert.Equal("s_098_2", v.name);
		Assert.Equal(0.5f, bgm.volume);
		Assert.Equal(1f, sm.voiceVol);

		// The clip is registered under both a string key and an enum; it is played by the enum
		// below and later by the string.
		sm.AddSoundList(SoundConfig.SE_Type.OK.ToString(), SoundManager.SE.BTN_OK, ok);
		sm.PlaySE(SoundManager.SE.BTN_OK);
		// With the SE volume at 0, PlaySE plays nothing.
		Assert.Empty(se.oneShotLog);
		// Arguments are bgm, se, voice; the SE value is both saved and applied.
		sm.SaveSoundVol(0.5f, 0.8f, 1f);
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("SoundManager_se"));
		Assert.Equal(0.8f, se.volume);
		sm.PlaySE(SoundConfig.SE_Type.OK.ToString());
		Assert.Same(ok, se.lastOneShot);

		sm.PlayBGM(b1);
		Assert.True(bgm.isPlaying && bgm.loop && bgm.clip == b1);
		// This call does not switch at once: b1 keeps playing, and b3 takes over within 2 s at
		// volume 0.5.
		sm.PlayBGM(b3, -1f, 1f, 0.5f);
		Assert.Same(b1, bgm.clip);
		Assert.True(RunUntil(() => bgm.clip == b3, 2f));
		Assert.True(bgm.isPlaying);
		Assert.Equal(0.5f, bgm.volume);

		// PlayVoice returns the clip length, 1 s here.
		Assert.Equal(1f, sm.PlayVoice(v));
		Assert.True(voice.isPlaying);
		// Fading stops leave both sources playing right after the call; the voice clip is cleared
		// once the fade ends.
		sm.VoiceStop(0.5f);
		sm.BgmStop(0.5f);
		Assert.True(voice.isPlaying && bgm.isPlaying);
		Assert.True(RunUntil(() => !bgm.isPlaying && voice.clip == null, 2f));
		Assert.False(sm.isPlayBgm);

		// A line played while the last one fades out is not cut off by that fade.
		sm.PlayVoice(v);
		sm.VoiceStop(0.5f);
		sm.PlayVoice(v);
		Frames(20);
		Assert.True(voice.isPlaying && voice.clip == v);
	}

	[Fact]
	public void CacheClearUnloadsBundlesAndTheNextRequestDownloadsAgain()
	{
		BootApp();
		DownLoadManager dl = DownLoadManager.self;
		dl.SetResource("j_001", SIZE.M);
		dl.LoadStart();
		Assert.True(RunUntil(dl.GetLoadEnd));
		Texture tex = dl.GetTexture("j_001", SIZE.M);
		Assert.True(tex);

		// As AppBaseControl.CahceClear does.
		Caching.CleanCache();
		// Passing true also destroys assets taken from the bundles, so the texture held here goes
		// dead.
		Service<AssetBundleControl>().ClearAssetBundles(true);

		// A destroyed Unity object compares as false.
		Assert.False(tex);
		// The list is reset before re-adding, and the key is then fetched from the server a second
		// time.
		dl.ResetDic();
		dl.SetResource("j_001", SIZE.M);
		dl.LoadStart();
		Assert.True(RunUntil(dl.GetLoadEnd));
		Assert.True(dl.GetTexture("j_001", SIZE.M));
		Assert.Equal(2, Server.RequestsTo(AssetPath("texture", "j_001_m")).Count);
	}

	[Fact]
	public void MousePressShowsOnePooledTapEffectAtThePressPoint()
	{
		BootApp();
		GameObject prefab = Resources.CreatePrefab("GameTapEffect_2");
		prefab.AddComponent<ParticleSystem>();
		prefab.AddComponent<ScreenTapEffect>();
		// The prefab is registered at the path the tap effect manager loads from.
		Resources.SetAsset("Prefabs/Common/GameTapEffect_2", prefab);
		GameObject camObj = new GameObject("Main Camera");
		// The MainCamera tag lets Camera.main find it for ScreenToWorldPoint.
		camObj.tag = "MainCamera";
		Camera cam = camObj.AddComponent<Camera>();
		Transform page = new GameObject("PnlMyPage").transform;

		Service<ScreenTapEffectManager>().SetScreenTapEffectParent(page);
		Frames(1);
		// One frame after the parent is set, a pool of 10 effects exists, all inactive.
		Assert.Equal(10, page.childCount);
		Assert.DoesNotContain(page.Cast<Transform>(), t => t.gameObject.activeSelf);

		Vector3 point = new Vector3(120f, 340f, 0f);
		Input.SetMouse(true, point);
		Frames(1);

		GameObject[] shown = page.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();
		Assert.Single(shown);
		Assert.Equal(cam.ScreenToWorldPoint(point), shown[0].transform.position);
		Assert.True(shown[0].GetComponent<ParticleSystem>().isPlaying);
		Input.SetMouse(false, point);
		// The shown effect deactivates itself back into the pool within 1.2 s.
		EngineHost.RunSeconds(1.2f);
		Assert.False(shown[0].activeSelf);
	}

	[Fact]
	public void KeysAreBuiltFromNameSizeAndNumberAndTheFirstLetterPicksTheFolder()
	{
		BootApp();
		DownLoadManager dl = DownLoadManager.self;
		var expected = new List<string>();
		Action<string, SIZE, int, string, string> want = (name, size, num, folder, key) => { dl.SetResource(name, size, num); expected.Add(AssetPath(folder, key)); };
		// Size and number both go into card keys, e.g. SH with 12 gives "_sh_12" and LL with 1
		// gives "_ll_01".
		want("c12345", SIZE.SH, 12, "card", "c12345_sh_12");
		want("c12345", SIZE.LL, 1, "card", "c12345_ll_01");
		// In sound keys MAX drops the number, as b_001 with 3 shows.
		want("m_001", SIZE.S, 0, "sound", "m_001_s");
		want("b_001", SIZE.MAX, 3, "sound", "b_001");
		want("s_080_1", SIZE.MAX, 0, "sound", "s_080_1");
		want("v_001_000001", SIZE.MAX, 0, "sound", "v_001_000001");
		// The first letter picks the folder: c is card, m/b/s/v are sound, j/i/d/t are texture.
		want("j_001", SIZE.L, 0, "texture", "j_001_l");
		want("i_00001", SIZE.S, 3, "texture", "i_00001_s_03");
		want("d_001", SIZE.M, 0, "texture", "d_001_m");
		want("t_001", SIZE.MAX, 0, "texture", "t_001");
		// Kept as sprite names, not downloaded.
		dl.SetResource("i_00001", SIZE.R);
		dl.SetResource("a_0000001", SIZE.MAX);
		// Fallbacks: size not allowed, number missing, wrong length, "3" in a _sh card.
		dl.SetResource("c12345", SIZE.SS, 1);
		dl.SetResource("c12345", SIZE.M);
		dl.SetResource("c13345", SIZE.SH, 1);
		dl.SetResource("j_01", SIZE.M);
		dl.SetResource("m_001", SIZE.M);

		dl.LoadStart();
		Assert.True(RunUntil(dl.GetLoadEnd));

		Assert.Equal(expected.OrderBy(p => p), AssetRequests().OrderBy(p => p));
		Assert.Equal("i_00001_r", dl.GetSpriteName("i_00001", SIZE.R));
		Assert.Equal("a_0000001", dl.GetSpriteName("a_0000001", SIZE.MAX));
		Texture[] err = (Texture[])GetField(dl, "texCardError");
		Assert.Same(err[3], dl.GetTexture("c12345", SIZE.SS, 1));
		Assert.Same(err[3], dl.GetTexture("c12345", SIZE.M));
		Assert.Same(err[3], dl.GetTexture("c13345", SIZE.SH, 1));
		// A bad non-card texture gets err[2]; a bad sound gets null and the sprite name "error".
		Assert.Same(err[2], dl.GetTexture("j_01", SIZE.M));
		Assert.Null(dl.GetAudioClip("m_001", SIZE.M));
		Assert.Equal("error", dl.GetSpriteName("m_001", SIZE.M));
	}

	[Fact]
	public void StallIsRetriedAndTotalTimeoutOrLoadErrorReportsErrorWithClientLog()
	{
		BootApp();
		AssetBundleControl abc = Service<AssetBundleControl>();
		var seen = new List<AssetBundleCallbackStatus>();
		AssetBundleContainer last = null;
		AssetBundleCallback cb = (AssetBundleCallbackStatus s, ref AssetBundleContainer c) => { seen.Add(s); last = c; };

		// A stall of 30 s gives up on that try and queues a retry, which loads.
		Server.SetStall(AssetPath("texture", "t_002"), 1);
		float start = Time.time;
		abc.RegisterDownloadQueue(Url("texture", "t_002"), 0, cb);
		Assert.True(RunUntil(() => seen.Contains(AssetBundleCallbackStatus.DONE), 40f));
		// The stalled try is dropped at 30 s, and the retry lands before 32 s.
		Assert.InRange(Time.time - start, 30f, 32f);
		Assert.Equal(2, Server.RequestsTo(AssetPath("texture", "t_002")).Count);
		Assert.DoesNotContain(AssetBundleCallbackStatus.ERROR, seen);
		Texture loaded = (Texture)last.assetBundle.mainAsset;

		// Past the 1000 s total there is no retry (the total is set near its end, as running it would take too long).
		seen.Clear();
		Server.SetStall(AssetPath("texture", "t_003"));
		abc.RegisterDownloadQueue(Url("texture", "t_003"), 0, cb);
		// This is set after queuing, so the 1000 s total passes within the 5 s wait.
		Boot.SetField(abc, "totalElapsedTime", 999f);
		Assert.True(RunUntil(() => seen.Contains(AssetBundleCallbackStatus.ERROR), 5f));
		Assert.Equal(AssetBundleControl.ErrorTypeID.TotalTimeout, last.errorType);
		Assert.Single(Server.RequestsTo(AssetPath("texture", "t_003")));
		Assert.Equal("asset_error", RunUntilRequest("maintenances/client_log").Form["tag"]);
		// A total timeout leaves other loaded bundles alone.
		Assert.True(loaded);

		// A load error (here a missing file) fails at once, cleans the cache and unloads every bundle.
		Server.ClearRequests();
		seen.Clear();
		abc.RegisterDownloadQueue(UserConfig.html_base + "res/missing/x_001.unitydata", 0, cb);
		Assert.True(RunUntil(() => seen.Contains(AssetBundleCallbackStatus.ERROR)));
		Assert.Equal(AssetBundleControl.ErrorTypeID.Error, last.errorType);
		Assert.Single(Server.Requests, r => r.Path.EndsWith("x_001.unitydata"));
		Assert.Contains("x_001.unitydata", RunUntilRequest("maintenances/client_log").Form["log"]);
		// A load error unloads every bundle, which destroys the texture kept above.
		Assert.False(loaded);
	}
}
