// Test helper: the Login scene (a Unity scene asset, not in the repository) built with the objects that the serialized
// fields of LoginControl, CommonDialog, BtnManager and DebugServerSwitcher need, and the PnlLoading_Long prefab it loads.
using UnityEngine;

public static class LoginScene
{
	/// <summary>Makes "Login" load this scene and puts the prefabs it loads (the loading panel, the bundle unloader
	/// of its sound downloads) at their Resources paths.</summary>
	public static void Register()
	{
		EngineHost.SceneBuilders["Login"] = Build;
		Resources.SetAsset("Prefabs/Common/PnlLoading_Long", LoadingPrefab());
		GameObject unloader = Resources.CreatePrefab("AssetBundleUnloader");
		unloader.AddComponent<AssetBundleUnloader>();
		Resources.SetAsset("Prefabs/AssetBundleUnloader", unloader);
	}

	public static void Unregister() { EngineHost.SceneBuilders.Remove("Login"); }

	/// <summary>The scene's content; its components wake when the root is activated, with every field set.</summary>
	public static void Build()
	{
		GameObject root = new GameObject("UI Root");
		root.SetActive(false);
		root.AddComponent<UIRoot>().manualHeight = 1136;
		root.AddComponent<NGUIUtilScalableUIRoot>();
		GameObject cam = Child(root, "Camera");
		UICamera uiCamera = cam.AddComponent<UICamera>();
		Child(root, "BtnManager").AddComponent<BtnManager>();
		BuildCommonDialog(Child(cam, "CommonDialog"));

		GameObject panel = Child(cam, "LoginControl");
		LoginControl login = panel.AddComponent<LoginControl>();
		Set(login, "pnl", panel.AddComponent<UIPanel>());
		Set(login, "m_UICamera", uiCamera);
		Set(login, "m_CompanyLogoObj", Child(panel, "CompanyLogo"));
		GameObject logo = Child(panel, "Logo");
		Set(login, "obj_Logo", logo);
		Set(login, "wgt_Logo", Child(logo, "wgt_Logo").AddComponent<UIWidget>());
		Set(login, "wgt_Logo_Base", Child(logo, "wgt_Logo_Base").AddComponent<UIWidget>());
		foreach (string name in new[] { "spr_Bg", "spr_Sky", "spr_Sky_Rainbow", "spr_Char", "spr_TitleLogo", "spr_ProjectLogo", "spr_LogoRainbow", "spr_SubTitleLogo", "spr_GameStartBg" })
			Set(login, name, Child(panel, name).AddComponent<UISprite>());
		Set(login, "particle_SubTitle", Child(panel, "particle_SubTitle").AddComponent<ParticleSystem>());
		GameObject ui = Child(panel, "wgt_UI");
		Set(login, "wgt_UI", ui.AddComponent<UIWidget>());
		GameObject start = Button(ui, "StartButton", login, "OnClickStartButton");
		Set(login, "m_ObjStartButton", start);
		Set(login, "spr_StartButton", start.AddComponent<UISprite>());
		Set(login, "spr_TansferBtn", Button(ui, "TransferButton", login, "OnClickTransferButton").AddComponent<UISprite>());
		Set(login, "spr_MenuBtn", Button(ui, "MenuButton", login, "OnClickMenuButton").AddComponent<UISprite>());

		GameObject menu = Child(panel, "MenuDialog");
		Button(menu, "QAButton", login, "OnClickQAButton");
		Button(menu, "CacheClearButton", login, "OnClickCacheClearButton");
		Button(menu, "MailButton", login, "OnClickMailer");
		Button(menu, "CancelButton", login, "OnClickMenuCancelButton");
		menu.SetActive(false);
		Set(login, "m_MenuDialogObj", menu);
		GameObject qa = Child(panel, "QADialog");
		Button(qa, "CancelButton", login, "OnClickQACancelButton");
		qa.SetActive(false);
		Set(login, "m_QADialogObj", qa);
		GameObject transfer = Child(panel, "TransferDialog");
		Set(login, "Lbltransfer", Child(transfer, "Lbltransfer").AddComponent<UILabel>());
		Button(transfer, "OkButton", login, "OnClickTransferDialogOkButton");
		Button(transfer, "CancelButton", login, "OnClickTransferDialogCancelButton");
		transfer.SetActive(false);
		Set(login, "m_TransferDialogObj", transfer);

		GameObject debug = Child(cam, "DebugServerSwitcher");
		DebugServerSwitcher switcher = debug.AddComponent<DebugServerSwitcher>();
		Set(switcher, "label", Child(debug, "Label").AddComponent<UILabel>());
		Set(login, "debug_", switcher);
		Set(login, "debugButton", Child(panel, "DebugButton"));
		root.SetActive(true);
	}

