// Test helper: the album and alarm pages of the Menu scene (MenuScene): stand-ins for the page prefabs
// Prefabs/SceneMenu/Album/PnlAlbum and Prefabs/SceneMenu/Alarm/PnlAlarm with the sub-prefabs their serialized fields name.
using System.Collections.Generic;
using UnityEngine;
using static MenuScene;

public static class AlbumAlarmScene
{
	/// <summary>
	/// Builds n children named name0 to name(n-1) under parent and returns them in index order. The
	/// counts given here (5, 2, 2) fix how many slots each dialog's array gets.
	/// </summary>
	static GameObject[] Objs(string name, GameObject parent, int n)
	{
		var a = new GameObject[n];
		for (int i = 0; i < n; i++) a[i] = Child(parent, name + i);
		return a;
	}

	/// <summary>Enters the Menu scene with the page as its first page; returns the page.</summary>
	public static T OpenPage<T>(string name) where T : PageBaseControl
	{
		// Both page builders are registered on every call, so either page name can be opened.
		// gotoPageName is set before Enter so the scene starts on that page. GetComponent<T>
		// yields null if the active panel lacks T, which callers assert against.
		SetPage("Album", AlbumPage);
		SetPage("Alarm", AlarmPage);
		AppConfig.gotoPageName = name;
		return Enter().GetPnlActive().GetComponent<T>();
	}

	/// <summary>A scroll view with a panel, and a node under it.</summary>
	static GameObject Scroll(string name, GameObject parent, out UIScrollView sv)
	{
		// The UIPanel and UIScrollView sit on the "…Panel" parent, not on the returned node. The
		// scroll view is therefore passed back through sv, while callers hang grids and sorters on
		// the inner node.
		GameObject panel = Child(parent, name + "Panel");
		panel.AddComponent<UIPanel>();
		sv = panel.AddComponent<UIScrollView>();
		sv.movement = UIScrollView.Movement.Vertical;
		return Child(panel, name);
	}

	/// <summary>
	/// Gives the NowVoiceText label its own panel and scroll view, with a TweenPosition on the
	/// label itself. Both voice panels get a separate copy from this method.
	/// </summary>
	static UILabel ScrollingText(GameObject parent)
	{
		GameObject panel = Child(parent, "TextPanel");
		panel.AddComponent<UIPanel>();
		panel.AddComponent<UIScrollView>();
		UILabel text = Add<UILabel>(panel, "NowVoiceText");
		text.gameObject.AddComponent<TweenPosition>();
		return text;
	}

	/// <summary>
	/// Returns the collider rather than the GameObject, because that is what the page fields hold.
	/// The paging test reads its enabled flag to see whether a turn in that direction is offered.
	/// </summary>
	static BoxCollider Arrow(string name, GameObject parent)
	{
		BoxCollider b = Add<BoxCollider>(parent, name);
		b.gameObject.AddComponent<UISprite>();
		return b;
	}

	/// <summary>
	/// The item is built with no parent and serves as the row template for a voice list. Each call
	/// makes a new one, so the album list and the alarm list never share a template.
	/// </summary>
	static GameObject VoiceItem()
	{
		GameObject item = Child(null, "VoiceListItem");
		item.AddComponent<UISprite>();
		item.AddComponent<UIDragScrollView>();
		item.AddComponent<TweenPosition>();
		item.AddComponent<BoxCollider>();
		// The row's VoiceText field gets the Text label, which the tests read back through
		// GetField.
		Set(item.AddComponent<VoiceListItem>(), "VoiceText", Add<UILabel>(item, "Text"));
		return item;
	}

	/// <summary>
	/// Copies Many's result into a List&lt;T&gt; because the page fields are typed as lists.
	/// </summary>
	static List<T> List<T>(string name, GameObject parent, int n) where T : Component
	{
		return new List<T>(Many<T>(parent, name, n));
	}

