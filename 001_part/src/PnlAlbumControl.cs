/*
 * Drives the card album screen: Start fetches the card list and then the voice list from the
 * server, parses both JSON replies into records, links each voice to the cards whose id matches
 * its target_id, and splits cards into four per-character lists. The filter settings (character,
 * display type, order, obtained-only) live in an AlbumParam that is restored from PlayerPrefs and
 * saved back to it. A pool of twenty icon objects is built once. Each sort or page change takes a
 * page-sized slice of the chosen list in SortAction and runs a coroutine that downloads each card
 * texture in turn before animating its icon in. Page arrows, the page label, the voice-list fade
 * and the spawned detail, voice-list and search panels all work off this shared state, and
 * OnDestroy tears them down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アルバムのメインクラス
/// </summary>


public class PnlAlbumControl : PageBaseControl
{
    /// <summary>
    /// Prefab cloned PageIconMax times by FirstInstantiate to form the icon pool; clones need
    /// UITexture, IconMove, TweenAlpha and TweenPosition components, since IconSortInstantiate
    /// reads all of them.
    /// </summary>
    [SerializeField]private GameObject Icon;
	/// <summary>
	/// Parent of the pooled icons; its IconSort component is cleared before each refill, and
	/// ResetIcon walks its children.
	/// </summary>
	[SerializeField]private GameObject IconParent;
    [SerializeField]private GameObject AlbumDetail;
    [SerializeField]private GameObject VoiceList;
    [SerializeField]private GameObject AlbumDialog;
	/// <summary>
	/// Voice-list button; it is hidden when no voice is obtained, and its sprite swaps between the
	/// two spritename entries while icons load.
	/// </summary>
	[SerializeField]private GameObject ListButton;
    /// <summary>
    /// Page arrow colliders: disabling one blocks the tap, and its UISprite is tinted gray
    /// (0x7F7F7F) or white to show the state.
    /// </summary>
    [SerializeField]private BoxCollider LeftPage;
    [SerializeField]private BoxCollider RightPage;
    [SerializeField]private UIScrollView ScrollView;
    [SerializeField]private UILabel PageNumberText;
	/// <summary>
	/// Placeholder texture assigned the first time a pooled icon's UITexture is switched on.
	/// </summary>
	[SerializeField]private Texture tex;
    /// <summary>
    /// Fade tweens driven by AlphaSet; index 0 carries the finish callback and index 1 the
    /// collider, so at least two entries are expected.
    /// </summary>
    [SerializeField]private List<TweenAlpha> TA;
    /// <summary>
    /// Slide tweens set up by InitTweenPos; only the first two entries get directions, but every
    /// entry is reset.
    /// </summary>
    [SerializeField]private List<TweenPosition> Pos;

    /// <summary>
    /// Cards split by char_id 1 to 4 in SortIconData; selections 1 to 4 use these lists, and
    /// selection 0 uses the full cardData.
    /// </summary>
    List<AlbumCardData> sort01 = new List<AlbumCardData>();
    List<AlbumCardData> sort02 = new List<AlbumCardData>();
    List<AlbumCardData> sort03 = new List<AlbumCardData>();
    List<AlbumCardData> sort04 = new List<AlbumCardData>();

    /// <summary>
    /// Filled by the connect callbacks and read by the jsondataload methods once the matching
    /// connection is no longer active.
    /// </summary>
    LitJson.JsonData jsonDataCardList;
    LitJson.JsonData jsonDataVoiceList;

	ConnectContainer con01, con02;

	List<AlbumCardData> cardData = new List<AlbumCardData>();
	List<AlbumVoiceData> voiceData = new List<AlbumVoiceData>();
	List<GameObject> icon = new List<GameObject>();
    AlbumParam param = new AlbumParam();
    /// <summary>
    /// Suffix of the page label, such as " / 3"; setPageNoether rebuilds it, and it is appended to
    /// the current page number.
    /// </summary>
    string PageNoetherText = " / 1";

    string[] asset;
    /// <summary>
    /// Taken from card_count and voice_count; these bound the loops in SortIconData,
    /// ConnectCardAndVoice and DataAllClear.
    /// </summary>
    int IconMax;
    int VoiceMax;
    /// <summary>
    /// Icons per page: four columns (ipos_x) times five rows, matching the pool size made in
    /// FirstInstantiate.
    /// </summary>
    int PageIconMax = 20;
    int PageNumberMax = 0;
    /// <summary>
    /// One-based current page; SortAction turns it into the slice start, e.g. page 3 starts at
    /// index (3 - 1) * 20 = 40.
    /// </summary>
    int NowPageNumber = 0;
    /// <summary>
    /// Accumulates Time.deltaTime during loading and parsing; it is only logged and reset to zero.
    /// </summary>
    float tm = 0;
    /// <summary>
    /// True while IconSortInstantiate runs; OnClickVoiceList ignores taps while it is set.
    /// </summary>
    bool loadflag;

    GameObject albumdetail;
    GameObject albumvoicelist;

    [HideInInspector]public DownLoadManager DLM;
    [HideInInspector]public SoundManager sm;
    FooterControl footer;

    /// <summary>
    /// Write-only; it changes the page without rebuilding icons, arrows or the label.
    /// </summary>
    public int npn
    {
        set { NowPageNumber = value; }
    }

    public bool Loadflag
    {
        get { return (loadflag); }
        set { loadflag = value; }
    }

    public int SelectChar
    {
        get { return (param.seletChar); }
        set { param.seletChar = value; }
    }

    public int Display
    {
        get { return (param.disPlay); }
        set { param.disPlay = value; }
    }

    public int AsceDesce
    {
        get { return (param.asceDesce); }
        set { param.asceDesce = value; }
    }

    public int IsGet
    {
        get { return (param.isGet); }
        set { param.isGet = value; }
    }

    public override void Awake()
    {
        Debug.Log("*** PnlAlbumControl.Awake()");
        base.Awake();
        // GameObject.Find looks the object up by name, so a SoundManager must exist in the scene
        // before this panel wakes.
        sm = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        InitTweenPos();
    }

    private void InitTweenPos()
    {
        // Pos[0] slides in from 100 units left of its placed position and Pos[1] from 100 units
        // right; the current localPosition becomes the end point, so this must run before the
        // tweens move anything.
        Pos[0].from = Pos[0].transform.localPosition - new Vector3(100f, 0f, 0f);
        Pos[0].to   = Pos[0].transform.localPosition;
        Pos[1].from = Pos[1].transform.localPosition + new Vector3(100f, 0f, 0f);
        Pos[1].to   = Pos[1].transform.localPosition;

        for (int i = 0; i < Pos.Count; i++)
        {
            Pos[i].enabled = true;
            Pos[i].ResetToBeginning();
        }
    }

    //ソート選択データの復元
    private void AlbumLoad()
    {
        // Each stored value falls back to the current field, so on first run the AlbumParam
        // defaults of 0 remain.
        param.seletChar = PlayerPrefs.GetInt("PnlAlbumControl00", param.seletChar);
        param.disPlay   = PlayerPrefs.GetInt("PnlAlbumControl01", param.disPlay);
        param.asceDesce = PlayerPrefs.GetInt("PnlAlbumControl02", param.asceDesce);
        param.isGet     = PlayerPrefs.GetInt("PnlAlbumControl03", param.isGet);
    }

    //ソート選択データのセーブ
    public void AlbumSave()
    {
        // Writes all four settings under the same keys that AlbumLoad reads.
        AlbumSaveSeletChar();
        AlbumSaveDisPlay();
        AlbumSaveAsceDesce();
        AlbumSaveIsGet();
    }

    //キャラクタ選択データのセーブ
    public void AlbumSaveSeletChar()
    {
        PlayerPrefs.SetInt("PnlAlbumControl00", param.seletChar);
    }

    //表示タイプ選択データのセーブ
    public void AlbumSaveDisPlay()
    {
        PlayerPrefs.SetInt("PnlAlbumControl01", param.disPlay);
    }

    //昇格降格選択データのセーブ
    public void AlbumSaveAsceDesce()
    {
        PlayerPrefs.SetInt("PnlAlbumControl02", param.asceDesce);
    }

    //アイテム獲得状況選択データのセーブ
    public void AlbumSaveIsGet()
    {
        PlayerPrefs.SetInt("PnlAlbumControl03", param.isGet);
    }

	// Use this for initialization
	IEnumerator Start()
    {
        // Runs as a coroutine: each step needs the one before it, and the yields let frames
        // continue while server replies and downloads complete.
        Debug.Log("*** PnlAlbumControl.Start()");

        init ();

        #region DownLoadManager処理

        //シングルトンから複製
        DLM = GameObject.Find("Singleton/DownLoadManager").GetComponent<DownLoadManager>();

        //Footerの参照を保持
		footer = GameObject.Find ("Controller").GetComponent<MenuControl> ().GetFooter ();

        #endregion

        #region 初期化

        //ページ数の初期化
		NowPageNumber = 1;

        //データの読み込み
        AlbumLoad();

		#endregion

		#region メニューシーン共通部分の処理
		
		ScreenTapEffectManager screenTapEffectManager = GetScreenTapEffectManager();
        screenTapEffectManager.SetScreenTapEffectParent(this.transform);
		#endregion
		
		#region プレイヤーデータ取得

		// The ALBUM_CARDLIST callback fills jsonDataCardList, so parsing has to wait until con01
		// is no longer active.
		con01 = GetConnect().Post(ConnectConfig.ApiType.ALBUM_CARDLIST, Connect.ResultType.JSON, true, false, ALBUM_CARDLIST);

		while(con01.isActive)
		{
			yield return null;
		}
        //データパース・変数に記入

        jsondataload();

        // The voice request is sent only after the card reply has been parsed, so only one
        // connection is open at a time.
        con02 = GetConnect().Post(ConnectConfig.ApiType.ALBUM_VOICELIST, Connect.ResultType.JSON, true, false, ALBUM_VOICELIST);

        while (con02.isActive)
        {
            yield return null;
        }

        jsondataload2();

        //アイコンの読み込み

        AssetLoad();


        //ページの読み込みが終わるまで読み込みを止める
        while (!DLM.GetLoadEnd())
        {
            tm += Time.deltaTime;
            Debug.Log(tm);
            yield return null;
        }

        // seDic_ and seList_ hold the OK and CANCEL ids in the same order, so seList_[i] is always
        // a key of seDic_; the downloaded clips replace the null placeholders that PlaySE later
        // uses.
        for (int i = 0; i < seDic_.Count; i++)
        {
            seDic_[seList_[i]] = DownLoadManager.self.GetAudioClip(seList_[i], DownLoadManager.SIZE.MAX);
        }

        tm = 0;

        // Needs both card and voice records, so it has to come after both parses.
        ConnectCardAndVoice();

        //アイコンのソート（昇格・降格）
        FirstInstantiate();
        // SortIconData must run before IconSortOrder, because selections 1 to 4 sort the
        // per-character lists it fills; sorting is in place, so the order carries into the later
        // slicing.
        SortIconData();
        IconSortOrder(param.seletChar);

        //ロード終了
        PnlLoading.self.EndLoad();

        // SortAction runs synchronously inside SortIcon and sets PageNumberMax before the icon
        // coroutine starts, which SetPageArrow relies on.
        SortIcon(param.seletChar);
        SetPageArrow();
		#endregion
        yield return null;
    }

    private void OnDestroy()
    {
        Debug.Log("*** PnlAlbumControl.OnDestroy()");
        // These panels are parented to this object's parent rather than to it, so they are not
        // destroyed along with it and must be removed here.
        Destroy(albumdetail);
        albumdetail = null;
        Destroy(albumvoicelist);
        albumvoicelist = null;

        DataAllClear();

        DLM.ResetDic();

		// Stops the icon coroutine so it makes no further download or icon calls after teardown.
		if (Sort != null)
		{
			StopCoroutine(Sort);
			Sort = null;
		}

        Resources.UnloadUnusedAssets();
        destroy();
    }

    //をJsonデータパース
    private void jsondataload()
    {
        #region 値の取得
        // IconMax is set only when data is present and non-empty; each record's fields are filled
        // under the same check.
        if (jsonDataCardList.ContainsKey("data") 
            && jsonDataCardList["data"] != null 
            && jsonDataCardList["data"].Count != 0)
            {
                IconMax = (int)jsonDataCardList["data"]["card_count"];
            }

        // Each entry i of the data array becomes one AlbumCardData; numbers go through ToString
        // and int.Parse, so a non-numeric field throws FormatException.
        for (int i = 0; i < (int)jsonDataCardList["data"]["card_count"]; i++)
        {
            //コネクトコンテナを介して受けっとたJSON形式のデータをバラして
            AlbumCardData aCD = new AlbumCardData();
            if (jsonDataCardList.ContainsKey("data") 
                && jsonDataCardList["data"] != null 
                && jsonDataCardList["data"].Count != 0)
            {
                aCD.asset_name = jsonDataCardList["data"][i]["asset_name"].ToString();
                aCD.char_id = int.Parse(jsonDataCardList["data"][i]["char_id"].ToString());
                aCD.is_get = int.Parse(jsonDataCardList["data"][i]["is_get"].ToString());
                aCD.id = int.Parse(jsonDataCardList["data"][i]["id"].ToString());
                aCD.name = jsonDataCardList["data"][i]["name"].ToString();
                aCD.rare_id = int.Parse(jsonDataCardList["data"][i]["rare_id"].ToString());
                tm += Time.deltaTime;
            }
            // Voice links start empty; ConnectCardAndVoice fills them later.
            aCD.voice_size = 0;
            aCD.VoiceData = new List<AlbumVoiceData>();
            
            //各データをcardDataに格納します
            cardData.Add(aCD);
            Debug.Log(cardData[i].asset_name);
        }

        for (int i = 0; i < cardData.Count; i++)
        {
            Debug.Log(cardData[i].asset_name);
        }
        #endregion

        Debug.Log(tm);
        tm = 0;
    }

    private void jsondataload2()
    {
        #region 値の取得

        // Stays true unless some parsed voice has is_get == 1; in that case the voice-list button
        // is hidden.
        bool viflag = true;

        if (jsonDataVoiceList.ContainsKey("data")
            && jsonDataVoiceList["data"] != null
            && jsonDataVoiceList["data"].Count != 0)
        {
            VoiceMax = (int)jsonDataVoiceList["data"]["voice_count"];
        }

        for (int i = 0; i < (int)jsonDataVoiceList["data"]["voice_count"]; i++)
        {
            //コネクトコンテナを介して受けっとたJSON形式のデータをバラして
            AlbumVoiceData avd = new AlbumVoiceData();
            if (jsonDataVoiceList.ContainsKey("data")
                && jsonDataVoiceList["data"] != null
                && jsonDataVoiceList["data"].Count != 0 )
            {
                // The message goes into the messeage field; target_id names the card that this
                // voice is linked to in ConnectCardAndVoice.
                avd.messeage = jsonDataVoiceList["data"][i]["message"].ToString();
                avd.asset_name = jsonDataVoiceList["data"][i]["asset_name"].ToString();
                avd.char_id = int.Parse(jsonDataVoiceList["data"][i]["char_id"].ToString());
                avd.is_get = int.Parse(jsonDataVoiceList["data"][i]["is_get"].ToString());
                avd.id = int.Parse(jsonDataVoiceList["data"][i]["id"].ToString());
                avd.target_id = int.Parse(jsonDataVoiceList["data"][i]["target_id"].ToString());
                 //各データをVoice格納します
                voiceData.Add(avd);

                tm += Time.deltaTime;

                if (avd.is_get == 1)
                {
                    viflag = false;
                }
            }
            
        }
        #endregion

        if (viflag)
        {
            ListButton.SetActive(false);
        }

        Debug.Log(tm);
        tm = 0;
    }

    //キャラクターソート１～３
    public void IconSortOrder(int _select)
    {
        // Selection 0 sorts the full cardData and 1 to 4 sort the matching per-character list; any
        // other value leaves every list unchanged.
        switch (_select)
        {
            case 0:
                ListSort(cardData, param.disPlay, param.asceDesce);
                break;
            case 1:
                ListSort(sort01, param.disPlay, param.asceDesce);
                break;
            case 2:
                ListSort(sort02, param.disPlay, param.asceDesce);
                break;
            case 3:
                ListSort(sort03, param.disPlay, param.asceDesce);
                break;
            case 4:
                ListSort(sort04, param.disPlay, param.asceDesce);
                break;
        }
    }

    //表示順ソート種類
    private void ListSort(List<AlbumCardData> list, int disp, int ascedsce)
    {
        // disp 0 keeps all cards in one ID order, and disp 1 groups them by rare_id; other
        // combinations, such as disp 0 with an order value other than 0 or 1, leave the list
        // unchanged.
        if (ascedsce == 0 && disp == 0)
        {
            SortAsce(list);
        }//昇順かつ全表示
        else if (ascedsce == 1 && disp == 0)
        {
            SortDsce(list);
        }//降順かつ全表示
        else if (disp == 1)
        {
            //仮リスト
            List<AlbumCardData> temp01 = new List<AlbumCardData>();
            List<AlbumCardData> temp02 = new List<AlbumCardData>();
            List<AlbumCardData> temp03 = new List<AlbumCardData>();
            // Only rare_id 0, 1 and 2 are bucketed; the list is then cleared and rebuilt from the
            // buckets, so cards with any other rare_id drop out of it.
            for (int i = 0; i < list.Count; i++)
            {
                switch(list[i].rare_id)
                {
				case 0:
					temp01.Add (list [i]);
					break;

				case 1:
					temp02.Add (list [i]);
					break;

				case 2:
					temp03.Add (list [i]);
					break;
                }
            }
            list.Clear();

            // Ascending order puts rare_id 2 first, then 1, then 0, each by rising ID; descending
            // reverses both, e.g. rare 0 cards as 9, 4, then rare 1, then rare 2.
            if (ascedsce == 0)
            {
                SortAsce(temp03);
                SortAsce(temp02);
                SortAsce(temp01);
                for (int i = 0; i < temp03.Count; i++)
                {
                    list.Add(temp03[i]);
                }
                for (int i = 0; i < temp02.Count; i++)
                {
                    list.Add(temp02[i]);
                }
                for (int i = 0; i < temp01.Count; i++)
                {
                    list.Add(temp01[i]);
                }
            }
            else if (ascedsce == 1)
            {
                SortDsce(temp03);
                SortDsce(temp02);
                SortDsce(temp01);
                for (int i = 0; i < temp01.Count; i++)
                {
                    list.Add(temp01[i]);
                }
                for (int i = 0; i < temp02.Count; i++)
                {
                    list.Add(temp02[i]);
                }
                for (int i = 0; i < temp03.Count; i++)
                {
                    list.Add(temp03[i]);
                }
            }
        }
    }

    //レアリティ毎のリストでIDの昇順で並び替え
    private void SortAsce(List<AlbumCardData> list)
    {
        // The comparison is a difference, negative when mca1.ID is smaller, so smaller IDs come
        // first.
        list.Sort((mca1, mca2) => mca1.ID - mca2.ID);
    }

    //レアリティ毎のリストでIDの降順で並び替え
    private void SortDsce(List<AlbumCardData> list)
    {
        // The operands are swapped, so larger IDs come first.
        list.Sort((mca1, mca2) => mca2.ID - mca1.ID);
    }

    //キャラ毎のリストに振り分け
    private void SortIconData()
    {
        // Cards with a char_id outside 1 to 4 appear only under selection 0.
        for (int i = 0; i < IconMax; i++)
        {
            switch (cardData[i].char_id)
            {
                case 1:
                    sort01.Add(cardData[i]);
                    break;
                case 2:
                    sort02.Add(cardData[i]);
                    break;
                case 3:
                    sort03.Add(cardData[i]);
                    break;
                case 4:
                    sort04.Add(cardData[i]);
                    break;
                default:
                    break;
            }
        }
    }

    //アイコンの並び替えと再生成
    public void SortIcon(int _select)
    {
        // A new list is built on each call so the coroutine gets its own page slice; the default
        // case passes cardData itself, without slicing.
        List<AlbumCardData> SortList = new List<AlbumCardData>();

        switch (_select)
        {
            case 0:
                SortAction(SortList, cardData);
                break;
            case 1:
                SortAction(SortList, sort01);
                break;
            case 2:
                SortAction(SortList, sort02);
                break;
            case 3:
                SortAction(SortList, sort03);
                break;
            case 4:
                SortAction(SortList, sort04);
                break;
            default:
                SortList = cardData;
                break;
        }
        // The handle is kept so that ResetIcon and OnDestroy can stop this coroutine.
        Sort = StartCoroutine(IconSortInstantiate(SortList));
    }

    //ページ数をもとにアイコンを生成するリストを作る
    private void SortAction(List<AlbumCardData> acd, List<AlbumCardData> data)
    {
		// Zero-based page index; page 2 covers indexes 20 to 39. Indexes past the list end are
		// skipped, so a slice holds at most PageIconMax cards and fits the icon pool.
		int in_pn = NowPageNumber - 1;

        // With the obtained-only filter, both the slice and the page count use only cards whose
        // is_get is 1.
        if (IsGet == 1)
        {
            List<AlbumCardData> tempCard = new List<AlbumCardData>();
            
            //カードを実行時カードリストから獲得しているかどうかの情報を持ったtempリストに取得済みのカードの情報だけ入れていく
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].is_get == 1)
                {
                    tempCard.Add(data[i]);
                }
            }

            //tempリストに入ったカード情報のうち、実際に描画されるものの参照をsortリストに代入
            for (int i = in_pn * PageIconMax; i < in_pn * PageIconMax + PageIconMax; i++ )
            {
                if (tempCard.Count > i)
                {
                    acd.Add(tempCard[i]);
                }
            }

            // Ceiling division: 45 cards give (45 + 19) / 20 = 3 pages; 0 cards give 0, which is
            // raised to 1 so the label reads "1 / 1".
            PageNumberMax = (tempCard.Count + PageIconMax - 1) / PageIconMax;
            if (PageNumberMax < 1) PageNumberMax = 1;
            setPageNoether(PageNumberMax);

            // With no obtained cards, the filter is switched back off and a one-button dialog
            // opens whose OK runs OnClickSearch.
            if (tempCard.Count == 0)
            {
                IsGet = 0;
                CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "カードがありません", "アルバムはカードを手に入れてから、\n利用することができます。");
                CommonDialog.self.SetOkBtn(OnClickSearch);
            }
        }
        else
        {
            for (int i = in_pn * PageIconMax; i < in_pn * PageIconMax + PageIconMax; i++ )
            {
                Debug.Log(i);
				if (data.Count > i)
				{
					acd.Add (data [i]);
				}
            }
            PageNumberMax = (data.Count + PageIconMax - 1) / PageIconMax;
            if (PageNumberMax < 1) PageNumberMax = 1;
            setPageNoether(PageNumberMax);
        }
    }

    public void ResetIcon()
    {
		// Stops any running fill before each pooled icon's IconMove.InitTextur runs, so a
		// following SortIcon starts from a stopped state.
		if (Sort != null)
		{
			StopCoroutine(Sort);
			Sort = null;
		}

        foreach (Transform child in IconParent.transform)
        {
            child.GetComponent<IconMove>().InitTextur();
        }
    }

    private void FirstInstantiate()
    {
        // After the first icon is placed and the scroll view is reset, w takes that icon's y; each
        // later row sits ipos_y (-135) further down from it.
        float w = 0;

        for (int i = 0; i < PageIconMax; i++)
        {
            GameObject obj = Instantiate(Icon) as GameObject;
            obj.transform.parent = IconParent.transform;
            // Pooled icons start with their texture hidden; IconSortInstantiate turns it on when a
            // card is first assigned.
            obj.GetComponent<UITexture>().enabled = false;
            obj.transform.localScale = Vector3.one;
            // The grid slot comes from the index: i % 4 picks the ipos_x column and i / 4 the row,
            // e.g. i = 6 sits at x 67.5 in row 1.
            obj.transform.localPosition = new Vector3(ipos_x[i % 4], w + ipos_y * (i / 4), 0);

            if (i == 0)
            {
                ScrollView.ResetPosition();
                w = obj.transform.localPosition.y;
            }

            icon.Add(obj);
        }
    } 

    //ソートされたアイコンの再生成
    private IEnumerator IconSortInstantiate(List<AlbumCardData> ACD)
    {
        // Loadflag and the swapped list-button sprite mark the busy state until the loop ends.
        PnlLoadingShort.self.LoadStart();
        Loadflag = true;
        ListButton.GetComponent<UISprite>().spriteName = spritename[1];
        ListButton.GetComponent<UIButton>().normalSprite = spritename[1];
        float w = 0;
		//まずはチャイルドの数だけコライダーの入っているコンポーネントを殺す
		IconParent.GetComponent<IconSort>().ChildClear();
		IconParent.GetComponent<IconSort>().Permit = true;

        // Waits for any download still running before the dictionary is reset for this batch.
        while (!DLM.GetLoadEnd())
        {
            yield return null;
        }

        // ACD holds at most PageIconMax cards, so icon[i] stays inside the pool.
        for (int i = 0; i < ACD.Count; i++)
        {
            //リストを再起動

            DLM.ResetDic();

            //ダウンロードのために引数をpushDicに記録    ダウンロードリストの登録
            DLM.SetResource(ACD[i].asset_name, DownLoadManager.SIZE.M, 0);
            // Each card texture is queued alone at size M and awaited before its icon is set, so
            // icons appear one at a time in list order.
            DLM.LoadStart();
            while (!DLM.GetLoadEnd())
            {
                yield return null;
            }

            //テクスチャの書き換え
            icon[i].GetComponent<IconMove>().Init(ACD[i]);

            // On first use the hidden texture is switched on with the placeholder tex.
            if (icon[i].GetComponent<UITexture>().enabled == false)
            {
                icon[i].GetComponent<UITexture>().enabled = true;
                icon[i].GetComponent<UITexture>().mainTexture = tex;
            }

            icon[i].transform.localPosition = new Vector3(ipos_x[i % 4], w + ipos_y * (i / 4), 0);
            if (i == 0)
            {
                ScrollView.ResetPosition();
                w = icon[i].transform.localPosition.y;
            }

			TweenAlpha ta = icon[i].GetComponent<TweenAlpha>();
			ta.enabled = true;
			ta.ResetToBeginning();

			TweenPosition tp = icon[i].GetComponent<TweenPosition>();
			// The icon slides in from 200 units right of its slot while its alpha tween replays
			// from the start.
			tp.from = icon[i].transform.localPosition + new Vector3(200f, 0f, 0f);
            tp.to = icon[i].transform.localPosition;
            tp.enabled = true;
            tp.ResetToBeginning();
			// Pauses about one frame between icons, which staggers the animations.
			yield return new WaitForSeconds(Time.deltaTime);
        }
        Loadflag = false;
        ListButton.GetComponent<UISprite>().spriteName = spritename[0];
        ListButton.GetComponent<UIButton>().normalSprite = spritename[0];
        PnlLoadingShort.self.LoadEnd();
        yield break;
    }

    public void AlphaSet(bool flag)
    {
        // With flag true every TA fades from 1 to 0 and then the voice list opens; with false they
        // fade back in. The collider and callback steps repeat for each i with the same result.
        for (int i = 0; i < TA.Count; i++)
        {
            if (flag)
            {
                TA[i].from = 1f;
                TA[i].to   = 0f;
            }
            else
            {
                TA[i].from = 0f;
                TA[i].to   = 1f;
            }

            //フェードアウト後は入力を許可しない
            if (flag)
            {
                TA[1].GetComponent<BoxCollider>().enabled = false;
                // EventDelegate.Set replaces the callback list, so repeats do not stack;
                // InstantiateVoiceList runs when TA[0] finishes fading out.
                EventDelegate.Set(TA[0].onFinished, InstantiateVoiceList);
            }
            else
            {
                TA[1].GetComponent<BoxCollider>().enabled = true;
                if (TA[0].onFinished != null)
                {
                    // Clearing the callback stops the fade-in from opening another voice list.
                    TA[0].onFinished.Clear();
                }
            }

            TA[i].enabled = true;
            TA[i].ResetToBeginning();
        }
    }

    //クリックされたカードの拡大版を生成
    public void DitileInstantiate(AlbumCardData Album)
    {
        // Spawned as a sibling of this panel and given this object so it can call back; the handle
        // is kept for OnDestroy.
        albumdetail = Instantiate(AlbumDetail) as GameObject;
        albumdetail.transform.parent = this.transform.parent;
        albumdetail.transform.localPosition = Vector3.zero;
        albumdetail.transform.localScale = Vector3.one;
        albumdetail.GetComponent<PnlAlbumDetailControl>().SetAlbum(this.gameObject);
        albumdetail.GetComponent<PnlAlbumDetailControl>().Init(Album);
    }

    public void OnClickVoiceList()
    {
        // Ignored while icons are still loading.
        if (!Loadflag)
        {
            AlphaSet(true);
            sm.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.OK]], 1f, false);
            Debug.Log("OnClickVoiceList");
        }
    }

    //再生済みボイスリスト生成
    public void InstantiateVoiceList()
    {
        albumvoicelist = Instantiate(VoiceList) as GameObject;
        albumvoicelist.transform.parent = this.transform.parent;
        albumvoicelist.transform.localPosition = Vector3.zero;
        albumvoicelist.transform.localScale = Vector3.one;
        albumvoicelist.GetComponent<PnlAlbumVoiceList>().SetAlbum(this.gameObject);
        // Receives all of voiceData with VoiceMax; the footer stays hidden while it is open.
        albumvoicelist.GetComponent<PnlAlbumVoiceList>().Init(voiceData, VoiceMax);

        footer.VisibleFooter(false);
    }

    //ダイアログからアルバム表示検索
    public void OnClickSearch()
    {
        sm.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.OK]], 1f, false);
        GameObject albumDialog = Instantiate(AlbumDialog) as GameObject;
        albumDialog.transform.parent = this.transform.parent;
        albumDialog.transform.localPosition = Vector3.zero;
        albumDialog.transform.localScale = Vector3.one;
        // The dialog gets the current character selection and this component to act on.
        albumDialog.GetComponent<AlbumDialog>().Init(param.seletChar, GetComponent<PnlAlbumControl>(), null);
    }

    /// <summary>
    /// Always writes 1 as the current page; the page handlers then overwrite the label with
    /// NowPageNumber.
    /// </summary>
    private void setPageNoether(int num)
    {
        PageNoetherText = " / " + num.ToString();
        PageNumberText.text = "1" + PageNoetherText;
    }

    public void OnClickPageNoetherLeft()
    {
        // Moving left always re-enables the right arrow. Below page 1 the page is clamped and
        // nothing reloads; reaching page 1 grays the left arrow; otherwise ResetIcon and then
        // SortIcon rebuild the icons for the new page.
        NowPageNumber--;
        RightPage.enabled = true;
        RightPage.GetComponent<UISprite>().color = ColorToRGB(0xFFFFFF);
        if (NowPageNumber < 1)
        {
            NowPageNumber = 1;
            LeftPage.enabled = false;
        }
        else
        {
            if (NowPageNumber == 1)
            {
                LeftPage.enabled = false;
                LeftPage.GetComponent<UISprite>().color = ColorToRGB(0x7F7F7F);
            }
            ResetIcon();
            SortIcon(param.seletChar);
        }
        PageNumberText.text = NowPageNumber.ToString() + PageNoetherText;
        Debug.Log("OnClickPageNoetherLeft");
    }

    public void OnClickPageNoetherRight()
    {
        // Mirrors the left handler with PageNumberMax as the bound: going from page 2 of 3 to page
        // 3 disables and grays the right arrow and loads indexes 40 to 59.
        NowPageNumber++;
        LeftPage.enabled = true;
        LeftPage.GetComponent<UISprite>().color = ColorToRGB(0xFFFFFF);
        if (NowPageNumber > PageNumberMax)
        {
            NowPageNumber = PageNumberMax;
            RightPage.enabled = false;
        }
        else
        {
            if (NowPageNumber == PageNumberMax)
            {
                RightPage.enabled = false;
                RightPage.GetComponent<UISprite>().color = ColorToRGB(0x7F7F7F);
            }
            ResetIcon();
            SortIcon(param.seletChar);
        }
        PageNumberText.text = NowPageNumber.ToString() + PageNoetherText;
        Debug.Log("OnClickPageNoetherRight");
    }

    /// <summary>
    /// Sets the arrows for page 1: left is always off, and right is on only when there is more than
    /// one page.
    /// </summary>
    public void SetPageArrow()
    {
        if (PageNumberMax == 1)
        {
            LeftPage.enabled = false;
            LeftPage.GetComponent<UISprite>().color = ColorToRGB(0x7F7F7F);
            RightPage.enabled = false;
            RightPage.GetComponent<UISprite>().color = ColorToRGB(0x7F7F7F);
        }
        else
        {
            LeftPage.enabled = false;
            LeftPage.GetComponent<UISprite>().color = ColorToRGB(0x7F7F7F);
            RightPage.enabled = true;
            RightPage.GetComponent<UISprite>().color = ColorToRGB(0xFFFFFF);
        }
    }

    public Color ColorToRGB(int val)
    {
        // Splits 0xRRGGBB into channels scaled to 0..1; e.g. 0x7F7F7F gives 127 / 255 ≈ 0.498 for
        // each, with alpha fixed at 1.
        float k = 1.0f / 255.0f;

        Color col = new Color();
        col.r = k * ((val >> 16) & 0xFF);
        col.g = k * ((val >>  8) & 0xFF);
        col.b = k * ((val >>  0) & 0xFF);
        col.a = 1.0f;
        return (col);
    }

    /// <summary>
    /// Attaches each voice to every card whose id equals its target_id and counts it in voice_size;
    /// cards with no match keep an empty list. It takes VoiceMax × IconMax steps.
    /// </summary>
    private void ConnectCardAndVoice()
    {
        //ボイスとカード情報を接続
        for (int i = 0; i < VoiceMax; i++)
        {
            for (int j = 0; j < IconMax; j++)
            {
                if (cardData[j].id == voiceData[i].target_id)
                {
                    cardData[j].VoiceData.Add(voiceData[i]);
                    cardData[j].voice_size++;
                }
            }
        }
    }

    /// <summary>
    /// Returns to page 1 by setting page 2 and reusing the left handler, which updates the arrows,
    /// label and icons; if already on page 1 it does nothing.
    /// </summary>
    public void PageInit()
    {
        //ページ数の初期化
        if (NowPageNumber != 1)
        {
            NowPageNumber = 2;
            OnClickPageNoetherLeft();
        }
    }

    #region 画像アセットのロード
    /// <summary>
    /// Queues only the sound-effect clips at full size; Start waits for this load to end before
    /// reading them into seDic_.
    /// </summary>
    private void AssetLoad()
    {
        string[] s = seList_;
        DLM.SetResource(s, DownLoadManager.SIZE.MAX);
        DLM.LoadStart();
    }
    #endregion

    //リストのクリアーと、使用テクスチャのアンロードを同時に行う
    private void DataAllClear()
    {
        // Empties each card's voice links; the card records themselves stay in the lists.
        int i = 0;

        while (i < IconMax)
        {
            cardData[i].VoiceData.Clear();
            i++;
        }
    }

    /// <summary>
    /// Index 0 is the idle list-button sprite and index 1 the one shown while loading.
    /// </summary>
    private string[] spritename = { "small_o_01", "small_o_02" };

    /// <summary>
    /// Column x positions spaced 135 apart, matching the row step ipos_y.
    /// </summary>
    private float[] ipos_x = { -202.5f, -67.5f, 67.5f, 202.5f };
    private int ipos_y  = -135;
    private string[] seList_ = { SoundConfig.SE_ID[SoundConfig.SE_Type.OK], SoundConfig.SE_ID[SoundConfig.SE_Type.CANCEL] };
	/// <summary>
	/// Handle of the running IconSortInstantiate, or null.
	/// </summary>
	private Coroutine Sort;

    /// <summary>
    /// 変数定義
    /// </summary>
    public Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>()
    {
        { SoundConfig.SE_ID[SoundConfig.SE_Type.OK],     null  },
        { SoundConfig.SE_ID[SoundConfig.SE_Type.CANCEL], null }
    };


    #region 受信情報を配列に格納する処理
    /// <summary>
    /// Connect callback: on FINISH the response text is parsed into jsonDataCardList, which Start
    /// reads after con01 stops; on ERROR control passes to LoadTransition with "Error".
    /// </summary>
    public void ALBUM_CARDLIST(ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat)
        {
            case ConnectStatus.INIT:
				break;

            case ConnectStatus.VALIDATE:	// 入力場所にたとえば言わんとしていることが伝わっているかなどを調べる
				break;

            case ConnectStatus.FINISH:
				{
					string text = container.www.text;			// JSON形式のデータ

				    jsonDataCardList = LitJson.JsonMapper.ToObject(text);
                    Debug.Log(text);
                    UpdateUserStatus(jsonDataCardList);
                }
				break;

            case ConnectStatus.ERROR:
                //エラーが出たことをポップアップ
                { LoadTransition.Load("Error", LoadTransition.FADE_TIME); }
                break;
        }
    }

    /// <summary>
    /// Handles the voice list in the same way, filling jsonDataVoiceList.
    /// </summary>
    public void ALBUM_VOICELIST(ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat)
        {
            case ConnectStatus.INIT:
                break;

            case ConnectStatus.VALIDATE:	// 入力場所にたとえば言わんとしていることが伝わっているかなどを調べる
                break;

            case ConnectStatus.FINISH:
                {
                    string text = container.www.text;			// JSON形式のデータ

                    jsonDataVoiceList = LitJson.JsonMapper.ToObject(text);
                    Debug.Log(text);
                    UpdateUserStatus(jsonDataVoiceList);
                }
                break;

            case ConnectStatus.ERROR:
                //エラーが出たことをポップアップ
                { LoadTransition.Load("Error", LoadTransition.FADE_TIME); }
                break;
        }
    }
    #endregion
}

/// <summary>
/// Filter state saved by PnlAlbumControl under keys PnlAlbumControl00 to 03; each field defaults to
/// 0, which means all characters, plain ID order, ascending, and all cards.
/// </summary>
public class AlbumParam
{
    public int seletChar = 0;
    public int disPlay = 0;
    public int asceDesce = 0;
    public int isGet = 0;
}
