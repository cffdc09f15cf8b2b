// The "RhythmGame" scene and the prefabs it loads, built from the objects the serialized fields of its
// controllers need (the scene and prefabs are Unity assets, not in this repository), and the rhythm-game pages
// (MusicList, Result) of the Menu scene (MenuScene).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class RhythmGameScene
{
	/// <summary>
	/// Builders that were registered before Register, so Unregister can put them back.
	/// </summary>
	static Action s_OldGame, s_OldMenu;

	/// <summary>Registers the scene builders and puts the prefabs the scenes load at their Resources paths.</summary>
	public static void Register()
	{
		// TryGetValue leaves null when no builder was registered.
		EngineHost.SceneBuilders.TryGetValue("RhythmGame", out s_OldGame);
		EngineHost.SceneBuilders.TryGetValue("Menu", out s_OldMenu);
		MenuScene.BuildPrefabs();
		Resources.SetAsset("Prefabs/SceneRhythmGame/Effect/TapEffect", EffectPrefab<TapEffect>("TapEffect"));
		// EffectLine reads a UITexture from the lineObj object.
		GameObject lane = EffectPrefab<EffectLine>("EffectLane", ("lineObj", typeof(UITexture)));
		Resources.SetAsset("Prefabs/SceneRhythmGame/Effect/EffectLane", lane);
		Resources.SetAsset("Prefabs/SceneRhythmGame/Effect/EffectGameStart", EffectPrefab<EffectGameStart>("EffectGameStart"));
		Resources.SetAsset("Prefabs/SceneRhythmGame/Effect/EffectGameEnd", EffectPrefab<EffectGameEnd>("EffectGameEnd"));
		EngineHost.SceneBuilders["RhythmGame"] = BuildGame;
		EngineHost.SceneBuilders["Menu"] = () => MenuScene.Build();
		MenuPrefabs();
	}

	// ------------------------------------------------------------------ RhythmGame

	static void BuildGame()
	{
		// Built as a prefab and instantiated at the end. The name is set again there because
		// Instantiate appends "(Clone)".
		GameObject root = Resources.CreatePrefab("UI Root");
		Add<BtnManager>(root, "BtnManager");
		MenuScene.BuildCommonDialog(root);
		Add<RhythmGameResultData>(root, "RhythmGameResultData");

		RhythmGameManager manager = Add<RhythmGameManager>(root, "RhythmGameManager");
		// The extra entries add the components these fields' objects are read as.
		Wire(manager, ("timeLineObj", typeof(TimeLine)), ("GameStartObj", typeof(GameStart)), ("GameEndObj", typeof(GameEnd)), ("obj_LblSence", typeof(UILabel)));
		// TimeLine exists only after the manager is wired, so it is wired separately.
		Wire(Child(manager.gameObject, "timeLineObj").GetComponent<TimeLine>());
		Boot.SetField(manager, "obj_LoadChar", null);	// the downloaded character

		Wire(Add<ScoreManager>(root, "ScoreManager"));
		ComboManager combo = Add<ComboManager>(root, "ComboManager");
		combo.gameObject.AddComponent<UIWidget>();
		Wire(combo);
		Wire(Add<TensionManager>(root, "TensionManager"));
		ThreeBackManager three = Add<ThreeBackManager>(root, "ThreeBackManager");
		Wire(three);
		// Overrides the empty Transform-less default with the fixed end position tests compare
		// against.
		Boot.SetField(three, "endPos", CameraEnd);
		Wire(Add<CenterChar3D>(root, "CenterChar3D"));
		Wire(Add<LightManager>(root, "LightManager"));
		BackManager back = Add<BackManager>(root, "BackManager");
		back.gameObject.AddComponent<UIPanel>();
		Wire(back);

		NotesManager notes = Add<NotesManager>(root, "NotesManager");
		// Assigned before Wire, which fills only empty fields, so notes keeps this child instead
		// of a new one.
		EffectFever fever = Add<EffectFever>(notes.gameObject, "eff_Fever");
		Wire(fever);
		Boot.SetField(notes, "eff_Fever", fever);
		Boot.SetField(notes, "notesObj", NotePrefab());
		Wire(notes);
		string[] taps = { "OnClickTapPoint_TopButton", "OnClickTapPoint_CenterButton", "OnClickTapPoint_BottomButton" };
		// Wire fills each slot of sprTapBtn, and taps must cover every slot. The names match
		// LaneButton.
		UISprite[] buttons = (UISprite[])AppTest.GetField(notes, "sprTapBtn");
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].gameObject.name = "TapButton" + i;
			// A collider lets the sprite receive press events. Each lane has its own press
			// handler, and all share the release handler.
			buttons[i].gameObject.AddComponent<BoxCollider>();
			UIEventTrigger trigger = buttons[i].gameObject.AddComponent<UIEventTrigger>();
			trigger.onPress.Add(new EventDelegate(notes, taps[i]));
			trigger.onRelease.Add(new EventDelegate(notes, "OnReleaseTapPoint"));
		}
		UnityEngine.Object.Instantiate(root).name = "UI Root";
	}

	/// <summary>Puts back the builders that were registered before Register.</summary>
	public static void Unregister()
	{
		// Removes this class's builders first. A previous builder is restored only if one existed.
		EngineHost.SceneBuilders.Remove("RhythmGame");
		EngineHost.SceneBuilders.Remove("Menu");
		if (s_OldGame != null) EngineHost.SceneBuilders["RhythmGame"] = s_OldGame;
		if (s_OldMenu != null) EngineHost.SceneBuilders["Menu"] = s_OldMenu;
	}

	/// <summary>Where the stage camera ends after the intro (the scene's ThreeBackManager.endPos).</summary>
	public static readonly Vector3 CameraEnd = new Vector3(0f, 1.5f, -6f);

	/// <summary>A lane's tap button (0 top, 1 center, 2 bottom).</summary>
	public static GameObject LaneButton(int lane) { return GameObject.Find("TapButton" + lane); }

	static GameObject NotePrefab()
	{
		// Prefab assets, made once per scene load.
		GameObject mesh = Resources.CreatePrefab("LongTapMesh");
		mesh.AddComponent<MeshFilter>();
		mesh.AddComponent<MeshRenderer>();
		mesh.AddComponent<MeshLongTap>();
		GameObject note = Resources.CreatePrefab("Notes");
		note.AddComponent<UISprite>();
		RainbowNotes rn = note.AddComponent<RainbowNotes>();
		Boot.SetField(rn, "meshObg", mesh);
		return note;
	}

	static GameObject EffectPrefab<T>(string name, params (string, Type)[] extra) where T : Component
	{
		GameObject go = Resources.CreatePrefab(name);
		Wire(go.AddComponent<T>(), extra);
		return go;
	}

	// ------------------------------------------------------------------ Menu (pages of this area)

	static void MenuPrefabs()
	{
		// MusicList
		GameObject banner = Resources.CreatePrefab("WgtMusicBanner");
		// Disabled so the tween does not play when the banner is created.
		banner.AddComponent<TweenPosition>().enabled = false;
		Wire(banner.AddComponent<WgtMusicBanner>());
		GameObject list = Resources.CreatePrefab("PnlMusicList");
		PnlMusicListControl music = list.AddComponent<PnlMusicListControl>();
		Boot.SetField(music, "musicBanner", banner);
		Type[] button = { typeof(BoxCollider), typeof(TweenAlpha), typeof(TweenPosition), typeof(UISprite), typeof(UIButton) };
		var extra = new List<(string, Type)>();
		// Each of the three button fields gets all five button components.
		foreach (string f in new[] { "btnDifficultyObj", "backBtnObj", "calibrationBtnObj" })
			foreach (Type t in button) extra.Add((f, t));
		extra.Add(("wgtSelectMusicObj", typeof(TweenPosition)));
		extra.Add(("wgtFirstRewardItemObj", typeof(WgtRewardItemInfo)));
		Wire(music, extra.ToArray());
		// Includes inactive children so nested reward infos are wired too.
		foreach (WgtRewardItemInfo info in list.GetComponentsInChildren<WgtRewardItemInfo>(true)) Wire(info);
		Child(list, "wgtSelectMusicObj").GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(music, "OnFinishedTweenMusicInfo"));
		PnlCalibration calibration = Add<PnlCalibration>(list, "PnlCalibration");
		Boot.SetField(calibration, "calibrationDialogObj", Child(list, "calibrationDialogObj"));
		Wire(calibration);
		Resources.SetAsset("Prefabs/SceneMenu/MusicList/PnlMusicList", list);

		// Result
		GameObject result = Resources.CreatePrefab("PnlResult");
		PnlResultControl control = result.AddComponent<PnlResultControl>();
		Wire(control, ("scoreObj", typeof(WgtScore)), ("newRecordBright", typeof(UISprite)), ("newRecordBright", typeof(TweenAlpha)),
			("comboStatusBright", typeof(TweenPosition)));
		// Array slots are named field name plus index, so this is scoreObj slot 4.
		Child(result, "scoreObj4").AddComponent<TweenPosition>().duration = 0.2f;
		// Every score object starts inactive.
		foreach (GameObject go in (GameObject[])AppTest.GetField(control, "scoreObj")) go.SetActive(false);
		foreach (string hidden in new[] { "BtnNext", "sprNewRecord", "sprComboStatus" }) Child(result, hidden).SetActive(false);
		OnClick(Child(result, "BtnNext"), control, "OnClickNextBtn");
		WgtLevelPage level = Add<WgtLevelPage>(result, "WgtLevelPage");
		Wire(level, ("levelObj", typeof(UITexture)), ("levelObj", typeof(TweenPosition)), ("levelObj", typeof(TweenAlpha)),
			("levelObj", typeof(WgtScore)), ("level_FlashEffect", typeof(TweenAlpha)), ("levelName_FlashEffect", typeof(TweenAlpha)),
			("levelParticleEffect", typeof(ParticleSystem)));
		GameObject replayButton = Child(level.gameObject, "BtnGoMusicList");
		replayButton.SetActive(false);
		OnClick(replayButton, level, "OnClickRePlayDialogBtn");
		foreach (WgtScore score in result.GetComponentsInChildren<WgtScore>(true)) Wire(score);
		PnlRePlayDialog replay = Add<PnlRePlayDialog>(result, "PnlRePlayDialog");
		Wire(replay, ("sprRePlayDialogObj", typeof(TweenScale)));
		GameObject window = Child(replay.gameObject, "sprRePlayDialogObj");
		window.SetActive(false);
		MenuScene.Button(window, "BtnOk", replay, "OnClickRePlayOK", false);
		MenuScene.Button(window, "BtnCancel", replay, "OnClickRePlayCancel", false);
		Resources.SetAsset("Prefabs/SceneMenu/Result/PnlResult", result);
	}

	// ------------------------------------------------------------------ helpers

	static T Add<T>(GameObject parent, string name) where T : Component { return MenuScene.Add<T>(parent, name); }

	/// <summary>Makes the object a button whose click runs target.method, as its onClick in the prefab.</summary>
	static void OnClick(GameObject go, MonoBehaviour target, string method)
	{
		go.AddComponent<UISprite>();
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
	}

	static GameObject Child(GameObject parent, string name)
	{
		Transform t = parent.transform.Find(name);
		// Returns null for a missing child instead of throwing.
		return t == null ? null : t.gameObject;
	}

	/// <summary>
	/// Gives every empty serialized object field of the app's component a child object, as the scene's saved
	/// data does: a GameObject, or an object with the field's component (arrays: one per slot). extra names
	/// components to add to a field's object (e.g. a GameObject the code reads a UILabel from).
	/// </summary>
	public static void Wire(Component c, params (string field, Type comp)[] extra)
	{
		// Walks base types until reaching a type from Unity's engine assembly, so only the app's
		// declared fields are filled.
		for (Type t = c.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Same rule Unity serializes by: public, or marked [SerializeField].
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				// Fields typed as another AppBaseControl are left empty rather than given a new
				// controller.
				if (f.GetCustomAttribute<HideInInspector>() != null || typeof(AppBaseControl).IsAssignableFrom(f.FieldType)) continue;
				List<Type> adds = new List<Type>();
				// Several extra entries for one field name all apply.
				foreach (var e in extra) if (e.field == f.Name) adds.Add(e.comp);
				Type ft = f.FieldType;
				if (ft.IsArray)
				{
					Array arr = (Array)f.GetValue(c);
					// A null array is skipped; the array's length must already be set. Only null
					// slots are filled.
					if (arr == null || !Makeable(ft.GetElementType())) continue;
					for (int i = 0; i < arr.Length; i++)
						if (arr.GetValue(i) == null) arr.SetValue(Make(c.gameObject, f.Name + i, ft.GetElementType(), adds), i);
				}
				else if (Makeable(ft) && f.GetValue(c) as UnityEngine.Object == null)
				{
					f.SetValue(c, Make(c.gameObject, f.Name, ft, adds));
				}
			}
		}
	}

	static bool Makeable(Type t)
	{
		return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
	}

	static object Make(GameObject parent, string name, Type t, List<Type> adds)
	{
		GameObject go = MenuScene.Child(parent, name);
		// Extra components go on first, so GetComponent below can return one of them instead of
		// adding a duplicate.
		foreach (Type a in adds) go.AddComponent(a);
		if (t == typeof(GameObject)) return go;
		// Every GameObject already has a Transform, and one cannot be added.
		if (t == typeof(Transform)) return go.transform;
		// Renderer cannot be added as such, so a MeshRenderer stands in.
		if (t == typeof(Renderer)) t = typeof(MeshRenderer);
		return go.GetComponent(t) ?? go.AddComponent(t);
	}
}