	/// <summary>The common dialog: window with title and text, one- and two-button rows, the item grid and its scroll bar.</summary>
	static void BuildCommonDialog(GameObject go)
	{
		CommonDialog dialog = go.AddComponent<CommonDialog>();
		GameObject window = Child(go, "DialogWindow");
		window.AddComponent<UISprite>().height = 342;
		Set(dialog, "dialogWindow", window);
		Set(dialog, "lblTitle", Child(window, "lblTitle").AddComponent<UILabel>());
		Set(dialog, "lblText", Child(window, "lblText").AddComponent<UILabel>());
		GameObject one = Child(window, "OneButton");
		Set(dialog, "wgtOneButton", one.AddComponent<UIWidget>());
		Button(one, "OkButton", dialog, "OnClickOk");
		GameObject two = Child(window, "TwoButton");
		Set(dialog, "wgtTwoButton", two.AddComponent<UIWidget>());
		Button(two, "OkButton", dialog, "OnClickOk");
		Button(two, "CancelButton", dialog, "OnClickCancel");
		GameObject scroll = Child(window, "Scroll");
		scroll.AddComponent<UIPanel>();
		Set(dialog, "scrDialog", scroll.AddComponent<UIScrollView>());
		Set(dialog, "gridDialog", Child(scroll, "Grid").AddComponent<UIGrid>());
		GameObject bar = Child(window, "ScrollBar");
		bar.SetActive(false);
		Set(dialog, "wgtScrollBar", bar);
		GameObject item = Resources.CreatePrefab("WgtDialogGetItem");
		item.AddComponent<UIWidget>();
		Set(dialog, "wgtGetItemDialog", item);
		Set(dialog, "wgtGetItemDialogVoice", Resources.CreatePrefab("WgtDialogGetItemVoice"));
		one.SetActive(false);
		two.SetActive(false);
		window.SetActive(false);
	}

	/// <summary>Prefabs/Common/PnlLoading_Long: PnlLoading with its fading cover and seven spinning blocks.</summary>
	public static GameObject LoadingPrefab()
	{
		GameObject root = Resources.CreatePrefab("PnlLoading_Long");
		PnlLoading loading = root.AddComponent<PnlLoading>();
		GameObject cover = Child(root, "AlphaObj", true);
		cover.AddComponent<UIWidget>();
		cover.AddComponent<TweenAlpha>().enabled = false;
		Set(loading, "alphaObg", cover);
		Set(loading, "spr_loadBlock", Blocks(cover, true));
		return root;
	}

	/// <summary>Seven blocks under the cover (the spinners of PnlLoading and PnlLoadingShort).</summary>
	public static UISprite[] Blocks(GameObject cover, bool asset = false)
	{
		var blocks = new UISprite[7];
		for (int i = 0; i < blocks.Length; i++) blocks[i] = Child(cover, "Block" + i, asset).AddComponent<UISprite>();
		return blocks;
	}

	/// <summary>A child with a button whose onClick calls the method, as the scene wires it.</summary>
	public static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool asset = false)
	{
		GameObject go = asset ? Resources.CreatePrefab(name) : new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Set(object target, string field, object value) { Boot.SetField(target, field, value); }
}
