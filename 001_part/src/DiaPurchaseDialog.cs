/*
 * Diamond purchase popup. OpenDiaPurchaseDialog starts a coroutine that fetches the player's
 * status, downloads one icon per shop item, builds one banner per item in a grid and scales the
 * window in. OnClickCancelBtn tears those banners down again. Both status requests share
 * CB_DIA_UPDATE, which stores the parsed reply in jsonData; the waiting coroutine then reads the
 * diamond count from it. Update polls ShopInfo.active every frame so the count can be refreshed
 * after an in-app purchase returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class DiaPurchaseDialog : AppBaseControl
{
    /// <summary>
    /// Static handle set in Start and cleared in OnDestroy, so it is null before Start runs and
    /// after destruction.
    /// </summary>
    public static DiaPurchaseDialog self;

    [SerializeField]
    GameObject diaPurchaseBanner = null;
    [SerializeField]
    UIGrid gridDialog = null;
    [SerializeField]
    UISprite sprWindow = null;
    [SerializeField]
    UIScrollView scrollWindow = null;
    [SerializeField]
    UILabel lblPlayerDiaNum = null;

    List<GameObject> diaPurchaseList = new List<GameObject>();
    GameObject singleton = null;
    GameObject headrObj = null;
    /// <summary>
    /// Written by CB_DIA_UPDATE at FINISH and read by the coroutines once their request stops being
    /// active; it holds only the latest status reply.
    /// </summary>
    JsonData jsonData = null;

    bool shopActive_flg = false;
    /// <summary>
    /// Blocks a second open while the dialog is being built or shown; only OnClickCancelBtn clears
    /// it.
    /// </summary>
    bool openDialog_flg = false;

    // Use this for initialization
    public override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        self = this;
        shopActive_flg = false;
        openDialog_flg = false;

        init();
        singleton = GameObject.Find("Singleton");
        headrObj = GameObject.Find("Header");
    }

    void OnDestroy()
    {
        self = null;
        singleton = null;
        destroy();
    }

    // Update is called once per frame
    void Update()
    {
        //InAppからの処理で戻ってきたときの処理--------
        if (ShopInfo.active >= 2)   //課金した時に値が入る
        {
            // Any value of 2 or more is consumed here and ends the loading overlay, but only a
            // value of exactly 2 fetches a fresh diamond count.
            if (ShopInfo.active == 2)
            {
                StartCoroutine("DiaUpdate");
            }

            ShopInfo.active = 0;
            PnlLoadingShort.self.LoadEnd();
            BtnManager.self.SetUsedBtn(false);
        }
    }

    IEnumerator DiaUpdate()
    {
        ConnectContainer con = null;
        con = GetConnect().Post(ConnectConfig.ApiType.USER_STATUS, Connect.ResultType.JSON, true, false, CB_DIA_UPDATE);
        while (con.isActive)
            yield return null;

        if (con.errorType != Connect.ErrorTypeID.None)
            yield break;

        // Reached only when there is no connection error, so jsonData holds this request's reply,
        // stored by the FINISH callback.
        string playerDiaNumText = jsonData["user_data"]["diamond"].ToString();
        lblPlayerDiaNum.text = "所持数：" + playerDiaNumText;
    }

    public void OpenDiaPurchaseDialog()
    {
        if (!openDialog_flg)
        {
            openDialog_flg = true;
            sprWindow.gameObject.SetActive(true);
            // Starting from zero scale lets the TweenScale at the end of InitDiaPurchaseDialog
            // grow the window in once the banners exist.
            sprWindow.transform.localScale = Vector3.zero;
            StartCoroutine("InitDiaPurchaseDialog");
        }
    }

    IEnumerator InitDiaPurchaseDialog()
    {
        PnlLoadingShort.self.LoadStart();
        Texture[] asset_texture = new Texture[ShopInfo.response.item_list.Count];
        string[] asset_name = new string[ShopInfo.response.item_list.Count];
        int texCnt = 0;

        foreach (ShopInfo.ItemList itemData in ShopInfo.response.item_list)
        {
            // Names are stored in item_list order so the textures fetched by these names line up
            // with the texCnt index in the second loop.
            asset_name[texCnt] = itemData.icon_name;
            ++texCnt;
        }

        ConnectContainer con = null;
        con = GetConnect().Post(ConnectConfig.ApiType.USER_STATUS, Connect.ResultType.JSON, true, false, CB_DIA_UPDATE);
        while (con.isActive)
            yield return null;

        if (con.errorType != Connect.ErrorTypeID.None)
            yield break;

        string playerDiaNumText = jsonData["user_data"]["diamond"].ToString();
        lblPlayerDiaNum.text = "所持数：" + playerDiaNumText;

        DownLoadManager.self.SetResource(asset_name, DownLoadManager.SIZE.M);
        DownLoadManager.self.LoadStart();
        while (!DownLoadManager.self.GetLoadEnd())
            yield return null;
        asset_texture = DownLoadManager.self.GetTexture(asset_name, DownLoadManager.SIZE.M);  //テクスチャ取得
        texCnt = 0;

        //コンテンツ生成
        foreach (ShopInfo.ItemList itemData in ShopInfo.response.item_list)
        {
            // The window grows by 153 per item from the 220 base that is restored on close; for
            // example, three items give 220 + 459 = 679.
            sprWindow.height += 153;
            GameObject obj = Instantiate(diaPurchaseBanner) as GameObject;
            obj.transform.parent = gridDialog.transform;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<WgtDiaPurchase>().Init(itemData, asset_texture[texCnt], GetSoundManager());
            diaPurchaseList.Add(obj);
            gridDialog.AddChild(obj.transform);
            ++texCnt;
        }

        gridDialog.Reposition();
        // Runs as a coroutine so the scroll view is reset one frame after the grid repositions its
        // new children.
        StartCoroutine("ScrollReposition");
        TweenScale.Begin(sprWindow.gameObject, 0.2f, Vector3.one);
        PnlLoadingShort.self.LoadEnd();
        BtnManager.self.SetUsedBtn(false);
    }

    IEnumerator ScrollReposition()
    {
        yield return null;
        scrollWindow.ResetPosition();  //スクロールビューリセット
    }

    //閉じるボタンを押した時の処理
    public void OnClickCancelBtn()
    {
        if (!BtnManager.self.GetUsedBtn())
        {
            // Taking the shared button lock first makes repeated taps during the close fall
            // through the check above.
            BtnManager.self.SetUsedBtn(true);
            GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL);
            //コンテンツを削除
            int length = diaPurchaseList.Count;
            for (int i = 0; i < length; ++i)
                Destroy(diaPurchaseList[i]);
            // Clearing the list lets the next open rebuild the banners without holding references
            // to destroyed objects.
            diaPurchaseList.Clear();

            // Restores the base height that InitDiaPurchaseDialog adds 153 to for each banner.
            sprWindow.height = 220;
            openDialog_flg = false;
            sprWindow.gameObject.SetActive(false);
            BtnManager.self.SetUsedBtn(false);
        }
    }

    /// <summary>
    /// Shared by DiaUpdate and InitDiaPurchaseDialog. At FINISH it parses the response text into
    /// jsonData and passes it to the header's active page; at ERROR it loads the Error scene.
    /// </summary>
    void CB_DIA_UPDATE(ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat)
        {
            case ConnectStatus.INIT:
                break;
            case ConnectStatus.VALIDATE:
                break;
            case ConnectStatus.FINISH:
                string resString = container.www.text;
                jsonData = JsonMapper.ToObject(resString);

                headrObj.GetComponent<HeaderControl>().GetActivePage().GetComponent<PageBaseControl>().UpdateUserStatus(jsonData);

                break;
            case ConnectStatus.ERROR:
                LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white);
                break;
        }
    }
}
