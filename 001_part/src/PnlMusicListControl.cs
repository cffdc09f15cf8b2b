/*
 * Runs the music selection page: it fetches the song list for the current difficulty, downloads
 * each song's jacket image and preview music, and builds a column of banners that slide in from
 * the right. Picking a banner opens a detail window with the song's cost and its reward items,
 * ordered by target score. Starting from that window posts a game-start request, which either
 * loads the RhythmGame scene or opens the purchase dialog. Start loads the voice clip before it
 * starts LoadMusicListData. Later steps share the list JSON in jsonData, the banner list and
 * selectMusicID, and BtnManager's used-button flag blocks input while a step runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PnlMusicListControl : PageBaseControl { 

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is non-null only while this page exists.
    /// </summary>
    public static PnlMusicListControl self;
    /// <summary>
    /// Chooses which BGM OnFinishedTweenMusicInfo plays: MUSIC_INFO while the detail window is
    /// open, SELECT_LIST after going back.
    /// </summary>
    AppConfig.MusicSelectMode musicListMode;

    [SerializeField]
    UIPanel pnlMusicList = null;
    [SerializeField]
    GameObject wgtMusicListObj = null;
    [SerializeField]
    GameObject musicBanner;
    [SerializeField]
    UIScrollView sclMusicList = null;
    [SerializeField]
    UIGrid grdMusicList = null;
    [SerializeField]
    GameObject calibrationBtnObj = null;
    [SerializeField]
    GameObject calibrationDialogObj = null;
    [SerializeField]
    GameObject wgtSelectMusicObj = null;
    [SerializeField]
    GameObject[] btnDifficultyObj = new GameObject[3];
    [SerializeField]
    GameObject backBtnObj = null;
    [SerializeField]
    UILabel lblMusicTitle = null;
    [SerializeField]
    UILabel lblDifficultyID = null;
    [SerializeField]
    UILabel lblDifficultNum = null;
    [SerializeField]
    UILabel lblUseDia = null;
    [SerializeField]
    UITexture texJacketImage = null;
    /// <summary>
    /// Reward rows in the detail window; InitSelectMusicInfo fills one per first reward, so a song
    /// may list at most four.
    /// </summary>
    [SerializeField]
    GameObject[] wgtFirstRewardItemObj = new GameObject[4];
    [SerializeField]
    UISprite sprSelectMusicWindow = null;
    [SerializeField]
    UILabel[] lblAwardTitle = new UILabel[2];

    /// <summary>
    /// Last song-list response; its "data" entries are indexed by the same numbers as musicList,
    /// demoBgm and selectMusicID.
    /// </summary>
    LitJson.JsonData jsonData;
    /// <summary>
    /// Game-start response, read by SelectMusicInfo for its response_code.
    /// </summary>
    LitJson.JsonData goMusic_jsonData;

    ConnectContainer con;

    /// <summary>
    /// Banner objects in list order; index i here matches jsonData["data"][i].
    /// </summary>
    List<GameObject> musicList = new List<GameObject>();

    int selectMusicID;
    /// <summary>
    /// Difficulty 0, 1 or 2, sent to the server as "difficulty"; starts at 0, so the first list is
    /// EASY.
    /// </summary>
    int diffcultyID;
    string diffcultyID_text;
    /// <summary>
    /// Cost of the selected song, compared with the player's dia count before starting.
    /// </summary>
    int useDia;
    /// <summary>
    /// Banner count from the last list; the slide-out loops run with it before the new list
    /// replaces it, so it matches the old musicList.
    /// </summary>
    int listNum;
    /// <summary>
    /// True only until the first list load completes; it enables the one-time setup and stops that
    /// first load from changing difficulty.
    /// </summary>
    bool loadingDisp_flg;

    // ＢＧＭ
    SoundManager soundManager;
    AudioClip[] demoBgm;

    /// <summary>
    /// Voice clips keyed by the asset name SoundConfig.GetVoice returns; filled once in Start.
    /// </summary>
    Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Publishes the instance before base setup so other objects can reach it through self.
    /// </summary>
    public override void Awake() {
        self = this;
        base.Awake();
    }
    IEnumerator Start() {
        init();
        ScreenTapEffectManager screenTapEffectManager = GetScreenTapEffectManager();
        screenTapEffectManager.SetScreenTapEffectParent(this.transform);
        //操作者取得
        soundManager = GetSoundManager();
        // ＳＥ・ＶＯＩＣＥロード
        SoundConfig.SetCharID(AppConfig.CardCharID.MAX);
        // Only this voice is loaded, so PlayVoice works only for KARAOKE_MOVE.
        string[] seList_ = {
                SoundConfig.GetVoice(SoundConfig.VOICE_Type.KARAOKE_MOVE)
            };
        //読み込み
        DownLoadManager.self.SetResource(seList_, DownLoadManager.SIZE.MAX);
		DownLoadManager.self.LoadStart();
		while(!DownLoadManager.self.GetLoadEnd()) yield return null;
        //Dicに格納
        for (int i = 0; i < seList_.Length; i++) {
            // Stored under the same name used to request it, so PlayVoice can look it up with
            // GetVoice.
            AudioClip audio_ = DownLoadManager.self.GetAudioClip(seList_[i], DownLoadManager.SIZE.MAX);
            seDic_.Add(seList_[i], audio_);
        }
        GetComponentInChildren<PnlCalibration>().Init(soundManager);
        loadingDisp_flg = true;
        calibrationBtnObj.SetActive(false);
        // Every button stays hidden until the first list is built; LoadMusicListData then shows
        // the EASY one.
        for (int i = 0; i < btnDifficultyObj.Length; i++) { btnDifficultyObj[i].SetActive(false); }
        StartCoroutine("LoadMusicListData");
    }
    void OnDestroy() {
        self = null;
        soundManager = null;
        destroy();
    }
    void Update() {
        // Refreshed every frame so the label follows useDia as soon as a song is picked.
        lblUseDia.text = "消費    " + useDia;
    }

    /// <summary>
    /// 音楽一覧画面初期化
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadMusicListData() {
        float tweenDelay = 0;
        float waitTime = 0;
        PnlLoadingShort.self.LoadStart();
        for (int musicCnt = 0; musicCnt < listNum; musicCnt++) {
            // Sends each old banner a full window width to the left; on the first call listNum is
            // 0, so nothing moves and waitTime stays 0.
            Vector3 toPos = new Vector3(-pnlMusicList.GetWindowSize().x, musicList[musicCnt].transform.localPosition.y);
            musicList[musicCnt].GetComponent<TweenPosition>().from = musicList[musicCnt].transform.localPosition;
            musicList[musicCnt].GetComponent<TweenPosition>().delay = tweenDelay;
            TweenPosition.Begin(musicList[musicCnt], 0.2f, toPos);
            tweenDelay += 0.05f;
            // Adds 0.2 s per banner, which covers the staggered ends: with 4 banners the last one
            // finishes at 0.15 + 0.2 = 0.35 s, and the wait is 0.8 s.
            waitTime += 0.2f;
        }
        // Skipped on the first load, so only later calls change difficulty, by cycling to the next
        // button.
        if(!loadingDisp_flg) {
            btnDifficultyObj[diffcultyID].GetComponent<BoxCollider>().enabled = false;
            btnDifficultyObj[diffcultyID].GetComponent<TweenAlpha>().from = 1;
            TweenAlpha.Begin(btnDifficultyObj[diffcultyID], 0.2f, 0);
            // Cycles through the three difficulties: 2 becomes 3 and wraps to 0, so HARD goes to
            // EASY.
            diffcultyID++;
            if (diffcultyID == 3) diffcultyID = 0;
            btnDifficultyObj[diffcultyID].SetActive(true);
            btnDifficultyObj[diffcultyID].GetComponent<BoxCollider>().enabled = true;
            // Alpha is set to 0 before the fade so the new button does not flash at full opacity.
            btnDifficultyObj[diffcultyID].GetComponent<UISprite>().alpha = 0;
            btnDifficultyObj[diffcultyID].GetComponent<TweenAlpha>().from = 0;
            TweenAlpha.Begin(btnDifficultyObj[diffcultyID], 0.2f, 1);
            btnDifficultyObj[diffcultyID].GetComponent<UIButton>().defaultColor = new Color(1, 1, 1);
        }
        yield return new WaitForSeconds(waitTime);

        //終了確認
        if (musicList.Count != 0) {
            int musicCnt = musicList.Count;
            for (int i = 0; i < musicCnt; i++) {
                // Destroy takes effect later in the frame, so the banner is still usable here;
                // detaching it removes it from the grid before the new banners are laid out.
                Destroy(musicList[i]);
                musicList[i].transform.parent = null;
                musicList[i] = null;
            }
            musicList.Clear();
        }

        //JSON取得指示
        con = GetConnect().Post(ConnectConfig.ApiType.MUSICLIST, Connect.ResultType.JSON, true, false, CB_MUSICLIST_MANAGE);
        //終了待機
        while (con.isActive) {
            yield return null;
        }
        // On error the callback has already started loading the Error scene, so the coroutine just
        // stops.
        if (con.errorType != Connect.ErrorTypeID.None) { yield break; }
        //通信成功したらデータ取得
        listNum = int.Parse(jsonData["data"]["list_count"].ToString());
        //DL情報
        string[] asset_name = new string[listNum];
        Texture[] asset_texture = new Texture[listNum];

        //ジャケット画像（各曲リザルト用）
        for (int i = 0; i < listNum; i++) {
            asset_name[i] = jsonData["data"][i]["jacket_asset_name"].ToString();
        }
        //読み込み
        DownLoadManager.self.SetResource(asset_name, DownLoadManager.SIZE.M);
        //load
        DownLoadManager.self.LoadStart();
        //終了待機
        while (!DownLoadManager.self.GetLoadEnd()) { yield return null; }
        //読み込んだ物を取得
        asset_texture = DownLoadManager.self.GetTexture(asset_name, DownLoadManager.SIZE.M);

        //リズムゲームの曲
        demoBgm = new AudioClip[listNum];
        // asset_name is reused; the jacket names were consumed by the download above.
        for (int i = 0; i < listNum; i++) {
            asset_name[i] = jsonData["data"][i]["music_asset_name"].ToString();
        }
        //読み込み
        DownLoadManager.self.SetResource(asset_name, DownLoadManager.SIZE.S);
        //load
        DownLoadManager.self.LoadStart();
        //終了待機
        while (!DownLoadManager.self.GetLoadEnd()) { yield return null; }
        //読み込んだ物を取得
        demoBgm = DownLoadManager.self.GetAudioClip(asset_name, DownLoadManager.SIZE.S);

        //wgtMusicBannerの生成
        if (diffcultyID == 0) { diffcultyID_text = "EASY"; }
        else if (diffcultyID == 1) { diffcultyID_text = "NORMAL"; }
        else if (diffcultyID == 2) { diffcultyID_text = "HARD"; }

        tweenDelay = 0;
        waitTime = 0;

        for (int musicCnt = 0; musicCnt < listNum; musicCnt++) {
            var obj = Instantiate(musicBanner) as GameObject;
            obj.transform.parent = grdMusicList.transform;
            obj.transform.localScale = Vector3.one;

            // The banner receives the whole JSON plus its index and reads its own entry.
            obj.GetComponent<WgtMusicBanner>().Init(jsonData, musicCnt, asset_texture[musicCnt]);
            grdMusicList.AddChild(obj.transform);
            // Repositioning after each add gives every banner its final grid slot, which the next
            // loop reads as its target.
            grdMusicList.Reposition();

            musicList.Add(obj);
            obj = null;
        }
        for (int musicCnt = 0; musicCnt < listNum; musicCnt++) {
            // Moves each banner from its grid slot to the right window edge, then tweens it back,
            // 0.05 s after the previous one.
            Vector3 fromPos = new Vector3(pnlMusicList.GetWindowSize().x, musicList[musicCnt].transform.localPosition.y, musicList[musicCnt].transform.localPosition.z);
            Vector3 toPos = musicList[musicCnt].transform.localPosition;
            musicList[musicCnt].transform.localPosition = fromPos;
            musicList[musicCnt].GetComponent<TweenPosition>().from = musicList[musicCnt].transform.localPosition;
            musicList[musicCnt].GetComponent<TweenPosition>().delay = tweenDelay;
            TweenPosition.Begin(musicList[musicCnt], 0.2f, toPos);
            waitTime += 0.2f;
            tweenDelay += 0.05f;
        }
        // Moves the scroll view back to its start now that its content has changed.
        sclMusicList.ResetPosition();
        yield return new WaitForSeconds(waitTime);
        PnlLoadingShort.self.LoadEnd();
        if (loadingDisp_flg) {
            loadingDisp_flg = false;
            // If an ad is up it stays for 5 s before being hidden, then the full loading screen
            // closes.
            if (GetAdMob().GetAdDisp()) {
                yield return new WaitForSeconds(5.0f);
                GetAdMob().SetAdDisp(false);
            }
            PnlLoading.self.EndLoad();
            yield return new WaitForSeconds(0.2f); 
            calibrationBtnObj.SetActive(true);
            // Index 0 because diffcultyID has not changed yet on the first load.
            btnDifficultyObj[0].SetActive(true);
            PlayVoice(SoundConfig.VOICE_Type.KARAOKE_MOVE);
            m_PageBaseMenuControl.OpenTutorial(AppConfig.TUTORIAL_ID.MUSICLIST, null);
        }
        //ボタン可能ON
        BtnManager.self.SetUsedBtn(false);
    }

    /// <summary>
    /// 曲選択
    /// </summary>
    /// <returns></returns>
    IEnumerator SelectMusicInfo() {
        ConnectContainer con = null;
        //ライフ消費できるか判定
        int afterDia = GetPlayerData().diaNum - useDia;
        if ( 0 <= afterDia) {//足りていれば曲開始処理
            con = GetConnect().Post(ConnectConfig.ApiType.RHYTHMGAME_START, Connect.ResultType.JSON, true, false, CB_SELECT_MUSICBANNER_MANAGE);
            while(con.isActive) { yield return null; }
            if (con.errorType != Connect.ErrorTypeID.None) { yield break; }
                //通信成功した
            int response_code = int.Parse(goMusic_jsonData["response_code"].ToString());
            // Code 4 from the server leads to the same purchase dialog as a local shortage.
            if (response_code == 4) {
                DiaPurchaseDialog.self.OpenDiaPurchaseDialog();
                BtnManager.self.SetUsedBtn(false);
            }
            else {
                //読み込み処理
                GetSoundManager().BgmStop(0.0f);
                PnlLoading.self.StartLoad();
                LoadTransition.Load("RhythmGame", LoadTransition.FADE_TIME, Color.black);
            }
        }
        else {
            DiaPurchaseDialog.self.OpenDiaPurchaseDialog();
            BtnManager.self.SetUsedBtn(false);
        }

        yield return null;
    }

    public void ChangeDifficulty() {
        GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);
        BtnManager.self.SetUsedBtn(true);
        StartCoroutine("LoadMusicListData");
    }

    // 曲情報
    public void SelectMusicWindowSlideIn(int music_id, MusicListData musicListData, Color textColor) {
        //モード遷移
        musicListMode = AppConfig.MusicSelectMode.MUSIC_INFO;
        GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);
        // The SE plays at once; the window fills and slides in over the following frames.
        StartCoroutine(InitSelectMusicInfo(music_id, musicListData ,textColor));
    }
    IEnumerator InitSelectMusicInfo(int music_id, MusicListData musicListData , Color textColor) {
        //SelectMusicIDに押されたID格納
        selectMusicID = music_id;

        useDia = musicListData.use_life;
        lblMusicTitle.text = musicListData.title;
        lblMusicTitle.effectColor = textColor;
        lblDifficultyID.text = diffcultyID_text;
        lblDifficultyID.color = textColor;
        lblDifficultNum.text = "難易度 " + musicListData.difficulty_num.ToString();
        lblDifficultNum.color = textColor;

        //ジャケット画像
        PnlLoadingShort.self.LoadStart();
        // Loads the large version of the jacket; the list banners use size M.
        DownLoadManager.self.SetResource(musicListData.jacket_asset_name, DownLoadManager.SIZE.L);
        DownLoadManager.self.LoadStart();
        while (!DownLoadManager.self.GetLoadEnd()) { yield return null; }
        texJacketImage.mainTexture = DownLoadManager.self.GetTexture(musicListData.jacket_asset_name, DownLoadManager.SIZE.L);
        //難易度変更ボタン、キャリブレーションボタンアルファ、バックボタン
        btnDifficultyObj[diffcultyID].GetComponent<TweenAlpha>().from = 1;
        TweenAlpha.Begin(btnDifficultyObj[diffcultyID], 0.2f, 0);
        btnDifficultyObj[diffcultyID].GetComponent<BoxCollider>().enabled = false;
        calibrationBtnObj.GetComponent<TweenAlpha>().from = 1;
        TweenAlpha.Begin(calibrationBtnObj, 0.2f, 0);
        calibrationBtnObj.GetComponent<BoxCollider>().enabled = false;
        lblUseDia.color = textColor;
        lblAwardTitle[0].effectColor = textColor;
        lblAwardTitle[1].effectColor = textColor;
        // Picks the window frame that matches the difficulty text set by LoadMusicListData.
        if (diffcultyID_text == "EASY") { sprSelectMusicWindow.spriteName = "banner_easy_03"; }
        else if (diffcultyID_text == "NORMAL") { sprSelectMusicWindow.spriteName = "banner_normal_03"; }
        else if (diffcultyID_text == "HARD") { sprSelectMusicWindow.spriteName = "banner_hard_03"; }
        //楽曲一覧スライドアウト
        float tweenDelay = 0;
        // Same leftward, staggered slide-out as in LoadMusicListData; tweenDelay ends at 0.05 s
        // per banner and is reused below.
        for (int musicCnt = 0; musicCnt < listNum; musicCnt++) {
            Vector3 toPos = new Vector3(-pnlMusicList.GetWindowSize().x, musicList[musicCnt].transform.localPosition.y);
            musicList[musicCnt].GetComponent<TweenPosition>().from = musicList[musicCnt].transform.localPosition;
            musicList[musicCnt].GetComponent<TweenPosition>().delay = tweenDelay;
            TweenPosition.Begin(musicList[musicCnt], 0.2f, toPos);
            tweenDelay += 0.05f;
        }

        // 取得できるアイテムのデータ取得

        //取得できるアイテムの数（1、2、3、4・・・）
        int firstRewardNum = int.Parse(jsonData["data"][selectMusicID]["first_reward_item_count"].ToString());
        Texture[] firstItem_asset_texture = new Texture[firstRewardNum];

        //スコア順にソートするための役割・・・
        int[] target_score = new int[firstRewardNum];
        int[] index_score = new int[firstRewardNum];
        string[] asset_name = new string[firstRewardNum];
        List<int> target_scoreList = new List<int>();

        for (int i = 0; i < firstRewardNum; i++) {
            target_score[i] = int.Parse(jsonData["data"][selectMusicID]["first_reward_items"][i]["target_score"].ToString());
            // index_score is a copy that gets sorted; target_score keeps JSON order so
            // SortTargetScore can map each score back to its entry.
            index_score[i] = int.Parse(jsonData["data"][selectMusicID]["first_reward_items"][i]["target_score"].ToString());
        }

        //スコア順にソートしている
        System.Array.Sort(index_score);

        //スコア順に項目名を格納してくれるメソッド単品
        target_scoreList = SortTargetScore(target_score, index_score);

        //AwardLevelを格納するとと（バグ予防）
        int AwardLevel_id = 0;

        //どんなアイテムか 小さいアイテムの名前
        for (int i = 0; i < firstRewardNum; i++) {
            // Names are gathered in that order so the downloaded textures line up with the ranked
            // rows.
            asset_name[i] = jsonData["data"][selectMusicID]["first_reward_items"][target_scoreList[i]]["item_asset_name"].ToString();
        }
        //生データ変換する単品を読み込む。
        DownLoadManager.self.SetResource(asset_name, DownLoadManager.SIZE.S);
        //読み込む
        DownLoadManager.self.LoadStart();
        while (!DownLoadManager.self.GetLoadEnd()) { yield return null; }
        //読み込んだ物を取得
        firstItem_asset_texture = DownLoadManager.self.GetTexture(asset_name, DownLoadManager.SIZE.S);

        //取得できるアイテムの数（1、2、3、4・・・）
        int normalRewardNum = int.Parse(jsonData["data"][selectMusicID]["normal_reward_item_count"].ToString());
        Texture[] normalItem_asset_texture = new Texture[normalRewardNum];

        //ソートのため・・・
        target_score = new int[normalRewardNum];
        index_score = new int[normalRewardNum];
        asset_name = new string[normalRewardNum];
        List<int> normalItemtarget_scoreList = new List<int>();

        for (int i = 0; i < normalRewardNum; i++) {
            target_score[i] = int.Parse(jsonData["data"][selectMusicID]["normal_reward_items"][i]["target_score"].ToString());
            index_score[i] = int.Parse(jsonData["data"][selectMusicID]["normal_reward_items"][i]["target_score"].ToString());
        }

        //スコア順にソート
        System.Array.Sort(index_score);

        //スコア順に項目名を格納してくれるメソッド単品
        normalItemtarget_scoreList = SortTargetScore(target_score, index_score);

        //あらわす画像を格納した。
        asset_name = new string[normalRewardNum];

        for (int i = 0; i < normalRewardNum; i++) {
            // normalItemtarget_scoreList gives the JSON index of the normal reward at each rank.
            asset_name[i] = jsonData["data"][selectMusicID]["normal_reward_items"][normalItemtarget_scoreList[i]]["item_asset_name"].ToString();
        }
        //生データ変換する単品を読み込む。
        DownLoadManager.self.SetResource(asset_name, DownLoadManager.SIZE.S);
        //読み込む
        DownLoadManager.self.LoadStart();
        while (!DownLoadManager.self.GetLoadEnd()) { yield return null; }
        //読み込んだ物を取得
        normalItem_asset_texture = DownLoadManager.self.GetTexture(asset_name, DownLoadManager.SIZE.S);

        //取得できる報酬アイテム詳細画面の生成
        for (int i = 0; i < firstRewardNum; i++) {

            //報酬アイテム情報の表示
            //画像
            Texture[] texItemAward = new Texture[2];
            texItemAward[0] = firstItem_asset_texture[i];
            texItemAward[1] = normalItem_asset_texture[i];
            //アイテム名
            string[] firstItemName_text = new string[2];
            firstItemName_text[0] = jsonData["data"][selectMusicID]["first_reward_items"][target_scoreList[i]]["item_name"].ToString();
            firstItemName_text[1] = jsonData["data"][selectMusicID]["normal_reward_items"][normalItemtarget_scoreList[i]]["item_name"].ToString();
            //アイテム数
            string[] firstItemNum_text = new string[2];
            firstItemNum_text[0] = "×" + jsonData["data"][selectMusicID]["first_reward_items"][target_scoreList[i]]["item_num"].ToString();
            firstItemNum_text[1] = "×" + jsonData["data"][selectMusicID]["normal_reward_items"][normalItemtarget_scoreList[i]]["item_num"].ToString();

            // Read from the first reward only and passed to the row with its rank.
            int itemGet_id = int.Parse(jsonData["data"][selectMusicID]["first_reward_items"][target_scoreList[i]]["item_get"].ToString());
            wgtFirstRewardItemObj[i].GetComponent<WgtRewardItemInfo>().Init(texItemAward, firstItemName_text, firstItemNum_text, AwardLevel_id, itemGet_id,textColor);
            // Rank 0 is the highest target score.
            ++AwardLevel_id;
        }
        //次曲からくるときに前の曲が入って読み込む際バグがあるため
        for (int i = 0; i < target_scoreList.Count; i++) { target_scoreList.Remove(0); }
        //曲詳細画面へのスライドイン開始。
        wgtSelectMusicObj.GetComponent<TweenPosition>().from = wgtSelectMusicObj.transform.localPosition;
        // Waits for the staggered banner delay, e.g. 6 banners give 0.3 s, so the window moves in
        // after the last banner has started leaving.
        wgtSelectMusicObj.GetComponent<TweenPosition>().delay = tweenDelay;
        TweenPosition.Begin(wgtSelectMusicObj, 0.2f, Vector3.zero);
        yield return new WaitForSeconds(0.2f);

        //バックボタンアルファ
        backBtnObj.SetActive(true);
        backBtnObj.GetComponent<UISprite>().alpha = 0;
        backBtnObj.GetComponent<TweenAlpha>().from = 0;
        TweenAlpha.Begin(backBtnObj, 0.2f, 1);
        // Snaps the back button to its tween's start point so it slides in from the same place
        // each time.
        backBtnObj.transform.localPosition = backBtnObj.GetComponent<TweenPosition>().from;
        Vector3 toPos1 = backBtnObj.GetComponent<TweenPosition>().to;
        TweenPosition.Begin(backBtnObj, 0.2f, toPos1);
        backBtnObj.GetComponent<UIButton>().defaultColor = new Color(1, 1, 1);
        backBtnObj.GetComponent<BoxCollider>().enabled = true;
        PnlLoadingShort.self.LoadEnd();

        //ボタン可能ON
        BtnManager.self.SetUsedBtn(false);
    }

    /// <summary>
    /// Returns JSON indices ordered by target score, highest first, by finding each sorted score in
    /// the unsorted array. Example: {100, 300, 200} sorts to {100, 200, 300}; 300 is at index 1,
    /// 200 at 2 and 100 at 0, giving [1, 2, 0]. Equal scores both match the first occurrence, so
    /// {50, 50} gives [0, 0].
    /// </summary>
    List<int> SortTargetScore(int[] target_score, int[] index_score) {
        int cnt = 0;
        List<int> tmp = new List<int>();
        for (int i = index_score.Length - 1; 0 <= i; i--) {
            for (int j = 0; j < index_score.Length; j++) {
                if (target_score[j] == index_score[i]) { break; }
                cnt++;
            }
            tmp.Add(cnt);
            cnt = 0;
        }
        return tmp;
    }

    /// <summary>
    /// 曲選択画面遷移
    /// </summary>
    public void OnClickGameStart() {
        // The flag blocks other buttons until SelectMusicInfo clears it or the scene changes.
        if (BtnManager.self.GetUsedBtn()) { return; }
        BtnManager.self.SetUsedBtn(true);
        GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);
        StartCoroutine("SelectMusicInfo");
    }

    /// <summary>
    /// もどるぼたん
    /// </summary>
    public void OnClickBackButton() {
        if (BtnManager.self.GetUsedBtn()) return;
        // The alpha tween stays enabled while it plays, so a press during the fade is ignored.
        if (backBtnObj.GetComponent<TweenAlpha>().enabled == true) return;
        GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL);
        // 楽曲画面遷移
        musicListMode = AppConfig.MusicSelectMode.SELECT_LIST;
        BtnManager.self.SetUsedBtn(true);
        // Shows the current difficulty button again and slides it from its tween start to its
        // tween end.
        btnDifficultyObj[diffcultyID].SetActive(true);
        btnDifficultyObj[diffcultyID].GetComponent<TweenAlpha>().from = 0;
        TweenAlpha.Begin(btnDifficultyObj[diffcultyID], 0.2f, 1);
        btnDifficultyObj[diffcultyID].transform.localPosition = btnDifficultyObj[diffcultyID].GetComponent<TweenPosition>().from;
        Vector3 toPos = btnDifficultyObj[diffcultyID].GetComponent<TweenPosition>().to;
        TweenPosition.Begin(btnDifficultyObj[diffcultyID], 0.2f, toPos);
        btnDifficultyObj[diffcultyID].GetComponent<BoxCollider>().enabled = true;
        calibrationBtnObj.GetComponent<TweenAlpha>().from = 0;
        TweenAlpha.Begin(calibrationBtnObj, 0.2f, 1);
        calibrationBtnObj.transform.localPosition = calibrationBtnObj.GetComponent<TweenPosition>().from;
        toPos = calibrationBtnObj.GetComponent<TweenPosition>().to;
        TweenPosition.Begin(calibrationBtnObj, 0.2f, toPos);
        calibrationBtnObj.GetComponent<BoxCollider>().enabled = true;
        backBtnObj.GetComponent<TweenAlpha>().from = 1;
        TweenAlpha.Begin(backBtnObj, 0.2f, 0);
        backBtnObj.GetComponent<BoxCollider>().enabled = false;
        // 曲情報情報スライドアウト
        toPos = new Vector3(pnlMusicList.GetWindowSize().x, 0);
        wgtSelectMusicObj.GetComponent<TweenPosition>().from = wgtSelectMusicObj.transform.localPosition;
        wgtSelectMusicObj.GetComponent<TweenPosition>().delay = 0;
        TweenPosition.Begin(wgtSelectMusicObj, 0.2f, toPos);

        //楽曲一覧スライドイン
        float tweenDelay = 0;
        for (int musicCnt = 0; musicCnt < listNum; musicCnt++) {
            // Brings banners back to the list widget's x and keeps each banner's own y.
            toPos = new Vector3(wgtMusicListObj.transform.localPosition.x, musicList[musicCnt].transform.localPosition.y);
            musicList[musicCnt].GetComponent<TweenPosition>().from = musicList[musicCnt].transform.localPosition;
            musicList[musicCnt].GetComponent<TweenPosition>().delay = tweenDelay;
            TweenPosition.Begin(musicList[musicCnt], 0.2f, toPos);
            tweenDelay += 0.05f;
        }
        //ボタンON
        BtnManager.self.SetUsedBtn(false);
    }
  /// <summary>
  /// 難易度変更
  /// </summary>
    public void OnClickChangeDiffculty() {
        if (BtnManager.self.GetUsedBtn()) { return; }
        BtnManager.self.SetUsedBtn(true);
        // ChangeDifficulty sets the flag again before it starts the reload.
        ChangeDifficulty();
    }

    /// <summary>
    /// キャリブレーション
    /// </summary>
    public void OnClickCalibrationButton() {
        // Does not set the button flag; it only opens the dialog, scaling it up from zero.
        if (BtnManager.self.GetUsedBtn()) { return; }
        //キャリブレーション
        calibrationDialogObj.SetActive(true);
        calibrationDialogObj.transform.localScale = Vector3.zero;
        TweenScale.Begin(calibrationDialogObj, 0.2f, Vector3.one);
    }

    public void OnFinishedTweenBackBtn() {
        // Runs after both fades; only the fade-out leaves alpha at 0, so the button is deactivated
        // only after it has been hidden.
        if (backBtnObj.GetComponent<UISprite>().alpha == 0) {
            backBtnObj.SetActive(false);
        }
    }

    public void OnFinishedTweenMusicInfo() {
        // Plays the selected song's preview while the detail window is open, and the common BGM
        // otherwise.
        if (musicListMode == AppConfig.MusicSelectMode.MUSIC_INFO)
            GetSoundManager().PlayBGM(demoBgm[selectMusicID], -1f, 1f, 0f);
        else
            GetSoundManager().PlayBGM(SoundManager.SE.BGM_COMMON, -1f, 1f, 0.5f);
    }

    /// <summary>
    /// 音声再生
    /// </summary>
    public void PlayVoice(SoundConfig.VOICE_Type voice_) {
        GetSoundManager().VoiceStop(0);
        // Looks up only clips stored in Start; any other voice type throws KeyNotFoundException.
        GetSoundManager().PlayVoice(seDic_[SoundConfig.GetVoice(voice_)], -1, 1, 2.5f);
    }

    public void CB_MUSICLIST_MANAGE(ConnectStatus stat, ref ConnectContainer container) {
        switch (stat) {
            case ConnectStatus.INIT:
                // Reads diffcultyID when the request is built, after LoadMusicListData has cycled
                // it.
                container.post.Add("difficulty", diffcultyID.ToString());
                break;
            case ConnectStatus.VALIDATE:
                //管理外では特に使用しない
                break;
            case ConnectStatus.FINISH:
                string responseText = container.www.text;
                // Replaces jsonData with the new list, which is then read by LoadMusicListData
                // once the connection ends.
                jsonData = LitJson.JsonMapper.ToObject(responseText);
                UpdateUserStatus(jsonData);
                break;
            case ConnectStatus.ERROR:
                // Loads the Error scene; LoadMusicListData sees errorType and stops.
                LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white);
                break;
        }
    }
    public void CB_SELECT_MUSICBANNER_MANAGE(ConnectStatus stat, ref ConnectContainer container) {
        switch (stat) {
            case ConnectStatus.INIT:
                // Requires the list JSON loaded by the last list request and a selectMusicID that
                // indexes it.
                string mid = jsonData["data"][selectMusicID]["music_series_id"].ToString();
                container.post.Add("mid", mid);
                break;
            case ConnectStatus.VALIDATE:
                //管理外では特に使用しない
                break;
            case ConnectStatus.FINISH:
                string responseText = container.www.text;
                // Stored for SelectMusicInfo, which reads response_code after the connection ends.
                goMusic_jsonData = LitJson.JsonMapper.ToObject(responseText);
                UpdateUserStatus(goMusic_jsonData);
                break;
            case ConnectStatus.ERROR:
                LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white);
                break;
        }
    }
}
