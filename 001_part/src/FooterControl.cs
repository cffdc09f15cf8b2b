/*
 * Six-tab footer bar. UpdateUI reads AppConfig.gotoPageName, picks the selected tab index and
 * restyles the front icons, back-button depths, shadow flips and pillar sprites around it.
 * GotoPage turns a button name into a page name and passes it to MenuControl.gotoPage. Update
 * wobbles the selected front icon on a repeating timer measured from actionStartTime_, which
 * UpdateUI and VisibleFooter reset. VisibleFooter slides the footer up or down with its
 * TweenPosition and pauses the wobble while it is down. m_MenuControl must be assigned before
 * GotoPage runs, and MenuControl does this in its Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FooterControl : MonoBehaviour
{
    [SerializeField]
    private GameObject[] ObjFrontIcon = new GameObject[6];
    [SerializeField]
    private UISprite[] sprFrontIcon = new UISprite[6];
    [SerializeField]
    private UISprite[] sprBackBtn = new UISprite[6];
    [SerializeField]
    private GameObject[] objShadow = new GameObject[6];
    [SerializeField]
    private UISprite[] sprShadow_Paillar = new UISprite[8];
    [SerializeField]
    private TweenPosition Footer;

    [HideInInspector]
    public MenuControl m_MenuControl = null; //メニューコントロール

    string buttonName = null;

    /// <summary>
    /// -1 differs from every tab index, so the first UpdateUI call always applies the styling.
    /// Update indexes sprFrontIcon with this value, so it relies on Start's UpdateUI having run.
    /// </summary>
    int selectBtnNum_Now = -1;
    int selectBtnNum_Next = 0;

    float actionStartTime_ = 0;

    bool footerDown = false; //フッター引っ込んでるかどうか

    void Awake()
    {

    }

    //初期化処理
    IEnumerator Start()
    {
        //ボタンを押していない時
        if (buttonName == null)
        {
            // With no earlier selection, the footer starts on the MyPage button and the wobble
            // timer starts now.
            buttonName = "BtnMypage";
            actionStartTime_ = Time.realtimeSinceStartup;
        }
        UpdateUI();

        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        if (footerDown == true)
            return;

        //アイコンが周期的に動く
        const float interval = 1.5F;        //アイコンが周期的に動く周期（秒）
        float actionElapsedTime = Time.realtimeSinceStartup - actionStartTime_;

        //振れ始めまでの待ち時間
        const float waitTime = 0.5F;
        float waitedElapsedTime = Mathf.Max(actionElapsedTime - waitTime, 0F);
        // With both constants, the icon stays still for 0.5 s and then progress runs from 0 to 1
        // over the next 0.5 s; at 0.625 s elapsed, progress is 0.25.
        float adjustedProgress = Mathf.Min(1.0F, waitedElapsedTime / waitTime);

        //回転する
        const float rotateRange = 10F;
        // Makes one full sine turn over that progress: the tilt is +10 degrees at 0.625 s and -10
        // at 0.875 s, then it rests at 0 until the 1.5 s cycle restarts.
        float rotateZ = Mathf.Sin(360F * adjustedProgress * Mathf.Deg2Rad) * rotateRange;
        Vector3 rotation = new Vector3(0, 0, rotateZ);
        sprFrontIcon[selectBtnNum_Now].transform.localRotation = Quaternion.Euler(rotation);

        if (interval < actionElapsedTime)    //周期終了
        {
            actionStartTime_ = Time.realtimeSinceStartup;    //動作開始時間のリセット
        }
    }

    public void GotoPage(string name_)
    {
        string pageName = null;
        //同じボタン選択したら何もしない
        if (buttonName == name_)
        {
            // Tapping the tab that is already selected does not reload its page.
            return;
        }
        buttonName = name_;

        switch (name_)
        {
            case "BtnMypage":
                pageName = "MyPage";
                break;
            case "BtnKaraoke":
                pageName = "MusicList";
                break;
            case "BtnRoulette":
                pageName = "Roulette";
                break;
            case "BtnPiece":
                pageName = "Piece";
                break;
            case "BtnCalender":
                pageName = "Diary";
                break;
            case "BtnAlbum":
                pageName = "Album";
                break;
            default:
                // Any button name not listed above opens the Quiz page.
                pageName = "Quiz";
                break;
        }
        if (pageName != null)
            m_MenuControl.gotoPage(pageName);
    }

    public void onClickButton(GameObject btn)
    {
        GotoPage(btn.name);
    }

    public void UpdateUI()
    {
        // Pages outside these six leave selectBtnNum_Next and buttonName unchanged, so the last
        // tab stays highlighted on screens such as Quiz or Shop.
        switch (AppConfig.gotoPageName)
        {
            case "MyPage":
                selectBtnNum_Next = 0;
                buttonName = "BtnMypage";
                break;
            case "MusicList":
                selectBtnNum_Next = 1;
                buttonName = "BtnKaraoke";
                break;
            case "Roulette":
                selectBtnNum_Next = 2;
                buttonName = "BtnRoulette";
                break;
            case "Piece":
                selectBtnNum_Next = 3;
                buttonName = "BtnPiece";
                break;
            case "Diary":
                selectBtnNum_Next = 4;
                buttonName = "BtnCalender";
                break;
            case "Album":
                selectBtnNum_Next = 5;
                buttonName = "BtnAlbum";
                break;
        }

        //現在と移行先が同じ場合は何もしない
        if (selectBtnNum_Now == selectBtnNum_Next)
            return;

        selectBtnNum_Now = selectBtnNum_Next;
        actionStartTime_ = Time.realtimeSinceStartup;

        // 手前アイコン全消し、選んだものを前面にが
        for (int i = 0; i < sprFrontIcon.Length; ++i)
        {
            bool isActive = (i == selectBtnNum_Now);
            ObjFrontIcon[i].gameObject.SetActive(isActive);
            sprFrontIcon[i].gameObject.SetActive(isActive);
        }

        //背面アイコン全部を同じ方向に並べて、
        //選んだものだけ前に持ってくる
        for (int i = 0; i < sprBackBtn.Length; ++i)
        {
            // Depth drops by one for each step away from the selection; with tab 2 selected, the
            // depths are 5, 6, 7, 6, 5, 4, so the selected tab sits on top and its neighbours
            // overlap outward.
            int backDepth = sprBackBtn.Length - Mathf.Abs(selectBtnNum_Now - i) + 1;
            sprBackBtn[i].depth = backDepth;
        }

        //影の向き
        for (int i = 0; i < objShadow.Length; ++i)
        {
            // Shadows at or to the left of the selected tab are mirrored on X; the rest keep their
            // normal scale.
            Vector3 scale = (i <= selectBtnNum_Now) ? new Vector3(-1, 1, 1) : Vector3.one;
            objShadow[i].transform.localScale = scale;
        }

        //影の出る位置
        for (int i = 0; i < sprShadow_Paillar.Length; ++i)
        {
            string shadow8_Spr = (i == selectBtnNum_Now + 1) ? "tab_shadow_01" : "tab_shadow_02";
            sprShadow_Paillar[i].spriteName = shadow8_Spr;
        }
    }

    public void FooterUpdate(int musicPlayNum, int roulettePlayNum, int quizPlayNum)
    {

    }

    /// <summary>
    /// Setting the name ahead of time makes a later GotoPage call with the same name return without
    /// navigating.
    /// </summary>
    public void SetButtonName(string btn_name)
    {
        buttonName = btn_name;
    }

    public void VisibleFooter(bool flag)
    {
        if (flag)
        {
            //フッター持ち上げる
            Footer.from = Footer.gameObject.transform.localPosition;
            Footer.to = Vector3.zero;
            footerDown = false;
        }
        else
        {
            //フッター引っ込める
            Vector3 vct = Footer.gameObject.transform.localPosition;
            // The hidden position is 150 units below wherever the footer is now, not a fixed
            // point.
            vct.y -= 150; //座標位置に移動
            Footer.from = Footer.gameObject.transform.localPosition;
            Footer.to = vct;
            footerDown = true;
        }
        // Restarting the timer makes the wobble begin again with its 0.5 s pause once the footer
        // is back up.
        actionStartTime_ = Time.realtimeSinceStartup;

        Footer.enabled = true;
        // Enabling the tween and resetting it replays the slide from the new from value to the new
        // to value.
        Footer.ResetToBeginning();
    }
}