	static void AlbumPage(GameObject page)
	{
		PnlAlbumControl pac = page.AddComponent<PnlAlbumControl>();

		// The icon template is parentless; IconMove's Voice field points at the speaker child. The
		// speaker starts hidden, and the album test expects it to become active for a card that
		// has voices.
		GameObject icon = Child(null, "Icon");
		icon.AddComponent<UITexture>();
		icon.AddComponent<TweenAlpha>();
		icon.AddComponent<TweenPosition>();
		icon.AddComponent<BoxCollider>();
		icon.AddComponent<UIDragScrollView>();
		GameObject speaker = Child(icon, "Voice");
		speaker.AddComponent<UISprite>();
		speaker.SetActive(false);
		Set(icon.AddComponent<IconMove>(), "Voice", speaker);
		Set(pac, "Icon", icon);

		// IconSort goes on the inner node under the scroll panel; the ScrollView field gets the
		// panel's own UIScrollView.
		GameObject iconParent = Scroll("IconParent", page, out UIScrollView sv);
		iconParent.AddComponent<IconSort>();
		Set(pac, "IconParent", iconParent);
		Set(pac, "ScrollView", sv);

		// The zoom panel is parentless and only reachable through the detail panel's Voice field.
		GameObject zoom = Child(null, "PnlAlbumVoice");
		PnlAlbumVoiceControl avc = zoom.AddComponent<PnlAlbumVoiceControl>();
		Set(avc, "MainTexture", Add<UITexture>(zoom, "Main").gameObject);
		Set(avc, "BackGround", Add<UISprite>(zoom, "Bg"));

		GameObject detail = Child(null, "PnlAlbumDetail");
		detail.AddComponent<TweenAlpha>();
		PnlAlbumDetailControl adc = detail.AddComponent<PnlAlbumDetailControl>();
		Set(adc, "Voice", zoom);
		Set(adc, "VoiceText", Child(detail, "BtnVoiceText"));
		Set(adc, "MainTexture", Add<UITexture>(detail, "Main"));
		Set(adc, "Title", Add<UILabel>(detail, "Title"));
		// Three TweenPositions under the detail panel fill its TP list.
		Set(adc, "TP", List<TweenPosition>("TP", detail, 3));
		Set(pac, "AlbumDetail", detail);

		// This one dialog object is assigned both to the album page and, further down, to the
		// voice list. Both therefore open the same search dialog.
		GameObject dialog = Child(null, "AlbumDialog");
		AlbumDialog ad = dialog.AddComponent<AlbumDialog>();
		Set(ad, "GetItem", Child(dialog, "GetItem"));
		Set(ad, "Check", Objs("Check", dialog, 5));
		Set(ad, "Disp", Objs("Disp", dialog, 2));
		Set(ad, "AsceDesce", Objs("AsceDesce", dialog, 2));
		Set(ad, "NotVoiceList", Child(dialog, "NotVoiceList"));
		Set(pac, "AlbumDialog", dialog);

		GameObject list = Child(null, "PnlAlbumVoiceList");
		PnlAlbumVoiceList avl = list.AddComponent<PnlAlbumVoiceList>();
		Set(avl, "VoiceListItem", VoiceItem());
		// The voice rows go under a UIGrid on the inner scroll node, while the list's ScrollView
		// field gets the panel's scroll view.
		GameObject listItems = Scroll("Items", list, out UIScrollView lsv);
		listItems.AddComponent<UIGrid>();
		Set(avl, "VoiceListItemParent", listItems);
		Set(avl, "ScrollView", lsv);
		Set(avl, "ButtonPlay", Child(list, "BtnPlay"));
		Set(avl, "ButtonStop", Child(list, "BtnStop"));
		Set(avl, "AlbumDialog", dialog);
		// The Left/Right arrows here belong to the list, separate from the page's own pair made
		// below under the same names.
		Set(avl, "LeftPage", Arrow("Left", list));
		Set(avl, "RightPage", Arrow("Right", list));
		// The list gets one TweenAlpha, and its object also carries a BoxCollider.
		List<TweenAlpha> lta = List<TweenAlpha>("TA", list, 1);
		lta[0].gameObject.AddComponent<BoxCollider>();
		Set(avl, "TA", lta);
		Set(avl, "Pos", List<TweenPosition>("Pos", list, 2));
		Set(avl, "NowVoiceText", ScrollingText(list));
		Set(avl, "PageText", Add<UILabel>(list, "PageText"));
		Set(avl, "TextPos", Child(list, "TextPos").transform);
		Set(pac, "VoiceList", list);

		GameObject listButton = Child(page, "BtnVoiceList");
		listButton.AddComponent<UISprite>();
		listButton.AddComponent<UIButton>();
		Set(pac, "ListButton", listButton);
		Set(pac, "LeftPage", Arrow("Left", page));
		Set(pac, "RightPage", Arrow("Right", page));
		Set(pac, "PageNumberText", Add<UILabel>(page, "PageNumber"));
		// A small blank 8×8 texture fills the page's tex field.
		Set(pac, "tex", new Texture2D(8, 8));
		// Two TweenAlphas; only the second carries a BoxCollider.
		List<TweenAlpha> ta = List<TweenAlpha>("TA", page, 2);
		ta[1].gameObject.AddComponent<BoxCollider>();
		Set(pac, "TA", ta);
		Set(pac, "Pos", List<TweenPosition>("Pos", page, 2));
	}

