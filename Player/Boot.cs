// The start: does the engine's part of launching the app and no more. It points the app at the game server
// stand-in, puts the Singleton prefab's content at its Resources path, and creates the start scene.
using System;
using System.IO;
using System.Reflection;
using GameServerStub;
using UnityEngine;

public static class Boot
{
	/// <summary>The game server stand-in, started once per process.</summary>
	public static GameServer Server { get; private set; }

	/// <summary>Resets the engine on a data folder, starts the server stand-in and puts the Singleton prefab in place.</summary>
	public static void Setup(string rootPath)
	{
		EngineHost.Reset(rootPath);
		if (Server == null)
		{
			Server = new GameServer();
			Server.Start();
		}
		// The app's own debug server setting (a development build).
		UserConfig.SetDebugBaseUrl(Server.BaseUrl);
		Debug.Log("[Boot] base URL " + UserConfig.html_base);
		Resources.SetAsset("Prefabs/Common/Singleton", BuildSingletonPrefab());
		// The prefab AssetBundleControl.AddUnloadList instantiates for each scene's loaded bundles.
		GameObject unloader = Resources.CreatePrefab("AssetBundleUnloader");
		unloader.AddComponent<AssetBundleUnloader>();
		Resources.SetAsset("Prefabs/AssetBundleUnloader", unloader);
	}

	/// <summary>The start scene (build index 0): LoadObject and InitPlatform.</summary>
	public static void CreateStartScene()
	{
		new GameObject("LoadObject").AddComponent<LoadObject>();
		new GameObject("InitPlatform").AddComponent<InitPlatform>();
	}

	/// <summary>The Singleton prefab: the root with Singleton and the children that the code finds there.</summary>
	public static GameObject BuildSingletonPrefab()
	{
		GameObject root = Resources.CreatePrefab("Singleton");
		root.AddComponent<Singleton>();
		Child(root, "PlatformUtilObject").AddComponent<PlatformUtilObject>();
		Child(root, "NetworkStatusObject").AddComponent<NetworkStatusObject>();
		GameObject notification = Child(root, "NotificationManager");
		notification.AddComponent<NotificationManager>();
		Child(notification, "GCMObject").AddComponent<GCMObject>();
		Child(root, "SessionCheck").AddComponent<SessionCheck>();
		Child(root, "LocalNotify").AddComponent<LocalNotify>();
		Child(root, "Connect").AddComponent<Connect>();
		Child(root, "DeviceToken").AddComponent<DeviceToken>();
		Child(root, "AssetBundleControl").AddComponent<AssetBundleControl>();
		GameObject sound = Child(root, "SoundManager");
		sound.AddComponent<AudioListener>();
		SoundManager soundManager = sound.AddComponent<SoundManager>();
		foreach (string field in new[] { "bgmSrc", "seSrc", "voiceSrc", "longSeSrc" })
			SetField(soundManager, field, Child(sound, field).AddComponent<AudioSource>());
		DownLoadManager downLoad = Child(root, "DownLoadManager").AddComponent<DownLoadManager>();
		SetField(downLoad, "texCardError", new Texture[] { new Texture2D(8, 8), new Texture2D(8, 8), new Texture2D(8, 8), new Texture2D(8, 8) });
		Child(root, "ScreenTapEffectManager").AddComponent<ScreenTapEffectManager>();
		Child(root, "MainWebView").AddComponent<MainWebView>();
		Child(root, "AndroidInputMgr").AddComponent<AndroidInputMgr>();
		Child(root, "AdMob").AddComponent<AdMob>();
		return root;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = Resources.CreatePrefab(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>Sets a serialized field, as the prefab's saved data does.</summary>
	public static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
