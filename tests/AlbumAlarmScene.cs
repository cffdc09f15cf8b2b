// Test helper: the Menu scene with only the objects that MenuControl's opening of a page and the album and alarm
// pages use, and stand-ins for the page prefabs Prefabs/SceneMenu/Album/PnlAlbum and Prefabs/SceneMenu/Alarm/PnlAlarm
// (with the sub-prefabs their serialized fields name). Nodes are prefab assets; the scene's roots are instantiated
// from them, so every Awake runs with its fields already set, as when Unity loads a scene.
using System.Collections.Generic;
using UnityEngine;

public static class AlbumAlarmScene
{
	static GameObject N(string name, GameObject parent = null)
	{
		GameObject go = Resources.CreatePrefab(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T C<T>(string name, GameObject parent) where T : Component { return N(name, parent).AddComponent<T>(); }

	static void F(object target, string field, object value) { Boot.SetField(target, field, value); }

	static T[] Many<T>(string name, GameObject parent, int n) where T : Component
	{
		var a = new T[n];
		for (int i = 0; i < n; i++) a[i] = C<T>(name + i, parent);
		return a;
	}

	static GameObject[] Objs(string name, GameObject parent, int n)
	{
		var a = new GameObject[n];
		for (int i = 0; i < n; i++) a[i] = N(name + i, parent);
		return a;
	}

	static GameObject Spawn(GameObject asset)
	{
		GameObject go = (GameObject)Object.Instantiate(asset);
		go.name = asset.name;
		return go;
	}

	/// <summary>Loads the Menu scene with its controller and lets MenuControl open the page; returns the page.</summary>
	public static T OpenPage<T>(string name) where T : PageBaseControl
	{
		Resources.SetAsset("Prefabs/SceneMenu/Album/PnlAlbum", AlbumPage());
		Resources.SetAsset("Prefabs/SceneMenu/Alarm/PnlAlarm", AlarmPage());
		GameObject myPage = N("PnlMyPage");	// the page the alarm returns to
		myPage.AddComponent<PageBaseControl>();
		Resources.SetAsset("Prefabs/SceneMenu/MyPage/PnlMyPage", myPage);
		GameObject loading = N("PnlLoading_Long");
		GameObject alpha = N("Alpha", loading);
		alpha.AddComponent<UISprite>();
		alpha.AddComponent<TweenAlpha>();
		F(loading.AddComponent<PnlLoading>(), "alphaObg", alpha);
		F(loading.GetComponent<PnlLoading>(), "spr_loadBlock", Many<UISprite>("Block", loading, 7));
		Resources.SetAsset("Prefabs/Common/PnlLoading_Long", loading);
		GameObject unloader = N("AssetBundleUnloader");
		unloader.AddComponent<AssetBundleUnloader>();
		Resources.SetAsset("Prefabs/AssetBundleUnloader", unloader);

		Application.LoadLevel("Menu");
		EngineHost.RunFrame();
		AppConfig.gotoPageName = name;
		AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.ALARM] = string.Empty;	// tutorial already seen

		GameObject root = N("UI Root");
		root.AddComponent<UIRoot>();
		root.AddComponent<NGUIUtilScalableUIRoot>();
		Spawn(root);
		Spawn(CommonDialogObject());
		GameObject shortLoad = N("PnlLoadingShort");
		GameObject shortAlpha = N("Alpha", shortLoad);
		shortAlpha.AddComponent<UISprite>();
		shortAlpha.AddComponent<TweenAlpha>();
		PnlLoadingShort pls = shortLoad.AddComponent<PnlLoadingShort>();
		F(pls, "alphaObg", shortAlpha);
		F(pls, "spr_loadBlock", Many<UISprite>("Block", shortLoad, 7));
		Spawn(shortLoad);

		GameObject ctl = N("Controller");
		MenuControl menu = ctl.AddComponent<MenuControl>();
		F(menu, "m_UICamera", C<UICamera>("Camera", ctl));
		GameObject header = N("Header", ctl);
		header.AddComponent<HeaderControl>();
		F(menu, "m_Header", header);
		GameObject footer = N("Footer", ctl);
		FooterControl fc = footer.AddComponent<FooterControl>();
		F(fc, "ObjFrontIcon", Objs("Front", footer, 6));
		F(fc, "sprFrontIcon", Many<UISprite>("FrontSpr", footer, 6));
		F(fc, "sprBackBtn", Many<UISprite>("Back", footer, 6));
		F(fc, "objShadow", Objs("Shadow", footer, 6));
		F(fc, "sprShadow_Paillar", Many<UISprite>("Pillar", footer, 8));
		F(fc, "Footer", footer.AddComponent<TweenPosition>());
		F(menu, "m_Footer", footer);
		F(menu, "headerBgObj", N("HeaderBg", ctl));
		F(menu, "footerBgObj", N("FooterBg", ctl));
		F(menu, "debugObject", N("Debug", ctl));
		Spawn(ctl);

		T page = null;
		EngineHost.RunUntil(() => { GameObject go = GameObject.Find("Pnl" + name); return (page = go ? go.GetComponent<T>() : null) != null; }, 10f);
		return page;
	}

	static GameObject CommonDialogObject()
	{
		GameObject go = N("CommonDialog");
		CommonDialog cd = go.AddComponent<CommonDialog>();
		F(cd, "lblTitle", C<UILabel>("Title", go));
		F(cd, "lblText", C<UILabel>("Text", go));
		F(cd, "dialogWindow", C<UISprite>("Window", go).gameObject);
		F(cd, "wgtOneButton", C<UIWidget>("One", go));
		F(cd, "wgtTwoButton", C<UIWidget>("Two", go));
		F(cd, "gridDialog", C<UIGrid>("Grid", go));
		F(cd, "scrDialog", C<UIScrollView>("Scroll", go));
		F(cd, "wgtScrollBar", N("Bar", go));
		GameObject voiceItem = N("VoiceItem");
		F(voiceItem.AddComponent<WgtDialogGetItemVoice>(), "lblText", Many<UILabel>("L", voiceItem, 2));
		F(cd, "wgtGetItemDialogVoice", voiceItem);
		F(cd, "wgtGetItemDialog", N("Item"));
		return go;
	}

	/// <summary>A scroll view with a panel, and a node under it.</summary>
	static GameObject Scroll(string name, GameObject parent, out UIScrollView sv)
	{
		GameObject panel = N(name + "Panel", parent);
		panel.AddComponent<UIPanel>();
		sv = panel.AddComponent<UIScrollView>();
		sv.movement = UIScrollView.Movement.Vertical;
		return N(name, panel);
	}

	static UILabel ScrollingText(GameObject parent)
	{
		GameObject panel = N("TextPanel", parent);
		panel.AddComponent<UIPanel>();
		panel.AddComponent<UIScrollView>();
		UILabel text = C<UILabel>("NowVoiceText", panel);
		text.gameObject.AddComponent<TweenPosition>();
		return text;
	}

	static BoxCollider Arrow(string name, GameObject parent)
	{
		BoxCollider b = C<BoxCollider>(name, parent);
		b.gameObject.AddComponent<UISprite>();
		return b;
	}

	static GameObject VoiceItem()
	{
		GameObject item = N("VoiceListItem");
		item.AddComponent<UISprite>();
		item.AddComponent<UIDragScrollView>();
		item.AddComponent<TweenPosition>();
		item.AddComponent<BoxCollider>();
		F(item.AddComponent<VoiceListItem>(), "VoiceText", C<UILabel>("Text", item));
		return item;
	}

	static List<T> List<T>(string name, GameObject parent, int n) where T : Component
	{
		return new List<T>(Many<T>(name, parent, n));
	}

	static GameObject AlbumPage()
	{
		GameObject page = N("PnlAlbum");
		PnlAlbumControl pac = page.AddComponent<PnlAlbumControl>();

		GameObject icon = N("Icon");
		icon.AddComponent<UITexture>();
		icon.AddComponent<TweenAlpha>();
		icon.AddComponent<TweenPosition>();
		icon.AddComponent<BoxCollider>();
		icon.AddComponent<UIDragScrollView>();
		GameObject speaker = N("Voice", icon);
		speaker.AddComponent<UISprite>();
		speaker.SetActive(false);
		F(icon.AddComponent<IconMove>(), "Voice", speaker);
		F(pac, "Icon", icon);

		GameObject iconParent = Scroll("IconParent", page, out UIScrollView sv);
		iconParent.AddComponent<IconSort>();
		F(pac, "IconParent", iconParent);
		F(pac, "ScrollView", sv);

		GameObject zoom = N("PnlAlbumVoice");
		PnlAlbumVoiceControl avc = zoom.AddComponent<PnlAlbumVoiceControl>();
		F(avc, "MainTexture", C<UITexture>("Main", zoom).gameObject);
		F(avc, "BackGround", C<UISprite>("Bg", zoom));

		GameObject detail = N("PnlAlbumDetail");
		detail.AddComponent<TweenAlpha>();
		PnlAlbumDetailControl adc = detail.AddComponent<PnlAlbumDetailControl>();
		F(adc, "Voice", zoom);
		F(adc, "VoiceText", N("BtnVoiceText", detail));
		F(adc, "MainTexture", C<UITexture>("Main", detail));
		F(adc, "Title", C<UILabel>("Title", detail));
		F(adc, "TP", List<TweenPosition>("TP", detail, 3));
		F(pac, "AlbumDetail", detail);

		GameObject dialog = N("AlbumDialog");
		AlbumDialog ad = dialog.AddComponent<AlbumDialog>();
		F(ad, "GetItem", N("GetItem", dialog));
		F(ad, "Check", Objs("Check", dialog, 5));
		F(ad, "Disp", Objs("Disp", dialog, 2));
		F(ad, "AsceDesce", Objs("AsceDesce", dialog, 2));
		F(ad, "NotVoiceList", N("NotVoiceList", dialog));
		F(pac, "AlbumDialog", dialog);

		GameObject list = N("PnlAlbumVoiceList");
		PnlAlbumVoiceList avl = list.AddComponent<PnlAlbumVoiceList>();
		F(avl, "VoiceListItem", VoiceItem());
		GameObject listItems = Scroll("Items", list, out UIScrollView lsv);
		listItems.AddComponent<UIGrid>();
		F(avl, "VoiceListItemParent", listItems);
		F(avl, "ScrollView", lsv);
		F(avl, "ButtonPlay", N("BtnPlay", list));
		F(avl, "ButtonStop", N("BtnStop", list));
		F(avl, "AlbumDialog", dialog);
		F(avl, "LeftPage", Arrow("Left", list));
		F(avl, "RightPage", Arrow("Right", list));
		List<TweenAlpha> lta = List<TweenAlpha>("TA", list, 1);
		lta[0].gameObject.AddComponent<BoxCollider>();
		F(avl, "TA", lta);
		F(avl, "Pos", List<TweenPosition>("Pos", list, 2));
		F(avl, "NowVoiceText", ScrollingText(list));
		F(avl, "PageText", C<UILabel>("PageText", list));
		F(avl, "TextPos", N("TextPos", list).transform);
		F(pac, "VoiceList", list);

		GameObject listButton = N("BtnVoiceList", page);
		listButton.AddComponent<UISprite>();
		listButton.AddComponent<UIButton>();
		F(pac, "ListButton", listButton);
		F(pac, "LeftPage", Arrow("Left", page));
		F(pac, "RightPage", Arrow("Right", page));
		F(pac, "PageNumberText", C<UILabel>("PageNumber", page));
		F(pac, "tex", new Texture2D(8, 8));
		List<TweenAlpha> ta = List<TweenAlpha>("TA", page, 2);
		ta[1].gameObject.AddComponent<BoxCollider>();
		F(pac, "TA", ta);
		F(pac, "Pos", List<TweenPosition>("Pos", page, 2));
		return page;
	}

	static GameObject AlarmPage()
	{
		GameObject page = N("PnlAlarm");
		PnlAlarmControl ac = page.AddComponent<PnlAlarmControl>();

		GameObject setItem = N("SetItem");
		setItem.AddComponent<UIDragScrollView>();
		AlarmSetDialogItem sdi = setItem.AddComponent<AlarmSetDialogItem>();
		F(sdi, "Check", N("Check", setItem));
		F(sdi, "ItemName", C<UILabel>("Name", setItem));
		GameObject setDialog = N("AlarmSetDialog");
		AlarmSetDialog asd = setDialog.AddComponent<AlarmSetDialog>();
		GameObject grid = Scroll("Grid", setDialog, out UIScrollView gsv);
		F(asd, "GridItem", grid.AddComponent<UIGrid>());
		F(asd, "ScrollView", gsv);
		F(asd, "SetItem", setItem);

		GameObject charDialog = N("AlarmCharcterDialog");
		F(charDialog.AddComponent<AlarmCharcterDialog>(), "Check", Objs("Check", charDialog, 5));

		GameObject voiceSet = N("PnlAlarmVoiceSet");
		PnlAlarmVoiceSet avs = voiceSet.AddComponent<PnlAlarmVoiceSet>();
		GameObject items = Scroll("Items", voiceSet, out UIScrollView isv);
		items.AddComponent<UIGrid>();
		F(avs, "VoiceListItem", VoiceItem());
		F(avs, "VoiceListItemParent", items);
		F(avs, "ScrollView", isv);
		F(avs, "ButtonPlay", N("BtnPlay", voiceSet));
		F(avs, "ButtonStop", N("BtnStop", voiceSet));
		F(avs, "CharcterDialog", charDialog);
		F(avs, "SetDialog", setDialog);
		F(avs, "ReturnButton", N("BtnReturn", voiceSet));
		F(avs, "VoiceSetName", C<UILabel>("SetName", voiceSet));
		F(avs, "CharacterName", C<UILabel>("CharName", voiceSet));
		F(avs, "NowVoiceText", ScrollingText(voiceSet));
		F(avs, "TextPos", N("TextPos", voiceSet).transform);
		List<TweenAlpha> vta = List<TweenAlpha>("TA", voiceSet, 4);
		vta[1].gameObject.AddComponent<UIButton>();
		vta[1].gameObject.AddComponent<TweenPosition>();
		F(avs, "TA", vta);
		F(avs, "Pos", C<TweenPosition>("Pos", voiceSet));
		F(ac, "VoiceSet", voiceSet);

		GameObject timeLabel = N("TimeLabel");
		timeLabel.AddComponent<UILabel>();
		timeLabel.AddComponent<BoxCollider>();
		GameObject timerSet = N("PnlAlarmSet");
		PnlAlarmSetControl asc = timerSet.AddComponent<PnlAlarmSetControl>();
		GameObject hour = Scroll("Hour", timerSet, out _);
		hour.AddComponent<UIGrid>().cellHeight = 80;
		hour.AddComponent<UICenterOnChild>();
		GameObject minute = Scroll("Minute", timerSet, out _);
		minute.AddComponent<UIGrid>().cellHeight = 80;
		minute.AddComponent<UIWrapContent>();
		minute.AddComponent<UICenterOnChild>();
		F(asc, "TimeLabel", timeLabel.GetComponent<UILabel>());
		F(asc, "Hour", hour);
		F(asc, "Minute", minute);
		F(asc, "Pos", C<TweenPosition>("Pos", timerSet));
		F(ac, "TimerSet", timerSet);

		F(ac, "OnOffSwitch", C<UISlider>("OnOff", page));
		F(ac, "SnoozeSwitch", C<UISlider>("Snooze", page));
		F(ac, "OnOffUEL", C<UIEventListener>("OnOffListener", page));
		F(ac, "VoiceSetName", C<UILabel>("VoiceSetName", page));
		F(ac, "TimerLabel", C<UILabel>("TimerLabel", page));
		F(ac, "OnOffLabel", C<UILabel>("OnOffLabel", page));
		F(ac, "SnoozeLabel", C<UILabel>("SnoozeLabel", page));
		F(ac, "SeatLabel", List<UILabel>("Seat", page, 2));
		List<TweenAlpha> alpha = List<TweenAlpha>("Alpha", page, 5);
		foreach (TweenAlpha a in alpha) a.gameObject.AddComponent<UIButton>();
		F(ac, "Alpha", alpha);
		F(ac, "Pos", List<TweenPosition>("Pos", page, 5));
		F(ac, "ReturnPos", C<TweenPosition>("ReturnPos", page));
		return page;
	}
}
