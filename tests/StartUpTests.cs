/*
 * Checks the app's start-up path through the shared AppTest helpers. BootApp loads the singleton
 * object and then changes to the login scene. The device id is made once and read back from
 * PlayerPrefs on a later start. LoadTransition runs its fade and scene steps in a fixed order, and
 * the static Platform path, time, hash and URL helpers give fixed results. Every test but the
 * Platform helper one boots the app first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Boot, device identity, scene change with fade, Platform helpers.</summary>
public class StartUpTests : AppTest
{
	[Fact]
	public void BootLoadsSingletonThenChangesToLoginWithFade()
	{
		GameObject singleton = BootApp();

		Assert.NotNull(singleton);
		// Exactly one Singleton component must sit on the service object; a second would mean the
		// boot path added it twice.
		Assert.Single(Service<Singleton>().GetComponents<Singleton>());
		Assert.NotNull(Platform.PlatformUtil);
		Assert.NotNull(Platform.NetworkStatus);
		Assert.Equal(Localization.Get("Dialog.QuitTitle"), Platform.PlatformUtil.quitDlgTitle);
		// Comparing with the raw key proves Localization resolved the title rather than handing
		// back its key.
		Assert.NotEqual("Dialog.QuitTitle", Platform.PlatformUtil.quitDlgTitle);
		// checkNotification is private, so it is read by reflection.
		Assert.True((bool)GetField(Service<NotificationManager>(), "checkNotification"));
		Assert.Equal(singleton.transform, Service<LocalNotify>().transform.parent);
		Assert.Equal("Login", Application.loadedLevelName);
		// After the boot's scene change, the fade must be off and the transition object gone.
		Assert.False(Platform.PlatformUtil.isFadeOn);
		Assert.Null(GameObject.Find("loadTransition"));
	}

	[Fact]
	public void DeviceIdIsMadeOnceAndTheStoredOneIsSentAtTheNextStart()
	{
		BootApp();
		string id = UserConfig.GetUDID();

		Assert.False(string.IsNullOrEmpty(id));
		Assert.Equal(id, PlayerPrefs.GetString("UDID"));

		// The next start: the engine again on the same data folder, whose stored id is not the device's.
		PlayerPrefs.SetString("UDID", "stored-" + id);
		string root = EngineHost.RootPath;
		// Reset restarts the engine on the same root, so PlayerPrefs survive. The singleton prefab
		// must be registered again and the cached static udid cleared; otherwise GetUDID would
		// return the in-memory id and the stored one would never be read.
		EngineHost.Reset(root);
		Resources.SetAsset("Prefabs/Common/Singleton", Boot.BuildSingletonPrefab());
		SetStatic(typeof(UserConfig), "udid", null);
		// LoginScene is registered only for this boot and removed in finally, so a failed
		// assertion does not leave it behind.
		LoginScene.Register();
		try {
			BootApp();
			Assert.Equal("stored-" + id, RunUntilRequest("Members/login_user").Form["udid"]);
		} finally {
			LoginScene.Unregister();
		}
	}

	[Fact]
	public void LoadTransitionFadesOutChangesSceneFadesInInOrder()
	{
		BootApp();
		var seen = new List<LoadingCallbackStatus>();
		// A status may be reported more than once, so each is kept only the first time; the order
		// check then covers the distinct steps.
		LoadingCallback cb = (LoadingCallbackStatus stat, ref object obj, float fade) => { if (!seen.Contains(stat)) seen.Add(stat); };

		LoadTransition lt = LoadTransition.Load("Menu", 0.2f, Color.white, cb, null);

		Assert.NotNull(lt);
		// While one transition runs, a second Load returns null.
		Assert.Null(LoadTransition.Load("Error"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu"));
		// As a Unity object, lt tests true while its object exists and false once it has been
		// destroyed after DONE.
		Assert.True(lt);
		Assert.True(RunUntil(() => !LoadTransition.IsLoadTransition));
		Assert.Equal(new[] { LoadingCallbackStatus.INIT, LoadingCallbackStatus.FADE_OUT, LoadingCallbackStatus.SCENE_CHANGE, LoadingCallbackStatus.FADE_IN, LoadingCallbackStatus.DONE }, seen);
		Assert.False(lt);
		// With the first transition finished, a new Load is accepted again.
		Assert.NotNull(LoadTransition.Load("Login"));
	}

	[Fact]
	public void PlatformHelpersFollowTheirRules()
	{
		Assert.Equal("a/b", Platform.dirname("a/b/c.png"));
		Assert.Equal("c.png", Platform.basename("a/b/c.png"));
		// Everything after the first dot of the file name is replaced, so b.tar.gz becomes b.txt,
		// not b.tar.txt.
		Assert.Equal("a/b.txt", Platform.extention("a/b.tar.gz", ".txt"));
		DateTime t = new DateTime(2016, 1, 15, 3, 0, 1, DateTimeKind.Utc);
		// ToUnixTime and FromUnixTime round-trip a UTC time as whole seconds since the epoch.
		Assert.Equal(1452826801L, Platform.ToUnixTime(t));
		Assert.Equal(t, Platform.FromUnixTime(1452826801L));
		Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Platform.GenerateSHA1("abc"));
		// Non-ASCII text is percent-encoded as UTF-8 bytes, and slash and space are escaped too,
		// as %2F and %20.
		Assert.Equal("%E3%81%82%2F%20b", Platform.EscapeURL_RFC3986("あ/ b"));
	}
}
