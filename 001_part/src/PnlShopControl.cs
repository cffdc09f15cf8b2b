/*
 * Drives a shop screen with a weekly card page and a back-number page. A back-number button sets
 * the page heading from the button's name, hides the weekly page and starts a coroutine that
 * builds five card widgets inside a scroll view. The back button destroys those widgets and shows
 * the weekly page again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PnlShopControl : PageBaseControl
{
	[SerializeField] 
	private GameObject wgtWeekCardPageObj;
	[SerializeField] 
	private GameObject wgtBackNumberPageObj;
	[SerializeField] 
	private UIScrollView scrollBackNumberPage;
	[SerializeField] 
	private UILabel lblBackNumberCharName;
	[SerializeField] 
	private GameObject wgtCardInfoObj;

    SoundManager soundManager;

	List<GameObject> cardInfoList = new List<GameObject>();

    #region LIFECYCLE

    void Awake()
    {
		base.Awake();
    }

    void OnDestroy()
    {
		destroy();
    }

    // Use this for initialization
    void Start()
    {
        // Start finishes the base setup, moves the tap-effect parent to this panel, and then tells
        // the loading overlay that loading has ended.
        init();
		ScreenTapEffectManager manager = GetScreenTapEffectManager();
        manager.SetScreenTapEffectParent(transform);
        soundManager = GetSoundManager();
        // ロード処理完了
        PnlLoading.self.EndLoad();
    }
    #endregion

	IEnumerator LoadBackNumberPage()
	{
		// Cards stack downward from y = -35, with 820 units between most cards and 700 after index
		// 1, which gives y = -35, -855, -1555, -2375 and -3195.
		float height = -35;
		for(int i = 0; i < 5; i++)
		{
			GameObject obj = Instantiate(wgtCardInfoObj) as GameObject;

            obj.transform.parent = scrollBackNumberPage.transform;
            obj.transform.localPosition = new Vector3(0,height,0);
            obj.transform.localScale = Vector3.one;
			obj.GetComponent<WgtShopCardInfo>().Init(i);

			if(i != 1)
			{
				height -= 820;
			}
			else
			{
				height -= 700;
			}
			cardInfoList.Add(obj);
		}

		wgtBackNumberPageObj.SetActive(true);
		// Reset after the cards exist, so the scroll view measures the new content.
		scrollBackNumberPage.ResetPosition();

		yield return null;
	}

    #region CLICK

	public void OnClickGoBackNumber(GameObject btn)
	{
        string charName = string.Empty;
		// A button name that matches no case leaves charName empty, so the heading shows only its
		// prefix.
		switch(btn.name)
		{
		case "BtnBackNumber_All":
            charName = "全員";
			break;

		case "BtnBackNumber_H":
            charName = "なっちゃん";
			break;

		case "BtnBackNumber_M":
            charName = "まっつん";
			break;
		case "BtnBackNumber_K":
            charName = "恵ちゃん";
			break;
		case "BtnBackNumber_N":
            charName = "つよぽん";
			break;
		}

        lblBackNumberCharName.text = "バックナンバー："+ charName;
		GetSoundManager().PlaySE(SoundManager.SE.BTN_OK);
		wgtWeekCardPageObj.SetActive(false);
		StartCoroutine("LoadBackNumberPage");
	}

	public void OnClickGoWeekCardPage()
	{
		GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL);
		// Each back-number visit adds five entries to the list; they are destroyed here and the
		// list is cleared.
		for(int i = 0; i < cardInfoList.Count; i++)
		{
			Destroy(cardInfoList[i]);
		}
		cardInfoList.Clear();
		wgtWeekCardPageObj.SetActive(true);
		wgtBackNumberPageObj.SetActive(false);
	}

    public void OnClickBack_Mypage()
    {
        GetSoundManager().PlaySE(SoundManager.SE.BTN_CANCEL);
		gotoPage("MyPage");
    }

    #endregion
}
