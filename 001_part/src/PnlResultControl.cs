/*
 * Drives the rhythm game result screen. Start asks the server for an ad code, downloads the sound
 * effects, voices and reward images it needs, fills in the labels, queues one dialog per flagged
 * reward and hands the data to WgtLevelPage before starting StartScore. StartScore reveals the
 * scoreObj entries on a fixed timetable and then starts ScoreCountUp and HighScoreCountUp, which
 * run side by side; the Next button appears when the high score count finishes. Both server
 * callbacks write the shared jsonData field, which the waiting coroutine reads once its request is
 * no longer active. seDic_ must be filled before any PlaySE or PlayVoice call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// リズムゲームリザルト画面
/// </summary>
public class PnlResultControl : PageBaseControl
{
    /// <summary>
    /// Snapshot taken from RhythmGameResultData in Start; the count-up coroutines, tween callbacks
    /// and retry flow all read it, so they rely on Start having assigned it first.
    /// </summary>
    ResultData resultData = null; //リザルトデータ

    [SerializeField]
    private UILabel lblTitle; //楽曲タイトル
    [SerializeField]
    private UILabel lblDifficultyId;//楽曲レベル
    [SerializeField]
    private UILabel lblPerfectNum; //Perfect数
    [SerializeField]
    private UILabel lblGoodNum; //Good数
    [SerializeField]
    private UILabel lblMissNum; //Miss数
    [SerializeField]
    private UILabel lblComboNum; //最大コンボ数

    /// <summary>
    /// Indexes 0 to 6 are revealed in order by StartScore and all hidden by OnClickNextBtn; 5 and 6
    /// must carry a WgtScore (score and high score), and 4 a child TweenPosition whose duration
    /// sets a wait.
    /// </summary>
    [SerializeField]
    GameObject[] scoreObj = new GameObject[7];

    [SerializeField]
    UISprite sprBanner; //楽曲ランクバナー
    [SerializeField]
    GameObject sprBannerCharaObj;
    [SerializeField]
    GameObject BtnNext;

    [SerializeField]
    UISprite sprNewRecord; //ハイスコア表示
    [SerializeField]
    GameObject newRecordEffect;//ハイスコア表示時のエフェクト
    [SerializeField]
    GameObject newRecordBright;//ハイスコア表示時の光

    [SerializeField]
    UISprite sprComboStatus; //コンボステータス表示
    /// <summary>
    /// Index 0 is the perfect-combo fireworks and index 1 the full-combo fireworks, matching the
    /// branches in the combo tween callbacks.
    /// </summary>
    [SerializeField]
    GameObject[] comboStatusEffect = new GameObject[2]; //コンボステータス表示時のエフェクト
    [SerializeField]
    GameObject comboStatusBright; //コンボステータス時の光
    /// <summary>
    /// Index 0 is used for a perfect combo and index 1 for a full combo.
    /// </summary>
    [SerializeField]
    Texture2D[] texComboStatus_BrightShadowPattern = new Texture2D[2];
    [SerializeField]
    UITexture texComboStatusBrightShadow;//コンボ光

    FooterControl footer = null;

    /// <summary>
    /// Displayed counters, raised from 0 toward resultData.score and resultData.highScore by the
    /// count-up coroutines.
    /// </summary>
    int score = 0;
    int highScore = 0;

    /// <summary>
    /// Copied from resultData.chara_id; selects which character's voice ids are requested and
    /// looked up.
    /// </summary>
    int charaID;

    /// <summary>
    /// Maps each id in seList_ to its downloaded clip; PlaySE and PlayVoice use the indexer
    /// directly, so a sound not listed in seList_ throws KeyNotFoundException.
    /// </summary>
    Dictionary<string, AudioClip> seDic_ = new Dictionary<string, AudioClip>() ;
    string[] seList_; //各シーンで使用するSEリスト

    /// <summary>
    /// Last parsed server response, written by whichever callback finished most recently and read
    /// by the coroutine that issued that request.
    /// </summary>
    JsonData jsonData;

    /// <summary>
    /// Stays empty unless the ad request returns data.ad_code; an empty value skips the
    /// interstitial in GotoMusicSelect.
    /// </summary>
    string unit = string.Empty;    //広告表示ID

    public override void Awake()
    {
        base.Awake();
    }

    void OnDestroy()
    {
        resultData = null;
        destroy();
    }

    IEnumerator Start()
    {
        // The ad settings request runs first; CB_RESULT_ADMOB_MANAGE parses the reply into
        // jsonData while this loop waits for the container to go inactive.
        ConnectContainer con = GetConnect().Post(ConnectConfig.ApiType.ADMOB, Connect.ResultType.JSON, true, false, CB_RESULT_ADMOB_MANAGE);
        
        while (con.isActive)
            yield return null;

        // On error the callback has already started loading the Error scene, so the rest of setup
        // is abandoned.
        if (Connect.ErrorTypeID.None != con.errorType)
            yield break;

        // The key is checked before reading, so a reply without ad_code leaves unit empty.
        if (((IDictionary)jsonData["data"]).Contains("ad_code") && jsonData["data"]["ad_code"] != null)
            unit = jsonData["data"]["ad_code"].ToString();

        ScreenTapEffectManager stem = GetScreenTapEffectManager();
        stem.SetScreenTapEffectParent(transform);
        
        #region 初期化処理
        // The new instance is replaced straight away by the stored snapshot.
        resultData = new ResultData();

        //リザルトデータ取得
        resultData = RhythmGameResultData.self.GetResultData();

        //キャラID
        charaID = resultData.chara_id;

        SoundConfig.SetCharID(AppConfig.CardCharID.MAX, false);
        // Every sound played later on this screen must appear here: the count-up SE, the level
        // gauge SEs and the character's combo and rank voices, resolved with charaID.
        seList_ = new string[] { 
                                SoundConfig.SE_ID[SoundConfig.SE_Type.SCORE_COUNT_UP],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_S_1],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_A_1],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_A_2],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_A_3],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_B_1],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_B_2],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_B_3],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_B_4],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_B_5],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_B_6],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_1],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_2],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_3],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_4],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_5],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_6],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_7],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_8],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_9],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_GAGE_UP_C_10],
                                SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_DISPLAY],
                                SoundConfig.GetVoice(SoundConfig.VOICE_Type.RESULT_MAXCOMBO, charaID),
                                SoundConfig.GetVoice(SoundConfig.VOICE_Type.RESULT_RANK_S, charaID),
                                SoundConfig.GetVoice(SoundConfig.VOICE_Type.RESULT_RANK_A, charaID),
                                SoundConfig.GetVoice(SoundConfig.VOICE_Type.RESULT_RANK_B, charaID), 
                                SoundConfig.GetVoice(SoundConfig.VOICE_Type.RESULT_RANK_C, charaID)};

        // Each download batch goes through DownLoadManager in the same order: set the list, start,
        // then poll GetLoadEnd every frame before reading the results.
        DownLoadManager.self.SetResource(seList_, DownLoadManager.SIZE.MAX);
        DownLoadManager.self.LoadStart();
        while (!DownLoadManager.self.GetLoadEnd())
            yield return null;

        {
            for (int i = 0; i < seList_.Length; i++)
            {
                AudioClip audio_ = DownLoadManager.self.GetAudioClip(seList_[i], DownLoadManager.SIZE.MAX);                
                // Dictionary.Add throws if two entries in seList_ resolve to the same id.
                seDic_.Add(seList_[i], audio_);
            }
        }

        //タイトル名セット
        lblTitle.text = resultData.musicTitle;

        //ノーツ数セット
        {
            // Stays 0 when difficultyId is not 0, 1 or 2, which gives a black outline and leaves
            // the banner and label as they were.
            uint backGroundColor = 0x0;
            string score = resultData.perfectNum.ToString();
            string colorCode = "[e2aa00]"; 
            lblPerfectNum.text = SetTapScore(score, colorCode);

            score = resultData.goodNum.ToString();
            colorCode = "[00bd1b]";
            lblGoodNum.text = SetTapScore(score, colorCode);

            score = resultData.missNum.ToString();
            colorCode = "[0082be]";
            lblMissNum.text = SetTapScore(score, colorCode);

            score = resultData.comboNum.ToString();
            colorCode = "[ff3366]";
            lblComboNum.text = SetTapScore(score, colorCode);

            //楽曲ランク
            if (resultData.difficultyId == 0)
            {
                backGroundColor = 0x564c0b;
                sprBanner.spriteName = "banner_easy";
                lblDifficultyId.text = "EASY";
            }
            else if (resultData.difficultyId == 1)
            {
                backGroundColor = 0x194c09;
                sprBanner.spriteName = "banner_normal";
                lblDifficultyId.text = "NORMAL";
            }
            else if (resultData.difficultyId == 2)
            {
                backGroundColor = 0x340d4d;
                sprBanner.spriteName = "banner_hard";
                lblDifficultyId.text = "HARD";
            }

            float colorRatio = 1.0f / 255.0f;
            // Splits the 0xRRGGBB value into channels scaled to 0..1; for 0x564c0b that is 86/255,
            // 76/255 and 11/255 with full alpha.
            Color textColor = new Color(colorRatio * ((backGroundColor >> 16) & 0xFF), colorRatio * ((backGroundColor >> 8) & 0xFF), colorRatio * (backGroundColor & 0xFF), 1.0f);
            //楽曲ランクの色
            lblTitle.effectColor = textColor;
            lblDifficultyId.effectColor = textColor;
        }
        #endregion

        #region 報酬取得ダイアログ
        // First-time and level rewards are ordered by target score; perfect and full combo rewards
        // are shown in array order. Each flagged item queues one CommonDialog.
        int item_num = resultData.first_ItemData.Length;
        List<int> target_scoreList = new List<int>();

        //初回報酬
        {
            int[] target_score = new int[item_num];
            //プレイ完了したレベル分の報酬を表示させる
            for (int i = 0; i < item_num; i++)
            {
                target_score[i] = resultData.first_ItemData[i].targetScore; //スコア
            }

            // For each item y, counts how many items have a strictly higher target score, so equal
            // scores get the same count. Scores {100, 200, 300, 400} give counts {3, 2, 1, 0}.
            int level_score_cnt = 0;
            for (int y = 0; y < item_num; y++)
            {
                for (int i = 0; i < item_num; i++)
                {
                    if (target_score[y] < target_score[i])
                        level_score_cnt++;
                }
                target_scoreList.Add(level_score_cnt);
                level_score_cnt = 0;
            }

            for (int i = 0; i < resultData.first_ItemData.Length; i++)
            {
                // Position i selects the item whose index equals the count stored for item i. With
                // ascending scores {100, 200, 300, 400}, i = 0 picks index 3, the 400 item, and
                // labels it LEVEL:S.
                if (resultData.first_ItemData[target_scoreList[i]].getFlag == 1)
                {
                    string dialogText = string.Empty;

                    dialogText += "初回報酬\n";
                    // Only positions 0 to 3 get a level label; any further item shows the reward
                    // name and count without one.
                    if (i == 0)
                        dialogText += "LEVEL:S\n";
                    else if (i == 1)
                        dialogText += "LEVEL:A\n";
                    else if (i == 2)
                        dialogText += "LEVEL:B\n";
                    else if (i == 3)
                        dialogText += "LEVEL:C\n";

                    //報酬
                    dialogText += resultData.first_ItemData[target_scoreList[i]].name + "x";
                    dialogText += resultData.first_ItemData[target_scoreList[i]].num;
                    //報酬画像アセット名
                    string asset_firstItem_name = resultData.first_ItemData[target_scoreList[i]].assetName;

                    // Each call queues a separate get-item dialog with this text and the reward
                    // image asset.
                    CommonDialog.self.CreateGetItem(dialogText, asset_firstItem_name);
                }
            }
        }

        //通常報酬
        {
            item_num = resultData.normal_ItemData.Length;

            int[] target_score = new int[item_num];
            //プレイ完了したレベル分の報酬を表示させる
            for (int i = 0; i < item_num; i++)
            {
                target_score[i] = resultData.normal_ItemData[i].targetScore; //スコア
            }

            int level_score_cnt = 0;
            // The list is rebuilt for level rewards; after this block it holds the counts for
            // normal_ItemData, and that is what WgtLevelPage.Init receives.
            target_scoreList.Clear();
            target_scoreList = new List<int>();
            for (int y = 0; y < item_num; y++)
            {
                for (int i = 0; i < item_num; i++)
                {
                    if (target_score[y] < target_score[i])
                        level_score_cnt++;
                }
                target_scoreList.Add(level_score_cnt);
                level_score_cnt = 0;
            }

            for (int i = 0; i < resultData.normal_ItemData.Length; i++)
            {
                // Uses the same index selection as the first-time rewards, applied to
                // normal_ItemData.
                if (resultData.normal_ItemData[target_scoreList[i]].getFlag == 1)
                {
                    string dialogText = "レベル報酬\n";
                    if (i == 0)
                        dialogText += "LEVEL:S\n";
                    else if (i == 1)
                        dialogText += "LEVEL:A\n";
                    else if (i == 2)
                        dialogText += "LEVEL:B\n";
                    else if (i == 3)
                        dialogText += "LEVEL:C\n";

                    //報酬
                    dialogText += resultData.normal_ItemData[target_scoreList[i]].name + "x";
                    dialogText += resultData.normal_ItemData[target_scoreList[i]].num;
                    //報酬画像アセット名
                    string asset_normalItem_name = resultData.normal_ItemData[target_scoreList[i]].assetName;

                    CommonDialog.self.CreateGetItem(dialogText, asset_normalItem_name);
                }
            }
        }

        //パーフェクトコンボ報酬
        for (int i = 0; i < resultData.perfect_ItemData.Length; i++)
        {
            // Perfect combo rewards are not reordered; every item with getFlag 1 queues a dialog.
            if (resultData.perfect_ItemData[i].getFlag == 1)
            {
                string dialogText = "パーフェクトコンボボーナス\n";
                //報酬
                dialogText += resultData.perfect_ItemData[i].name + "x";
                dialogText += resultData.perfect_ItemData[i].num;
                //報酬画像アセット名
                string asset_perfectItem_name = resultData.perfect_ItemData[i].assetName;

                CommonDialog.self.CreateGetItem(dialogText, asset_perfectItem_name);
            }
        }

        //フルコンボ報酬
        for (int i = 0; i < resultData.combo_ItemData.Length; i++)
        {
            // Full combo rewards follow the same rule as the perfect combo rewards.
            if (resultData.combo_ItemData[i].getFlag == 1)
            {
                string dialogText = "フルコンボボーナス\n";
                //報酬
                dialogText += resultData.combo_ItemData[i].name + "x";
                dialogText += resultData.combo_ItemData[i].num;
                //報酬画像アセット名
                string asset_fullItem_name = resultData.combo_ItemData[i].assetName;

                CommonDialog.self.CreateGetItem(dialogText, asset_fullItem_name);
            }
        }

        #endregion

        #region トランジション終了処理

        // Replaced by the GetTexture result below, which is built from the level reward asset
        // names.
        UnityEngine.Texture[] asset_texture = new Texture[resultData.first_ItemData.Length];
        string[] asset_name = new string[resultData.normal_ItemData.Length];

        for (int i = 0; i < resultData.normal_ItemData.Length; i++)
        {
            //報酬画像アセット名
            asset_name[i] = resultData.normal_ItemData[i].assetName;
        }

        // Level reward images are fetched at size S, one per normal_ItemData entry in array order.
        DownLoadManager.self.SetResource(asset_name, DownLoadManager.SIZE.S);
        DownLoadManager.self.LoadStart();
        while (!DownLoadManager.self.GetLoadEnd())
            yield return null;
        asset_texture = DownLoadManager.self.GetTexture(asset_name, DownLoadManager.SIZE.S);

        //キャラ3Dテクスチャ
        string assetChar_ = ("r_" + charaID.ToString() + "_1");

        // The character texture name is built as r_<charaID>_1, for example r_3_1 for charaID 3,
        // and loaded at MAX size with 0 passed as the third argument, as in the GetTexture call.
        DownLoadManager.self.SetResource(assetChar_, DownLoadManager.SIZE.MAX, 0);
        DownLoadManager.self.LoadStart();
        while (!DownLoadManager.self.GetLoadEnd())
            yield return null;
        Texture asset_charaTex = DownLoadManager.self.GetTexture(assetChar_, DownLoadManager.SIZE.MAX, 0);

        //レベルゲージテクスチャ取得
        SoundManager sm = GetSoundManager();
        // WgtLevelPage receives the result data, sound manager, loaded clips, level reward
        // ordering counts, character texture and reward textures.
        WgtLevelPage.self.Init(resultData, sm, seDic_, target_scoreList, asset_charaTex, asset_texture);

        footer = m_PageBaseMenuControl.GetFooter();

        // The loading overlay closes only after every download has finished and the page is set
        // up.
        PnlLoading.self.EndLoad();

        // The score reveal starts only after seDic_ is filled, because it plays voices and SEs
        // from it.
        StartCoroutine("StartScore");
        #endregion

        yield break;
    }

    /// <summary>
    /// Pads counts shorter than three digits to three with grey zeros and colors the digits with
    /// colorCode, using NGUI [rrggbb]...[-] markup; counts of three or more digits are only
    /// colored. Example: 42 with "[00bd1b]" gives "[6f6f6f]0[-][00bd1b]42[-]".
    /// </summary>
    string SetTapScore(string score, string colorCode)
    {
        string score_string = "[6f6f6f]";
        if (score.Length < 3)
        {
            if (score.Length == 2)
                score_string += "0[-]";
            else if (score.Length == 1)
                score_string += "00[-]";

            score_string += colorCode;
            score_string += score;
            score_string += "[-]";
        }
        else
            score_string = colorCode + score + "[-]";
        return score_string;
    }

    /// <summary>
    /// Fixed timetable: after 1.5 s the result header appears; 0.2 s later the difficulty, ad and
    /// slot banners; 0.6 s later the score banner, followed by a wait for its tween.
    /// </summary>
    IEnumerator StartScore()
    {
        float waitTime = 0.0f;
        yield return new WaitForSeconds(1.5f);

        scoreObj[0].SetActive(true);//リザルト表示

        yield return new WaitForSeconds(0.2f);
        scoreObj[1].SetActive(true);//難易度バナー
        scoreObj[2].SetActive(true);//広告
        scoreObj[3].SetActive(true);//スロットバナー

        yield return new WaitForSeconds(0.6f);
        scoreObj[4].SetActive(true);//スコアバナー
        // Waiting for the score banner's tween means the combo status appears only after the
        // banner has settled.
        waitTime = scoreObj[4].GetComponentInChildren<TweenPosition>().duration;
        yield return new WaitForSeconds(waitTime);

        //コンボステータス表示
        if (resultData.perfect_Combo)
        {
            // Perfect combo takes precedence over full combo; with neither, no status sprite is
            // shown and the extra 0.45 s wait is skipped.
            sprComboStatus.gameObject.SetActive(true);
            texComboStatusBrightShadow.mainTexture = texComboStatus_BrightShadowPattern[0];
            sprComboStatus.spriteName = "perfect";
            PlayVoice(SoundConfig.VOICE_Type.RESULT_MAXCOMBO);
            yield return new WaitForSeconds(0.45f);
        }
        else if (resultData.full_Combo)
        {
            sprComboStatus.gameObject.SetActive(true);
            texComboStatusBrightShadow.mainTexture = texComboStatus_BrightShadowPattern[1];
            sprComboStatus.spriteName = "full";
            PlayVoice(SoundConfig.VOICE_Type.RESULT_MAXCOMBO);
            yield return new WaitForSeconds(0.45f);
        }
        
        scoreObj[5].SetActive(true);
        yield return new WaitForSeconds(0.09f);
        scoreObj[6].SetActive(true);
        yield return new WaitForSeconds(0.4f);

        // Both counters run at the same time; only HighScoreCountUp enables the Next button.
        StartCoroutine("ScoreCountUp");
        StartCoroutine("HighScoreCountUp");
    }

    /// <summary>
    /// スコアカウントアップ
    /// </summary>
    /// <returns></returns>
    IEnumerator ScoreCountUp()
    {
        // The step is 1% of the final score, at least 1, added once per frame. For 12345 the step
        // is 123, so the loop runs 101 frames and overshoots to 12423 before being clamped; a
        // score of 0 skips the loop.
        int addVol = Mathf.Max(1, resultData.score / 100);

        int soundIntervalCnt = 0;

        while (score < resultData.score)
        {
            score += addVol;
            scoreObj[5].GetComponent<WgtScore>().SetResultScore(score);

            // The check comes before the increment, so the first SE plays on the sixth frame and
            // then on every fifth frame after that.
            if (soundIntervalCnt == 5)
            {
                soundIntervalCnt = 0;
                PlaySE(SoundConfig.SE_Type.SCORE_COUNT_UP);
            }
            soundIntervalCnt++;
            yield return null;
        }

        // Clamps the overshoot from the last step so the exact score is shown.
        score = resultData.score;
        scoreObj[5].GetComponent<WgtScore>().SetResultScore(score);

        // New record is shown only when the stored high score equals this play's score and is
        // non-zero.
        if (resultData.highScore == resultData.score && resultData.score != 0)
        {
            sprNewRecord.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// ハイスコアカウントアップ
    /// </summary>
    /// <returns></returns>
    IEnumerator HighScoreCountUp()
    {
        // Uses the same 1% per-frame step as ScoreCountUp but plays no sound; a high score of 0
        // skips the loop.
        int addVol = Mathf.Max(1, resultData.highScore / 100);

        int soundIntervalCnt = 0;
        while (highScore < resultData.highScore)
        {
            highScore += addVol;
            scoreObj[6].GetComponent<WgtScore>().SetResultScore(highScore);

            soundIntervalCnt++;
            yield return null;
        }
        highScore = resultData.highScore;
        scoreObj[6].GetComponent<WgtScore>().SetResultScore(highScore);
        // Next becomes available only after the high score count ends.
        BtnNext.SetActive(true);
    }


    /// <summary>
    /// 楽曲選択画面へ
    /// </summary>
    public void GotoMusicSelect()
    {
        //サウンド
        GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL, 1, false);
        // The interstitial is shown only when Start received an ad code.
        if ( 0 < unit.Length )
            GetAdMob().ShowInterstitial(unit);
        gotoPage("MusicList");
    }

    /// <summary>
    /// リトライ
    /// </summary>
    public void OpenRePlayDialog()
    {
        GetSoundManager().PlaySE(SoundManager.SE.BTN_OK, 1, false);
        // Expects a PnlRePlayDialog somewhere under this panel.
        PnlRePlayDialog RePlayDialog = GetComponentInChildren<PnlRePlayDialog>();
        RePlayDialog.OpenRePlayDialog();
    }

    //リズムゲーム遊技可能か判定
    public void GotoRhythmGame()
    {
        StartCoroutine("LoadRhythmGame");
    }

    IEnumerator LoadRhythmGame()
    {
        GetSoundManager().PlaySE(SoundManager.SE.BTN_OK, 1, false);

        // Checks the play cost against the player's diamonds locally before asking the server; if
        // that fails, no request is sent.
        if (resultData.useDiaNum <= GetPlayerData().diaNum)
        {
            ConnectContainer con = null;
            // CB_SELECT_MUSICBANNER_MANAGE posts mid and stores the reply in jsonData, which is
            // read once the loop below ends.
            con = GetConnect().Post(ConnectConfig.ApiType.RHYTHMGAME_START, Connect.ResultType.JSON, true, false, CB_SELECT_MUSICBANNER_MANAGE); 
            PnlLoadingShort.self.LoadStart();

            while (con.isActive)
                yield return null;

            if (Connect.ErrorTypeID.None != con.errorType)
                yield break;

            // Response code 4 is handled as too few diamonds; any other code goes on to load the
            // RhythmGame scene.
            int response_code = int.Parse(jsonData["response_code"].ToString());

            if (response_code == 4)
            {
                PnlLoadingShort.self.LoadEnd();
                //ダイヤ不足
                DiaPurchaseDialog.self.OpenDiaPurchaseDialog();

                // Releases the button lock so the player can act again once the purchase dialog is
                // open.
                BtnManager.self.SetUsedBtn(false);
            }
            else
            {
                //サウンド
                GetSoundManager().BgmStop();
                PnlLoading.self.StartLoad();
                LoadTransition.Load("RhythmGame", LoadTransition.FADE_TIME, Color.black);
            }
        }
        else
        {
            PnlLoadingShort.self.LoadEnd();
            //ダイヤ不足
            DiaPurchaseDialog.self.OpenDiaPurchaseDialog();

            BtnManager.self.SetUsedBtn(false);
        }
    }

    public void OnClickNextBtn()
    {
        // The used flag in BtnManager blocks repeated taps while this handler runs.
        if (!BtnManager.self.GetUsedBtn())
        {
            BtnManager.self.SetUsedBtn(true);
            GetSoundManager().PlaySE(SoundManager.SE.BTN_OK, 1, false);
            sprBannerCharaObj.SetActive(false);

            // Hides every result element before switching to the level page.
            for (int i = 0; i < scoreObj.Length; i++)
            {
                scoreObj[i].SetActive(false);
            }
            BtnNext.SetActive(false);

            WgtLevelPage.self.GoGameLevel();
            BtnManager.self.SetUsedBtn(false);
        }
    }

    /// <summary>
    /// New Recordトゥイーン終了コールバック
    /// </summary>
    public void OnFinishedTweenNewRecordAward()
    {
        newRecordEffect.SetActive(true);
        newRecordBright.SetActive(true);
    }

    /// <summary>
    /// コンボステータス表示トゥイーン終了コールバック
    /// </summary>
    public void OnFinishedTweenComboAward()
    {
        // Turns on the glow and fireworks objects; for a perfect combo the index 0 fireworks are
        // enabled as well.
        comboStatusBright.SetActive(true); //光
        comboStatusEffect[1].SetActive(true); //花火

        if (resultData.perfect_Combo)  //パーフェクト花火                                             
            comboStatusEffect[0].SetActive(true);
        else
            comboStatusEffect[1].SetActive(true); //フルコン花火
    }

    /// <summary>
    /// イフェクトNew Recordトゥイーン終了コールバック
    /// </summary>
    public void OnFinishedTweenEffectNewRecordAward()
    {
        // The glow and particle burst are delayed in a coroutine instead of running inside the
        // tween callback.
        StartCoroutine("NewRecordEffect");
    }
    private IEnumerator NewRecordEffect()
    {
        //エフェクト
        newRecordBright.GetComponent<UISprite>().alpha = 0;
        // Alpha is zeroed first so the glow stays hidden during the 1.5 s wait, then it fades to 1
        // over 0.1 s.
        yield return new WaitForSeconds(1.5f);
        newRecordBright.GetComponent<TweenAlpha>().from = newRecordBright.GetComponent<UISprite>().alpha;
        TweenAlpha.Begin(newRecordBright, 0.1f, 1);

        //ハイスコアパーティクル発火
        newRecordEffect.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// イフェクトコンボ表示トゥイーン終了コールバック
    /// </summary>
    public void OnFinishedTweenEffectComboAward()
    {
        StartCoroutine("ComboBrightEffect");
    }
    private IEnumerator ComboBrightEffect()
    {
        yield return new WaitForSeconds(1.5f);

        // Snaps the glow back to its tween start so that each run sweeps the full path to the end
        // position in 0.5 s.
        comboStatusBright.transform.localPosition = comboStatusBright.GetComponent<TweenPosition>().from;
        TweenPosition.Begin(comboStatusBright, 0.5f, comboStatusBright.GetComponent<TweenPosition>().@to);

        //発火
        if (resultData.perfect_Combo)  //パーフェクト花火                                             
            comboStatusEffect[0].GetComponent<ParticleSystem>().Play();
        else
            comboStatusEffect[1].GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Stops the current voice first so that a new voice does not overlap it; the clip is looked up
    /// by the character's voice id, which must be in seList_.
    /// </summary>
    public void PlayVoice(SoundConfig.VOICE_Type voice_)
    {
        GetSoundManager().VoiceStop();
        GetSoundManager().PlayVoice(seDic_[SoundConfig.GetVoice(voice_, charaID)], -1, 1, 2.5f);
    }

    public void PlaySE (SoundConfig.SE_Type se_)
    {
        // Looks up the preloaded clip by SE id, so only SEs listed in seList_ can be played.
        GetSoundManager().PlaySE(seDic_[SoundConfig.SE_ID[se_]], 1, false);
    }

    //リズムゲーム遊技可能か判定
    public void CB_SELECT_MUSICBANNER_MANAGE(ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat)
        {
            case ConnectStatus.INIT:
                // Identifies the song by resultData.msid.
                container.post.Add("mid", resultData.msid);
                break;
            case ConnectStatus.VALIDATE:
                break;
            case ConnectStatus.FINISH:
                string text = container.www.text;
                // Overwrites jsonData, which LoadRhythmGame reads after the request goes inactive.
                jsonData = JsonMapper.ToObject(text);
                //ダイヤ更新
                UpdateUserStatus(jsonData);
                break;
            case ConnectStatus.ERROR:
                // Loads the Error scene; the waiting coroutine then stops at its error check.
                LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white);
                break;
        }
    }

    private void CB_RESULT_ADMOB_MANAGE(ConnectStatus stat, ref ConnectContainer container)
    {
        switch (stat)
        {
            case ConnectStatus.INIT:
                // The ad request sends no post parameters.
                break;
            case ConnectStatus.VALIDATE:
                break;
            case ConnectStatus.FINISH:
                string text = container.www.text;
                // Stores the reply in jsonData for Start to read ad_code from.
                jsonData = JsonMapper.ToObject(text);
                //ダイヤ更新
                UpdateUserStatus(jsonData);
                break;
            case ConnectStatus.ERROR:
                LoadTransition.Load("Error", LoadTransition.FADE_TIME, Color.white);
                break;
        }
    }
}
