/*
 * Menu scene controller that owns page switching. Start links itself to the header and footer,
 * creates the diamond purchase dialog and a loading panel, and waits for the shop coroutine and
 * the scalable UI root. It then posts any launch URL scheme and finally opens
 * AppConfig.gotoPageName, defaulting to MyPage. gotoPage sets the header and footer backgrounds
 * and BGM, then the GotoPage coroutine swaps the page prefab a frame later and gives it a back
 * reference. It also slides the header and footer in and out, opens an information web view sized
 * to the device and shows tutorial dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;
using System;

public class MenuControl : AppBaseControl
{

    public static MenuControl self;
    private const string URL_SCHEME_KEY_SERIAL_CODE = "0";

    private PlayerData playerData = new PlayerData();
    private string m_UrlSchemeCode = string.Empty;

    [SerializeField]
    private UICamera m_UICamera = null; //UICamera

    [SerializeField]
    private GameObject m_Header = null; //Header
    private HeaderControl headerControl = null; //Headerスクリプト

    [SerializeField]
    private GameObject m_Footer = null; //Footer
    private FooterControl footerControl = null; //Footerスクリプト

    private GameObject m_PnlActive; //画面Prefab(Active)
    private string m_PagePrefabName; //画面のスクリプトのPrefab名

    private GameObject loadObj = null;
    private GameObject diaDialogObj = null;

    [SerializeField]
    private UIWidget wgtHeader;
    [SerializeField]
    private UIWidget wgtFooter;

    [SerializeField]
    private GameObject headerBgObj;
    [SerializeField]
    private GameObject footerBgObj;

    [SerializeField]
    private GameObject debugObject;

    [SerializeField]
    private GameObject obj_InfoDialog;

    [SerializeField]
    private UISprite spr_InfoBg = null;

    //WebView関連------------------
    [SerializeField]
    private MainWebView m_InfoWebView = null;
    [SerializeField]
    private NGUIUtilScalableUIRoot uiRootScale;

    private float SCREEN_WIDTH;
    private float SCREEN_HEIGHT;

    private float WINDOW_WIDTH;
    private float WINDOW_HEIGHT;

    MenuDiaLogCallBack menuInfo_CB = null;
    //------------------
    //チュートリアル関連----
    [SerializeField]
    private GameObject obj_TutorialDialog;
    private GameObject res_TutorialObj = null;
    string nowPage_Tutorial = null;

    /// <summary>
    /// Shape of the URL scheme reply; only status is read, after JsonMapper fills the fields by
    /// name.
    /// </summary>
    public class ResSerialCodeData
    {
        public string status;
        public string response_code;
        public string asset_version;
    }

    #region Main

    public override void Awake()
    {
        Debug.Log("*** MenuControl.Awake()");
        base.Awake();

        m_PnlActive = null;
        // Prefix of the resource folder that GotoPage loads pages from, built from the current
        // scene name.
        m_PagePrefabName = "Scene" + Application.loadedLevelName;
        debugObject.SetActive(false);

        //グローバル
        self = this;
    }

    IEnumerator Start()
    {
        Debug.Log("*** MenuControl.Start()");

        init();
        GetLoadingObj(m_UICamera);

        //Headerのスクリプト実体取得
        headerControl = m_Header.GetComponent<HeaderControl>();
        // These back references must be in place before gotoPage runs, since
        // FooterControl.GotoPage and HeaderControl rely on them to reach this controller.
        headerControl.m_HeaderMenuControl = this; //MenuControl

        //Footerのスクリプト実体取得
        footerControl = m_Footer.GetComponent<FooterControl>();
        footerControl.m_MenuControl = this; //MenuControl

        //ダイヤ購入ダイアログ生成
        diaDialogObj = Instantiate(Resources.Load<GameObject>("Prefabs/SceneMenu/Common/DiaPurchaseDialog")) as GameObject;
        // Parenting the dialog under this object makes DiaPurchaseDialog.self available once the
        // dialog's own Start has run.
        diaDialogObj.transform.parent = transform;
        diaDialogObj.transform.localPosition = Vector3.zero;
        diaDialogObj.transform.localScale = Vector3.one;

        //ロード表示
        loadObj = Instantiate(Resources.Load<GameObject>("Prefabs/Common/PnlLoading_Long")) as GameObject;
        loadObj.transform.parent = transform;
        loadObj.transform.localPosition = Vector3.zero;
        loadObj.transform.localScale = Vector3.one;
        // The long loading panel is shown immediately and is started again by every page change in
        // GotoPage.
        loadObj.GetComponent<PnlLoading>().StartLoad();

        CommonDialog.self.SetSoundManager(GetSoundManager());

        //AppShopデータの読み込み
        yield return StartCoroutine(ShopInfo.InitInApp(UserConfig.GetSID()));

        // Reached only after the shop coroutine above has finished.
        MainWebView infoView = GetMainWebView();
        m_InfoWebView = infoView;
        uiRootScale = GameObject.Find("UI Root").GetComponent<NGUIUtilScalableUIRoot>();

        // Screen sizes are read only after the UI root reports active. WINDOW_WIDTH and
        // WINDOW_HEIGHT feed the margin math in OpenInfoDialog, so that method depends on Start
        // getting this far.
        while (!uiRootScale.isActive)
            yield return null;

        float scale = uiRootScale.getResolutionScale();
        SCREEN_WIDTH = uiRootScale.manualWidth;
        SCREEN_HEIGHT = uiRootScale.manualHeight;
        WINDOW_WIDTH = Screen.width;
        WINDOW_HEIGHT = Screen.height;


        // A null or empty launch URL skips the server request entirely.
        m_UrlSchemeCode = Platform.PlatformUtil.GetLaunchURL();

        //Lunch URL Scheme
        ConnectContainer con = null;
        if (!string.IsNullOrEmpty(m_UrlSchemeCode))
        {
            Debug.Log("URL Scheme: " + m_UrlSchemeCode);

            con = GetConnect().Post(ConnectConfig.ApiType.URL_SCHEME, Connect.ResultType.JSON, true, false, (ConnectStatus stat, ref ConnectContainer container) =>
            {
                switch (stat)
                {
                    case ConnectStatus.INIT:
                        // The part before the '?' has everything up to its last "://" stripped and
                        // is appended to container.url, and each key=value pair after it becomes a
                        // post field. For example, with path part p and query k=1&m, p is appended
                        // and only k=1 is posted.
                        string[] arrScheme = m_UrlSchemeCode.Split('?');

                        // A string with no '?' or more than one leaves the request URL and post
                        // data unchanged.
                        if (2 == arrScheme.Length)
                        {
                            string path = Regex.Replace(arrScheme[0], "^.*://", string.Empty);
                            container.url += path;
                            string[] arrParam = arrScheme[1].Split('&');

                            foreach (var param in arrParam)
                            {
                                string[] arrKeyValue = param.Split('=');
                                // Pairs without exactly one '=' are dropped.
                                if (2 == arrKeyValue.Length)
                                {
                                    container.post.Add(arrKeyValue[0], arrKeyValue[1]);
                                }
                            }
                        }

                        break;
                    case ConnectStatus.VALIDATE:
                        break;
                    case ConnectStatus.FINISH:
                        break;
                    case ConnectStatus.ERROR:
                        break;
                }
            });

            while (con.isActive)
                yield return null;

            // A failed request skips only the serial code; the page below still opens.
            if (Connect.ErrorTypeID.None == con.errorType)
            {
                // responseString is parsed into ResSerialCodeData; an "ok" status is only logged.
                ResSerialCodeData resData = JsonMapper.ToObject<ResSerialCodeData>(con.responseString);

                if ("ok" == resData.status)
                {
                    Debug.Log("<color=#0F0>*** Get Serial Code Item</color>");
                }
            }
        }

        if (AppConfig.gotoPageName == null)
            AppConfig.gotoPageName = "MyPage";
        gotoPage(AppConfig.gotoPageName);

        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
        Debug.Log("*** MenuControl.OnDestroy()");

        // Clearing the static handle stops other scripts from reaching this destroyed instance
        // through self.
        self = null;

        headerControl = null;
        footerControl = null;
        diaDialogObj = null;
        loadObj = null;
        m_InfoWebView = null;
        uiRootScale = null;

        destroy();
    }

    public override void JSCMD_CallBack(JS_CMD jsonCmd, LitJson.JsonData options)
    {
        Debug.Log("*** MenuControl.JSCMD_CallBack()");
        base.JSCMD_CallBack(jsonCmd, options);

        switch (jsonCmd)
        {
            case JS_CMD.GET_PARAM:
                Debug.Log("****** WebViewCallback.JS GET_PARAM ******");
                // Only the optional scene option is read, and only to be logged.
                if (options.ContainsKey("scene")) {
                    string strScene = (string)options["scene"];
                    Debug.Log("****** WebViewCallback.CHECK SCENE ****** scene" + strScene);
                }
                break;
        }
    }
    #endregion

    #region Event

    //ページ移動処理(UIも含む)
    public void gotoPage(string pageName)
    {
        // Both bars are shown by default, and each case hides the ones its page does not use.
        footerBgObj.SetActive(true);
        headerBgObj.SetActive(true);
        switch (pageName)
        {
            case "MyPage":
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON);
                break;
            case "MusicList":
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON);
                break;
            case "Roulette":
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON);
                break;
            case "Piece":
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON);
                break;
            case "Diary":
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON);
                break;
            case "Album":
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_ALBUM);
                break;
            case "Alarm":
                footerBgObj.SetActive(false);
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON);
                break;
            case "Quiz":
                footerBgObj.SetActive(false);
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_QUIZ);
                break;
            case "Result":
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_REZULT);
                footerBgObj.SetActive(false);
                headerBgObj.SetActive(false);
                break;
            case "Shop":
                footerBgObj.SetActive(false);
                GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON);
                break;
            // Names not listed hide both bars and make no PlayBGM call, so the current BGM keeps
            // playing.
            default:
                footerBgObj.SetActive(false);
                headerBgObj.SetActive(false);
                break;
        }

        // Page loading runs as a coroutine so the loading panel and footer update are in place one
        // frame before the old page is destroyed.
        StartCoroutine(GotoPage(pageName));
    }

    IEnumerator GotoPage(string pageName)
    {
        loadObj.GetComponent<PnlLoading>().StartLoad();

        //読込リストの削除
        DownLoadManager.self.ResetDic();

        // Must be set before UpdateUI, which reads AppConfig.gotoPageName to choose the
        // highlighted tab.
        AppConfig.gotoPageName = pageName;
        GetFooter().UpdateUI();

        yield return null;

        DestroyPnlActive();
        // Loads the prefab "Pnl" + pageName from m_PagePrefabName + "/" + pageName under the UI
        // camera; for example, PnlAlbum from SceneMenu/Album when the loaded level is named Menu.
        m_PnlActive = PrefabUtil.Load("Pnl" + pageName, m_UICamera, m_PagePrefabName + "/" + pageName);

        PageBaseControl pbc = m_PnlActive.GetComponent<PageBaseControl>();
        // Each page prefab must carry a PageBaseControl or this line throws; the back reference
        // lets the page call into this controller.
        pbc.m_PageBaseMenuControl = this;
    }

    //ヘッダーとフッターを画面外に引っ込める
    public void TweenScreenOut()
    {
        const float time = 0.2F;

        //header
        Vector3 from = wgtHeader.gameObject.transform.localPosition;
        // 640 and -640 park the bars off screen; TweenScreenIn returns them to 530 and -520.
        Vector3 to = new Vector3(0, 640, 0);
        TweenPosition tween = wgtHeader.gameObject.GetComponent<TweenPosition>();
        tween.from = from;
        // Each bar moves over 0.2 s, starting from its current position.
        TweenPosition.Begin(wgtHeader.gameObject, time, to);

        //footer
        from = wgtFooter.gameObject.transform.localPosition;
        to = new Vector3(0, -640, 0);
        tween = wgtFooter.gameObject.GetComponent<TweenPosition>();
        tween.from = from;
        TweenPosition.Begin(wgtFooter.gameObject, time, to);
    }

    //ヘッダーとフッターを画面上に持ってくる
    public void TweenScreenIn()
    {
        const float time = 0.2F;

        //header
        Vector3 from = wgtHeader.gameObject.transform.localPosition;
        Vector3 to = new Vector3(0, 530, 0);
        TweenPosition tween = wgtHeader.gameObject.GetComponent<TweenPosition>();
        tween.from = from;
        TweenPosition.Begin(wgtHeader.gameObject, time, to);

        //footer
        from = wgtFooter.gameObject.transform.localPosition;
        to = new Vector3(0, -520, 0);
        tween = wgtFooter.gameObject.GetComponent<TweenPosition>();
        tween.from = from;
        TweenPosition.Begin(wgtFooter.gameObject, time, to);
    }

    //画面クリア
    protected void DestroyPnlActive()
    {
        Destroy(m_PnlActive);
        // Frees assets that nothing references any more once the previous page is gone, so memory
        // does not keep growing with each page change.
        Resources.UnloadUnusedAssets();
    }

    #endregion

    #region WebView

    public void OpenInfoDialog(MenuDiaLogCallBack cb_ = null)
    {
        // The callback is held until the dialog closes and runs at most once.
        menuInfo_CB = cb_;
        obj_InfoDialog.SetActive(true);

        // Zero scale plus a zero tween start makes the background grow in over 0.2 s.
        spr_InfoBg.transform.localScale = Vector3.zero;
        spr_InfoBg.GetComponent<TweenScale>().from = Vector3.zero;
        TweenScale.Begin(spr_InfoBg.gameObject, 0.2f, Vector3.one);

        Debug.Log("<color=#F00>*** Open WebView</color>");

        // The design layout is 640x1136, with the web area inset 68 left and right, 191 at the top
        // and 115 at the bottom, leaving 504x830.
        float screenW = 640.0f;
        float screenH = 1136.0f;
        float leftSpace = 68.0f;
        float rightSpace = 68.0f;
        float upSpace = 191.0f;
        float downSpace = 115.0f;

        float relativeScale = WINDOW_HEIGHT / screenH;
        float areaW = screenW - (leftSpace + rightSpace);
        float areaH = screenH - (upSpace + downSpace);

        // Leftover device pixels after scaling the area by the height ratio. For example, a
        // 750x1334 window gives a scale of 1334/1136 ≈ 1.174, an area of about 592x975, and
        // leftovers of about 158 wide and 359 high.
        float rel_winW = WINDOW_WIDTH - areaW * relativeScale;
        float rel_winH = WINDOW_HEIGHT - areaH * relativeScale;

        // The leftover is split in the design's inset ratios, so the 750x1334 example gives top
        // 224, bottom 135, left 79 and right 79 after truncation to int.
        int upEfmpty = (int)(rel_winH * (upSpace / (upSpace + downSpace)));
        int downEmpty = (int)(rel_winH * (downSpace / (upSpace + downSpace)));
        int leftEmpty = (int)(rel_winW * (leftSpace / (leftSpace + rightSpace)));
        int rightEmpty = (int)(rel_winW * (rightSpace / (leftSpace + rightSpace)));

        // Arguments go in left, top, right, bottom order.
        m_InfoWebView.SetMargins(leftEmpty, upEfmpty, rightEmpty, downEmpty);

        //アドレスを読み込ませてあげないとDestroyした時にコルーチンが死んでくれません
        m_InfoWebView.Open(WebViewConfig.URLID.INFORMATION, WebViewCallback);
    }
    public void OnClick_CloseInfoDialog()
    {
        SoundManager.self.PlaySE(SoundManager.SE.BTN_CANCEL);

        Debug.Log("<color=#F00>*** Close WebView</color>");
        m_InfoWebView.Close();
        obj_InfoDialog.SetActive(false);

        // Runs the caller's callback after the web view is closed and hidden.
        GetInfoDialog_CB();
    }

    void GetInfoDialog_CB()
    {
        if (menuInfo_CB != null)
        {
            menuInfo_CB();
            // Cleared after the call so a later close without a new callback runs nothing.
            menuInfo_CB = null;
        }

    }

    public WEBVIEW_CB_RESULT WebViewCallback(BaseWebView webview, WEBVIEW_CB status, System.Object obj)
    {
        Debug.Log("*** WebViewCallback.status=" + status);

        switch (status)
        {
            case WEBVIEW_CB.JS_CMD:
                JsonData JSdata = webview.jsonData;
                Debug.Log("*** WebViewCallback.webview.jsonCmd=" + webview.jsonCmd);

                break;
        }

        // Every status, including JS commands, is answered with CONTINUE; commands are only
        // logged.
        return WEBVIEW_CB_RESULT.CONTINUE;
    }

    #endregion

    #region TUTORIAL

    public void OpenTutorial(AppConfig.TUTORIAL_ID id_, MenuDiaLogCallBack cb_ = null)
    {
        // The Dictionary indexer throws KeyNotFoundException for an id missing from tutorialDic.
        string str_next = AppConfig.tutorialDic[id_];

        // An empty entry means that id has no tutorial to show.
        if (str_next == string.Empty)
            return;

        // A repeat request for the page shown last is ignored. nowPage_Tutorial is only ever
        // overwritten, so a different tutorial has to open in between before the same one can show
        // again.
        if (nowPage_Tutorial == str_next)
            return;

        obj_TutorialDialog.SetActive(true);
        nowPage_Tutorial = str_next;

        // The callback goes to TutorialControl rather than being stored here.
        obj_TutorialDialog.GetComponent<TutorialControl>().Init(cb_);
    }

    #endregion

    #region Getter

    //Headerスクリプト参照
    public HeaderControl GetHeader()
    {
        // Null until Start has run.
        return headerControl;
    }

    //Footerスクリプト参照
    public FooterControl GetFooter()
    {
        return footerControl;
    }

    //m_PnlActive参照
    public GameObject GetPnlActive()
    {
        return m_PnlActive;
    }

    #endregion
}
