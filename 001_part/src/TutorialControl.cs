/*
 * Shows a tutorial dialog for one page. Init loads a prefab named from AppConfig.gotoPageName into
 * the scroll view, pops the background in with a scale tween, sets the title and records the
 * tutorial as seen. CloseTutorialDialog later runs the stored callback once, hides the dialog and
 * destroys the loaded content.
 */
using UnityEngine;
using System;

// チュートリアル用コールバック
public class TutorialControl : MonoBehaviour {

    #region private_variable

    MenuDiaLogCallBack tutorial_CB;
    GameObject res_obj;

    [SerializeField]private UILabel lbl_Title;
    [SerializeField]private UIScrollView scrollView;
    [SerializeField]private UISprite spr_TutorialBg;
    #endregion

    public void Init( MenuDiaLogCallBack cb_ )
    {
        this.tutorial_CB = cb_;

        this.res_obj = Resources.Load("Prefabs/SceneMenu/Tutorial/" + AppConfig.gotoPageName + "Tutorial") as GameObject;
        // res_obj is replaced by the instantiated child, which is the object CloseTutorialDialog
        // destroys.
        this.res_obj = NGUITools.AddChild(this.scrollView.gameObject,res_obj);

        // The background is set to full scale for ResetPosition, then shrunk to zero and tweened
        // back to full scale over 0.2 s.
        this.spr_TutorialBg.transform.localScale = Vector3.one;
        this.scrollView.ResetPosition();
        this.spr_TutorialBg.transform.localScale = Vector3.zero;
        this.spr_TutorialBg.GetComponent<TweenScale>().from = Vector3.zero;
        TweenScale.Begin(this.spr_TutorialBg.gameObject,0.2f,Vector3.one);

        int value = 1;
        string title = string.Empty;
        // Every page except MyPage also stores the string "1" under its own PlayerPrefs key. Each
        // listed page sets its tutorialDic entry to an empty string. A page not listed leaves the
        // title empty and stores nothing.
        switch (AppConfig.gotoPageName)
        {
            case "MyPage":
                title = "虹色コレクションにようこそ！";
                AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.MYPAGE] = string.Empty;
                break;
            case "MusicList":
                PlayerPrefs.SetString("MusicList_TUTORIAL",value.ToString());
                title = "カラオケでピースGET!";
                AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.MUSICLIST] = string.Empty;
                break;
            case "Roulette":
                PlayerPrefs.SetString("Roulette_TUTORIAL",value.ToString());
                title = "ルーレットでピースをGET!";
                AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.ROULETTE] = string.Empty;
                break;
            case "Quiz":
                PlayerPrefs.SetString("Quiz_TUTORIAL",value.ToString());
                title = "クイズでピースをGET!";
                AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.QUIZ] = string.Empty;
                break;
            case "Piece":
                PlayerPrefs.SetString("PIece_TUTORIAL",value.ToString());
                title = "ピースをはめてカードをGET!";
                AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.PIECE] = string.Empty;
                break;
            case "Diary":
                PlayerPrefs.SetString("Diary_TUTORIAL",value.ToString());
                title = "カレンダーでお得情報！";
                AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.CARENDER] = string.Empty;
                break;
            case "Alarm":
                PlayerPrefs.SetString("Alarm_TUTORIAL",value.ToString());
                title = "アラームで起こしてもらおう！";
                AppConfig.tutorialDic[AppConfig.TUTORIAL_ID.ALARM] = String.Empty;
                break;
        }
        this.lbl_Title.text = title;
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public  void CloseTutorialDialog()
    {
        SoundManager.self.PlaySE(SoundManager.SE.BTN_OK);
		// The callback runs before the dialog is hidden and its content is destroyed.
		GetTutorialDialog_CB();
        this.gameObject.SetActive(false);
        Destroy(this.res_obj);
    }

	// コールバック関数取得
	private void GetTutorialDialog_CB()
	{
		if(this.tutorial_CB != null)
		{
			this.tutorial_CB();
			// Cleared after the call, so a repeated close does not run the callback again until
			// Init sets a new one.
			this.tutorial_CB = null;
		}
	}

}
