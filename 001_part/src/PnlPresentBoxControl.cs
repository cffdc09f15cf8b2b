/*
 * Runs a paged gift-claim panel. It fetches gift lists from the server ten at a time, lays them
 * out as reusable rows in a scroll view, and posts claims for either one gift or a whole page.
 * Loading, paging and claiming each run as a coroutine tracked in loadCoroutine, and a non-null
 * value doubles as the busy flag that click handlers and rows check through GetLoadEnd. Each list
 * answer is kept as jsonData and cached per page in jsonDic: counts come from the latest answer,
 * while rows read the cached page. After a claim, the OK handler corrects the page counts, clears
 * the cache and reloads, stepping back a page or closing the panel when no items remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class PnlPresentBoxControl : MonoBehaviour
{
    public enum ACTION
    {
        NONE,
        IN,
        OUT,
        LOAD,
    };
    /// <summary>
    /// Rows per page; UpdataHolder fills this many slots, and GetMaxPage and the page index both
    /// count in units of it.
    /// </summary>
    private const int pageNateMax = 10;
    PnlMyPageControl myPageControl;
    /// <summary>
    /// Latest list answer stored by CB_PRESENT_LIST; GetDataMaxSize and the access time for row
    /// labels read it, whichever page it came from.
    /// </summary>
    JsonData jsonData;

    private Coroutine loadCoroutine = null;
    private ConnectContainer con;

    /// <summary>
    /// Maps a page index to its list answer; only answers whose "data" is non-empty are cached, and
    /// GetJsonData returns null for a page not in here, which is how ReLoadJson decides to post
    /// again.
    /// </summary>
    Dictionary<int, JsonData> jsonDic = new Dictionary<int, JsonData>();
    GameObject res_Holder;
    /// <summary>
    /// One row object per slot, created on first use and reused when later pages are shown.
    /// </summary>
    GameObject[] wgtObj_ = new GameObject[pageNateMax];

    /// <summary>
    /// Zero-based page index; it is sent as the list offset and, plus one, as the claim page.
    /// </summary>
    int pageNateNum = 0;

    bool connectF = false;

    /// <summary>
    /// Claim mode read by CB_GET_PRESENT, CreateDialog and the OK handler: 1 for the whole page, 0
    /// for the single gift in boxData.
    /// </summary>
    int all = 0;
    PresentBoxData boxData;

    // スクロールバー
    [SerializeField] UIScrollBar scrollBar = null;
    /// <summary>
    /// Target that the scroll bar alpha eases toward each frame; it is 1 after rows are laid out
    /// and 0 when they fit without scrolling.
    /// </summary>
    float alphaScrollBar = 0;

    // box
    [SerializeField] GameObject obj_Box = null;

    // holder
    [SerializeField] GameObject obj_GetHolder = null;
    [SerializeField] UIScrollView view_GetHolder = null;

    // ページラベル
    [SerializeField] UILabel lbl_PageNateLabel = null;

    // 左ページネイトボタン
    [SerializeField] UIButton btn_PageNateLeft = null;
    UISprite spr_PageNateLeft = null;

    // 右ページネイトボタン
    [SerializeField] UIButton btn_PageNateRight = null;
    UISprite spr_PageNateRight = null;

    [SerializeField] UISprite sprFrontG = null;
    
    /// <summary>
    /// Realtime moment of the last SetAction call; In and Out measure their progress from it.
    /// </summary>
    float actionStartTime_ = 0.0f;
    ACTION action;

    #region OverlideFunction
    /// <summary>
    /// Must be called before Start runs, since Start begins LoadJson, which posts through
    /// myPageControl.
    /// </summary>
    public void Init(PnlMyPageControl myPageControl_)
    {
        this.myPageControl = myPageControl_;
    }

    void Start()
    {
        loadCoroutine = null;

        // Row prefab that UpdataHolder instantiates for each slot.
        res_Holder = Resources.Load("Prefabs/SceneMenu/PresentBox/wgtPresentHolder") as GameObject;

        pageNateNum = 0;

        obj_GetHolder.SetActive(true);
        obj_Box.SetActive(false);

        spr_PageNateLeft = btn_PageNateLeft.GetComponent<UISprite>();

        spr_PageNateRight = btn_PageNateRight. GetComponent<UISprite>();

        // The panel stays invisible at scale zero until LoadJson succeeds and starts the IN
        // action.
        transform.localScale = Vector3.zero;

        if(loadCoroutine == null)
        {
            // First load; the null check keeps to a single tracked coroutine.
            loadCoroutine = StartCoroutine(LoadJson());
        }

        PnlLoading.self.EndLoad();
    }

    void Update()
    {
        // Lerping by 7 × deltaTime each frame moves alpha a fixed fraction of the remaining gap,
        // so fades ease out; at 60 fps that is about 12% per frame.
        scrollBar.alpha = Mathf.Lerp(scrollBar.alpha, alphaScrollBar, 7.0f * Time.deltaTime);
        NowAction();
    }
    #endregion

    /// <summary>
    /// 今実行しているアクションを見極め実行
    /// </summary>
    void NowAction()
    {
        switch(action)
        {
            case ACTION.NONE:
                None();
                break;
            case ACTION.IN:
                In();
                break;
            case ACTION.OUT:
                Out();
                break;
        }
    }

    /// <summary>
    /// なんもしないアクション
    /// </summary>
    void None()
    {

    }

    /// <summary>
    /// インアクション
    /// </summary>
    void In()
    {
        float fadeoutTime = 0.3f;
        // Uses realtime, so the animation runs even at a time scale of zero. For example, 0.15 s
        // in gives t 0.5 and half scale; Lerp clamps t above 1, so late frames hold full scale.
        float time = Time.realtimeSinceStartup - actionStartTime_;
        float t = time / fadeoutTime;
        this.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);

        // 演出終了
        if (time > fadeoutTime)
        {
            SetAction(ACTION.NONE);   
        }
    }

    /// <summary>
    /// アウトアクション
    /// </summary>
    void Out()
    {
        float fadeoutTime = 0.3f;
        float time = Time.realtimeSinceStartup - actionStartTime_;
        float t = time / fadeoutTime;
        // Mirror of In: shrinks from full size to zero over 0.3 s, then destroys the panel instead
        // of returning to NONE.
        this.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);

        // 演出終了
        if (time > fadeoutTime)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// ロード関数
    /// </summary>
    void Load()
    {
        if (!GetLoadEnd())
        {
            return;
        }

        SetAction(ACTION.NONE);
    }

    void OnDestroy()
    {
        // Ends the short loading indicator however the panel closes, including when destruction
        // cuts off a load coroutine that started it.
        PnlLoadingShort.self.LoadEnd();
        Debug.Log("*** PnlPresentBoxControl.OnDestroy()");
        Destroy(this.gameObject);
    }

    /// <summary>
    /// ページ遷移
    /// </summary>
    /// <param name="itera_"></param>
    void MoveData(int itera_)
    {
        // Clamps at page zero; the upper bound is checked by the callers. If a coroutine is
        // already running, only the index changes and no reload starts.
        pageNateNum = Mathf.Max(0, pageNateNum + itera_);

        if (loadCoroutine == null)
        {
            loadCoroutine = StartCoroutine(ReLoadJson());
        }
    }

    /// <summary>
    /// データホルダー更新
    /// </summary>
    void UpdataHolder()
    {
        // Total count from the latest answer, not just this page; slots whose global index reaches
        // it are hidden.
        int all = GetDataMaxSize();

        float between = 0.0f;
        alphaScrollBar = 1;


        // Server time from the answer; each row shows how long before this moment its gift
        // arrived.
        System.DateTime dtNow = System.DateTime.Parse(jsonData["user_data"]["ndate"].ToString());
        for (int i = 0; i < pageNateMax; i++)
        {
            GameObject obj = wgtObj_[i];
            // The panel component on this object, handed to rows so that their claim buttons call
            // back into SendData.
            PnlPresentBoxControl wgtPresent = GetComponent<PnlPresentBoxControl>();

            wgtPresentHolder wgtHolder;
            PresentBoxData boxData = new PresentBoxData();
            // Rows stack downward below the heights already used, so with 240-unit rows the second
            // sits at -240 and the third at -480.
            Vector3 bPos = new Vector3(0.0f, -(between), 0.0f);

            // Global item index; slot 3 on page index 1 is item 13.
            int n = pageNateNum * pageNateMax + i;

            view_GetHolder.enabled = true;

            // Past the total: for example, 23 items leave slots 3 to 9 of the third page hidden.
            if (all <= n)
            {
                if (obj == null)
                {
                    obj = NGUITools.AddChild(view_GetHolder.gameObject, res_Holder);
                }

                obj.SetActive(false);
            }
            else
            {
                // Rows read the cached answer for the current page, so that page must already be
                // in jsonDic; slot i maps to item_list[i].
                JsonData itemJson = GetJsonData(pageNateNum);
                string title_ = itemJson["data"]["item_list"][i]["title"].ToString();
                string message_ = itemJson["data"]["item_list"][i]["message"].ToString();
                string item_name_ = itemJson["data"]["item_list"][i]["item_name"].ToString();
                string item_asset_name_ = itemJson["data"]["item_list"][i]["item_asset_name"].ToString();
                int item_num_ = int.Parse(itemJson["data"]["item_list"][i]["item_num"].ToString());
                int id_ = int.Parse(itemJson["data"]["item_list"][i]["id"].ToString());
                System.DateTime createTime_ = System.DateTime.Parse(itemJson["data"]["item_list"][i]["get_date"].ToString());
                boxData.SetBoxData(n, title_, message_, item_name_, item_asset_name_, item_num_, id_, createTime_, dtNow);

                if (obj == null)
                {
                    obj = NGUITools.AddChild(view_GetHolder.gameObject, res_Holder);
                    wgtHolder = obj.GetComponent<wgtPresentHolder>();

                    string text = "テキストテキストテキストテキストテキストテキスト";
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = bPos;
                    wgtHolder.SetPresentBoxData(boxData);
                    wgtHolder.UpdataData(wgtPresent, view_GetHolder);
                    // GetHeight is the sprite height plus 20, so the spacing follows each row's
                    // text length.
                    between += wgtHolder.GetHeight();
                }
                else
                {
                    obj = wgtObj_[i];
                    wgtHolder = obj.GetComponent<wgtPresentHolder>();

                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = bPos;
                    wgtHolder.SetPresentBoxData(boxData);
                    wgtHolder.UpdataData(wgtPresent, view_GetHolder);
                    between += wgtHolder.GetHeight();
                }

                obj.SetActive(true);
                wgtObj_[i] = obj;
            }
        }

        // Scrolling resets to the top whenever a page is shown.
        view_GetHolder.SetDragAmount(0.0f, 0.0f, true);
        view_GetHolder.transform.localPosition = Vector3.zero;

        // If the stacked rows fit in the panel, dragging is turned off and the scroll bar fades
        // out.
        if (between < view_GetHolder.panel.height)
        {
            view_GetHolder.enabled = false;
            alphaScrollBar = 0;
        }
        UpdataUI();
    }

    /// <summary>
    /// ui更新
    /// </summary>
    void UpdataUI()
    {
        // The page label shows "0/0" when there are no items and a one-based page otherwise, for
        // example "2/3" on index 1 with 21 items.
        int intiNum = (GetMaxPage(0) == 0)? 0 : 1;
        int nowPage = pageNateNum + intiNum;

        float value = (float)GetDataMaxSize() / (float)pageNateMax;
        lbl_PageNateLabel.text = nowPage.ToString() + "/" + GetMaxPage().ToString();

        Color onColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        Color offColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        btn_PageNateRight.enabled = true;
        spr_PageNateRight.color = onColor;
        btn_PageNateLeft.enabled = true;
        spr_PageNateLeft.color = onColor;
        // Right is greyed out on the last page and left on the first; with a single page both are
        // off.
        if (pageNateNum + 1 >= GetMaxPage(0))
        {
            btn_PageNateRight.enabled = false;
            spr_PageNateRight.color = offColor;
        }

        if (pageNateNum - 1 < 0)
        {
            btn_PageNateLeft.enabled = false;
            spr_PageNateLeft.color = offColor;
        }
    }

    /// <summary>
    /// ダイアログ作成
    /// </summary>
    void CreateDialog()
    {
        // Clears the dialog's OK callback before building the item list; SendJson sets it again
        // after opening the dialog.
        CommonDialog.self.SetOkBtn(null);

        // Page claim: the items of the current cached page are merged by asset name, so each asset
        // gets one line with its summed count, for example entries of 3 and 2 give ×5. The name
        // from the first entry of each asset is the one kept.
        if(all != 0)
        {
            JsonData initJson = GetJsonData(pageNateNum);
            Dictionary<string, int> dicAssetToNum = new Dictionary<string, int>();
            Dictionary<string, string> dicAssetToName = new Dictionary<string, string>();
            int jsonCount = initJson["data"]["item_list"].Count;
            for (int i = 0; i < jsonCount; i++)
            {
                JsonData json = initJson["data"]["item_list"][i];

                string name = json["item_name"].ToString();
                string asset = json["item_asset_name"].ToString();
                int num = int.Parse(json["item_num"].ToString());

                // 既にアイテムを取得していればナンバーを加算
                if (dicAssetToNum.ContainsKey(asset))
                {
                    int number = dicAssetToNum[asset] + num;
                    dicAssetToNum[asset] = number;
                }
                else
                {
                    // Asset names longer than one character that start with "c" get their item
                    // name wrapped in 「」; the single-gift branch below applies the same rule.
                    if (asset.Length > 1)
                    {
                        if (asset.Substring(0, 1) == "c")
                        {
                            name = "「" + name + "」";
                        }
                    }
                    dicAssetToNum.Add(asset, num);
                    dicAssetToName.Add(asset, name);
                }
            }

            int count = 0;
            string nameTest = "TEST";

            string str = string.Empty;
            // Adds one get-item entry per distinct asset, and the dialog is initialised only after
            // all of them are added.
            foreach (KeyValuePair<string, int> i in dicAssetToNum)
            {
                string asset_ = i.Key;
                int num_ = i.Value;

                str = "一括受け取り\n" + dicAssetToName[asset_] + "×" + num_.ToString();
                CommonDialog.self.CreateGetItem(str, asset_);
            }
            CommonDialog.self.InitItemGetDialog();
        }
        else if (all == 0)
        {
            // Single claim: the dialog line is built from the title and item of the gift saved by
            // SendData.
            string item_Name_ = boxData.GetItem_Name_();
            string item_Asset_Name_ = boxData.GetItem_Asset_Name_();
            int item_Num_ = boxData.GetItem_Num();

     
            // 「付きだったら
            if (item_Asset_Name_.Length > 1 && item_Asset_Name_.Substring(0, 1) == "c")
            {
                item_Name_ = "「" + item_Name_ + "」";
            }

            string str = boxData.GetTitle_() + "\n";
            str += item_Name_ + "×" + item_Num_.ToString();

            CommonDialog.self.CreateGetItem(str, item_Asset_Name_);

            CommonDialog.self.InitItemGetDialog();
        }
    }

    /// <summary>
    /// 送信データ
    /// </summary>
    /// <param name="all_"></param>
    /// <param name="boxData_"></param>
    public void SendData(int all_, PresentBoxData boxData_ = null)
    {
        // CB_GET_PRESENT posts these two values and CreateDialog and the OK handler read them, so
        // they must be set before SendJson starts.
        this.all = all_;
        this.boxData = boxData_;

        if (loadCoroutine == null)
        {
            myPageControl.GetSoundManager().PlaySE(SoundManager.SE.BTN_OK, 1.0f);

            // The claim goes out only when the current page is cached; otherwise the sound plays
            // and nothing is sent.
            if(GetJsonData(pageNateNum) != null)
            {
                loadCoroutine = StartCoroutine(SendJson());
            }
        }
    }

    #region Coroutine
    /// <summary>
    /// データ取得、初回
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadJson()
    {
        // Shows the short loading indicator; it is ended below on success, or by OnDestroy when
        // the back button on the empty-box dialog closes the panel.
        PnlLoadingShort.self.LoadStart();

        this.con = myPageControl.GetConnect().Post(
                    ConnectConfig.ApiType.MENU_PRESENT_LIST,
                    Connect.ResultType.JSON,
                    true,
                    false,
                    CB_PRESENT_LIST
            );
        // Waits a frame at a time while the request is active; the code below reads jsonData,
        // which CB_PRESENT_LIST sets when the request finishes.
        while (this.con.isActive)
        { yield return null; }
        if (this.con.errorType != Connect.ErrorTypeID.None)
        {
            yield break;
        }

        int checkResponse_code_ = int.Parse(this.jsonData["response_code"].ToString());
        switch (checkResponse_code_)
        {
            // 受け取れるアイテムなし
            case 2:
                {
                    // Clearing the busy state here lets the back button pass its GetLoadEnd check.
                    this.loadCoroutine = null;

                    CommonDialog.self.SetOkBtn(OnClick_BackButton);
                    CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "受け取りBOX", "受け取れるアイテムがありません");
                }
                yield break;
        }

        // Only after a usable list does the panel scale in and lay out the first page.
        SetAction(ACTION.IN);

        UpdataHolder();

        obj_Box.SetActive(true);

        PnlLoadingShort.self.LoadEnd();
        loadCoroutine = null;
    }

    /// <summary>
    /// データ取得、ページネイト
    /// </summary>
    /// <returns></returns>
    IEnumerator ReLoadJson()
    {
        PnlLoadingShort.self.LoadStart();

        // A cached page is laid out without a request; otherwise the list is posted with the
        // current page as offset, cached by the callback, then shown.
        if(GetJsonData(pageNateNum) != null)
        {
            UpdataHolder();
        }
        else
        {
            this.con = myPageControl.GetConnect().Post(
                        ConnectConfig.ApiType.MENU_PRESENT_LIST,
                        Connect.ResultType.JSON,
                        true,
                        false,
                        CB_PRESENT_LIST
                );
            while (this.con.isActive)
            { yield return null; }
            if (this.con.errorType != Connect.ErrorTypeID.None)
            {
                yield break;
            }

            UpdataHolder();
        }

        PnlLoadingShort.self.LoadEnd();
        loadCoroutine = null;
    }

    /// <summary>
    /// プレゼント送信
    /// </summary>
    /// <returns></returns>
    IEnumerator SendJson()
    {
        PnlLoadingShort.self.LoadStart();

        this.con = myPageControl.GetConnect().Post(
                    ConnectConfig.ApiType.MENU_GET_PRESENT,
                    Connect.ResultType.JSON,
                    true,
                    false,
                    CB_GET_PRESENT
            );
        while (this.con.isActive)
        { yield return null; }
        if (this.con.errorType != Connect.ErrorTypeID.None)
        {
            yield break;
        }

        // The claim's own answer; jsonData keeps the list answer that the counts come from.
        int checkResponse_code_ = int.Parse(JsonMapper.ToObject(this.con.responseString)["response_code"].ToString());
        switch (checkResponse_code_)
        {
            // メンテナンス
            case 2:
                LoadTransition.Load(
                    "Error",
                    LoadTransition.FADE_TIME,
                    Color.white,
                    null,
                    null
                );
                break;

            case 3:
                CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "受け取りBOX", "このアイテムはすでに受け取っています");
                // Clearing the mode and the gift makes the OK handler use a correction of 0, so
                // the counts stay and the current page reloads.
                this.all = 0;
                this.boxData = null;
                this.loadCoroutine = null;
                PnlLoadingShort.self.LoadEnd();
                CommonDialog.self.SetOkBtn(OnClick_DialogOkButton);
                break;

            default:
                {
                    CreateDialog();

                    // The item dialog is opened only once DownLoadManager reports that loading has
                    // ended; OnClick_DialogOkButton checks the same flag.
                    while (!DownLoadManager.self.GetLoadEnd())
                    {
                        yield return null;
                    }

                    loadCoroutine = null;

                    PnlLoadingShort.self.LoadEnd();

                    CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "受け取りBOX", "アイテムGet!");
                    CommonDialog.self.SetOkBtn(OnClick_DialogOkButton);
                }
                break;
        }
    }

    void CB_PRESENT_LIST(ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat)
        {
            case ConnectStatus.INIT:
                // The first page posts no offset; other pages send their index.
                if ( this.pageNateNum != 0 )
                container.post.Add("offset", this.pageNateNum.ToString());
                break;

            case ConnectStatus.VALIDATE:
                break;

            case ConnectStatus.FINISH:
                {
                    // Each list answer updates the user status, replaces jsonData and is cached
                    // under the page that was current when it arrived.
                    string strBuf = container.www.text;
                    JsonData jsonData_ = JsonMapper.ToObject(strBuf);
                    Debug.Log(strBuf);
                    myPageControl.UpdateUserStatus(jsonData_);

                    this.jsonData = jsonData_;
                    this.SetJsonDic(this.pageNateNum);
                }
                break;

            case ConnectStatus.ERROR:
                // Any failed list request triggers the transition to "Error".
                LoadTransition.Load(
                    "Error",
                    LoadTransition.FADE_TIME,
                    Color.white,
                    null,
                    null
                );
                break;
        }
    }

    void CB_GET_PRESENT(ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat)
        {
            case ConnectStatus.INIT:
                // Posts the claim mode as "a", the one-based page as "p" and the gift id as "i",
                // which is 0 for a page claim.
                int n = this.pageNateNum + 1;
                int i = (this.boxData == null) ? 0 : this.boxData.GetID();
                container.post.Add("a", this.all.ToString());
                container.post.Add("p", n.ToString());
                container.post.Add("i", i.ToString());
                break;

            case ConnectStatus.VALIDATE:
                break;

            case ConnectStatus.FINISH:
                {
                    // The answer is only parsed and logged here.
                    string strBuf = container.www.text;
                    JsonData jsonData_ = JsonMapper.ToObject(strBuf);
                    Debug.Log(strBuf);
                }
                break;

            case ConnectStatus.ERROR:
                LoadTransition.Load(
                    "Error",
                    LoadTransition.FADE_TIME,
                    Color.white,
                    null,
                    null
                );
                break;
        }
    }

    #endregion COLLUTINE

    #region ClickFunc
    /// <summary>
    /// クリック_左ボタン
    /// </summary>
    public void OnClick_LeftButton()
    {
        // The shared BtnManager flag is held for the duration of the handler, so a handler entered
        // meanwhile returns at once; it is cleared before returning.
        if (BtnManager.self.GetUsedBtn())
        {
            return;
        }

        BtnManager.self.SetUsedBtn(true);

        if(GetLoadEnd())
        {
            myPageControl.GetSoundManager().PlaySE(SoundManager.SE.BTN_OK, 1.0f);

            // A page move happens only when no coroutine is running and the target page exists.
            if (pageNateNum - 1 >= 0)
            {
                MoveData(-1);
            }
        }

        BtnManager.self.SetUsedBtn(false);
    }

    /// <summary>
    /// クリック_右ボタン
    /// </summary>
    public void OnClick_RightButton()
    {
        if (BtnManager.self.GetUsedBtn())
        {
            return;
        }

        BtnManager.self.SetUsedBtn(true);

        if (GetLoadEnd())
        {
            myPageControl.GetSoundManager().PlaySE(SoundManager.SE.BTN_OK, 1.0f);

            // Moves right only while a later page exists: with 21 items, indices 0 and 1 can go
            // right, but index 2 cannot.
            if (pageNateNum + 1 < GetMaxPage(0))
            {
                MoveData(1);
            }
        }

        BtnManager.self.SetUsedBtn(false);
    }

    /// <summary>
    /// クリック_戻るボタン
    /// </summary>
    public void OnClick_BackButton()
    {
        if (BtnManager.self.GetUsedBtn())
        {
            return;
        }

        BtnManager.self.SetUsedBtn(true);
        
        // Destroying the panel triggers OnDestroy, which ends the loading indicator.
        if (GetLoadEnd())
        {
            myPageControl.GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL, 1.0f);
            Destroy(this.gameObject);
        }

        BtnManager.self.SetUsedBtn(false);
    }

    /// <summary>
    /// クリック_ダイアログOKボタン
    /// </summary>
    public void OnClick_DialogOkButton()
    {
        if (BtnManager.self.GetUsedBtn())
        {
            return;
        }

        BtnManager.self.SetUsedBtn(true);

        // Waits for the same DownLoadManager flag that SendJson waited on; until it is set, the
        // click is ignored.
        if (DownLoadManager.self.GetLoadEnd())
        {
            loadCoroutine = null;
            int n = 0;
            // Number of items the claim removed: 1 for a single gift, the page's items for a page,
            // 0 if it was already claimed. Counts come from the stale response, so they are
            // corrected by this amount.
            int pageCorrection = (all == 0) ? 1 : GetJsonData(pageNateNum)["data"]["item_list"].Count;
            if (all == 0 && boxData == null)
            {
                pageCorrection = 0;
            }
            // Page counts before and after taking the claimed items away.
            int maxPage = GetMaxPage();
            int m = GetMaxPage(pageCorrection);
            // Items left on the last page after the claim. For example, 21 items minus 1 leaves
            // 20, remainder 0: the third page is gone, so step back one page.
            int modulo = (GetDataMaxSize() - pageCorrection) % pageNateMax;
            
            if (modulo <= 0)
            {
                // For example, 20 items with a page claim of 10 leave 10, a remainder of 0, and
                // the pages fall from 2 to 1, so the view steps back; a remainder of 0 with equal
                // page counts keeps the page.
                n = (maxPage != m) ? -1 : 0;

                // Nothing left: for example, claiming the only single gift leaves 0, and the panel
                // closes.
                if ((GetDataMaxSize() - pageCorrection) <= 0)
                {
                    Destroy(this.gameObject);
                }
            }
            else if (maxPage != m)
            {
                // The last page has disappeared, so step back one page. For example, 21 items
                // minus 10 gives 2 pages instead of 3.
                n = -1;
            }

            // Every cached answer is out of date after a claim, so the whole cache is dropped and
            // MoveData always triggers a fresh request.
            jsonDic.Clear();
            // Passes the remaining count up to myPageControl.
            myPageControl.UpdataPresent(GetDataMaxSize() - pageCorrection);
            MoveData(n);
        }

        BtnManager.self.SetUsedBtn(false);
    }

    /// <summary>
    /// クリック_全受け取りボタン
    /// </summary>
    public void OnClick_AllPresentButton()
    {
        if (BtnManager.self.GetUsedBtn())
        {
            return;
        }

        BtnManager.self.SetUsedBtn(true);

        if (GetLoadEnd())
        {
            // Page claim: mode 1 with no single gift.
            int all = 1;
            SendData(all, null);
        }

        BtnManager.self.SetUsedBtn(false);
    }

    /// <summary>
    /// クリック_警告ダイアログOKボタン
    /// </summary>
    public void OnClick_ErrorOkButton()
    {
    }
    #endregion

    /// <summary>
    /// アクションセットアップ
    /// </summary>
    /// <param name="action_"></param>
    public void SetAction(ACTION action_)
    {
        // The start time feeds In and Out, so the animation restarts from its beginning on each
        // call.
        this.action = action_;
        actionStartTime_ = Time.realtimeSinceStartup;

        // The front sprite is visible during IN, OUT and LOAD and hidden only on NONE.
        switch (this.action)
        {
            case ACTION.NONE:
                this.sprFrontG.gameObject.SetActive(false);
                break;

            case ACTION.IN:
                this.sprFrontG.gameObject.SetActive(true);
                break;

            case ACTION.OUT:
                this.sprFrontG.gameObject.SetActive(true);
                break;

            case ACTION.LOAD:
                this.sprFrontG.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// jsonDicセットアップ
    /// </summary>
    /// <param name="pageNum_"></param>
    public void SetJsonDic(int pageNum_)
    {
        // An answer with an empty "data" is not cached and removes any earlier entry for that
        // page, so GetJsonData then returns null for it.
        int dataCount = jsonData["data"].Count;
        if (jsonDic.ContainsKey(pageNum_))
        {
            if (dataCount != 0)
            {
                jsonDic[pageNum_] = jsonData;
            }
            else
            {
                jsonDic.Remove(pageNum_);
            }
        }
        else
        {
            if (dataCount != 0)
            {
                jsonDic.Add(pageNum_, jsonData);
            }
        }
    }

    /// <summary>
    /// データサイズ取得
    /// </summary>
    /// <returns></returns>
    public int GetDataMaxSize()
    {
        // Returns 0 when "data" is empty and the server's all_count otherwise.
        int dataCount = jsonData["data"].Count;
        int dataSize = (dataCount == 0) ? 0 : int.Parse(jsonData["data"]["all_count"].ToString());
        return dataSize;
    }

    /// <summary>
    /// 最大ページ取得
    /// </summary>
    /// <param name="correction_"></param>
    /// <returns></returns>
    public int GetMaxPage(int correction_ = 0)
    {
        // Rounds up: 21 items give 3 pages, 20 give 2 and 0 give 0. The correction is subtracted
        // first, so 21 with 1 removed gives 2.
        float value = ((float)GetDataMaxSize() - (float)correction_) / (float)pageNateMax;
        int menteMax = (int)Mathf.Ceil(value);
        return menteMax;
    }

    /// <summary>
    /// ロードエンド判定取得
    /// </summary>
    /// <returns></returns>
    public bool GetLoadEnd()
    {
        // Busy flag: true only when no load, page or claim coroutine is tracked.
        return (loadCoroutine == null);
    }

    #region Getter
    /// <summary>
    /// ジェイソンデータ取得
    /// </summary>
    /// <param name="pageNum_"></param>
    /// <returns></returns>
    public JsonData GetJsonData(int pageNum_)
    {
        // Returns null for a page that is not cached.
        JsonData tempData = null;

        if (jsonDic.ContainsKey(pageNum_))
        {
            tempData = jsonDic[pageNum_];

        }

        return tempData;
    }
    #endregion
}