	static void AlarmPage(GameObject page)
	{
		PnlAlarmControl ac = page.AddComponent<PnlAlarmControl>();

		// The set-dialog row template is parentless, with a Check child and a Name label.
		// AlarmSetDialog receives it as SetItem and lays rows out in the UIGrid on the inner
		// scroll node.
		GameObject setItem = Child(null, "SetItem");
		setItem.AddComponent<UIDragScrollView>();
		AlarmSetDialogItem sdi = setItem.AddComponent<AlarmSetDialogItem>();
		Set(sdi, "Check", Child(setItem, "Check"));
		Set(sdi, "ItemName", Add<UILabel>(setItem, "Name"));
		GameObject setDialog = Child(null, "AlarmSetDialog");
		AlarmSetDialog asd = setDialog.AddComponent<AlarmSetDialog>();
		GameObject grid = Scroll("Grid", setDialog, out UIScrollView gsv);
		Set(asd, "GridItem", grid.AddComponent<UIGrid>());
		Set(asd, "ScrollView", gsv);
		Set(asd, "SetItem", setItem);

		GameObject charDialog = Child(null, "AlarmCharcterDialog");
		// The character dialog gets five Check slots; the test's OnClickItem03 picks among them.
		Set(charDialog.AddComponent<AlarmCharcterDialog>(), "Check", Objs("Check", charDialog, 5));

		GameObject voiceSet = Child(null, "PnlAlarmVoiceSet");
		PnlAlarmVoiceSet avs = voiceSet.AddComponent<PnlAlarmVoiceSet>();
		GameObject items = Scroll("Items", voiceSet, out UIScrollView isv);
		items.AddComponent<UIGrid>();
		Set(avs, "VoiceListItem", VoiceItem());
		Set(avs, "VoiceListItemParent", items);
		Set(avs, "ScrollView", isv);
		Set(avs, "ButtonPlay", Child(voiceSet, "BtnPlay"));
		Set(avs, "ButtonStop", Child(voiceSet, "BtnStop"));
		Set(avs, "CharcterDialog", charDialog);
		Set(avs, "SetDialog", setDialog);
		Set(avs, "ReturnButton", Child(voiceSet, "BtnReturn"));
		Set(avs, "VoiceSetName", Add<UILabel>(voiceSet, "SetName"));
		Set(avs, "CharacterName", Add<UILabel>(voiceSet, "CharName"));
		Set(avs, "NowVoiceText", ScrollingText(voiceSet));
		Set(avs, "TextPos", Child(voiceSet, "TextPos").transform);
		// Four TweenAlphas; the second also carries a UIButton and a TweenPosition. Pos here is a
		// single TweenPosition, not a list as on the album page.
		List<TweenAlpha> vta = List<TweenAlpha>("TA", voiceSet, 4);
		vta[1].gameObject.AddComponent<UIButton>();
		vta[1].gameObject.AddComponent<TweenPosition>();
		Set(avs, "TA", vta);
		Set(avs, "Pos", Add<TweenPosition>(voiceSet, "Pos"));
		Set(ac, "VoiceSet", voiceSet);

		// TimeLabel is parentless, with a label and a collider; the set panel receives only its
		// UILabel.
		GameObject timeLabel = Child(null, "TimeLabel");
		timeLabel.AddComponent<UILabel>();
		timeLabel.AddComponent<BoxCollider>();
		GameObject timerSet = Child(null, "PnlAlarmSet");
		PnlAlarmSetControl asc = timerSet.AddComponent<PnlAlarmSetControl>();
		// The scroll views are discarded. Hour and minute wheels have 80-unit cells and a
		// UICenterOnChild, which the alarm test drives with CenterOn. Only the minute wheel also
		// has a UIWrapContent.
		GameObject hour = Scroll("Hour", timerSet, out _);
		hour.AddComponent<UIGrid>().cellHeight = 80;
		hour.AddComponent<UICenterOnChild>();
		GameObject minute = Scroll("Minute", timerSet, out _);
		minute.AddComponent<UIGrid>().cellHeight = 80;
		minute.AddComponent<UIWrapContent>();
		minute.AddComponent<UICenterOnChild>();
		Set(asc, "TimeLabel", timeLabel.GetComponent<UILabel>());
		Set(asc, "Hour", hour);
		Set(asc, "Minute", minute);
		Set(asc, "Pos", Add<TweenPosition>(timerSet, "Pos"));
		Set(ac, "TimerSet", timerSet);

		// The on/off and snooze switches are UISliders; the tests read their value as 0 or 1.
		Set(ac, "OnOffSwitch", Add<UISlider>(page, "OnOff"));
		Set(ac, "SnoozeSwitch", Add<UISlider>(page, "Snooze"));
		Set(ac, "OnOffUEL", Add<UIEventListener>(page, "OnOffListener"));
		Set(ac, "VoiceSetName", Add<UILabel>(page, "VoiceSetName"));
		Set(ac, "TimerLabel", Add<UILabel>(page, "TimerLabel"));
		Set(ac, "OnOffLabel", Add<UILabel>(page, "OnOffLabel"));
		Set(ac, "SnoozeLabel", Add<UILabel>(page, "SnoozeLabel"));
		Set(ac, "SeatLabel", List<UILabel>("Seat", page, 2));
		// Five TweenAlphas, each given a UIButton, plus five Pos tweens and a ReturnPos tween.
		List<TweenAlpha> alpha = List<TweenAlpha>("Alpha", page, 5);
		foreach (TweenAlpha a in alpha) a.gameObject.AddComponent<UIButton>();
		Set(ac, "Alpha", alpha);
		Set(ac, "Pos", List<TweenPosition>("Pos", page, 5));
		Set(ac, "ReturnPos", Add<TweenPosition>(page, "ReturnPos"));
	}
}
