/*
 * Holds one gift's details and renders them as a row in the claim list. UpdataHolder fills a
 * PresentBoxData, hands it to a row through SetPresentBoxData and then calls UpdataData, which
 * sets the labels, sizes the row from its text length and links it to the panel's scroll view. The
 * panel stacks rows using GetHeight, and a row's claim button sends its gift back through the
 * panel's SendData as a single claim.
 */
using UnityEngine;
using System;

public class PresentBoxData
{
    int createNum;
    string title;
    string content;
    string item_Name;
    string item_AssetName;
    int item_Num;
    int id;
    DateTime createTime;
    DateTime accessTime;

    #region Constructor
    public PresentBoxData() { }
    #endregion Constructor

    #region Public
    /// <summary>
    /// ボックスデータ初期化
    /// </summary>
    /// <param name="createNum_"></param>
    /// <param name="title_"></param>
    /// <param name="content_"></param>
    /// <param name="item_Name_"></param>
    /// <param name="item_AssetName_"></param>
    /// <param name="item_Num_"></param>
    /// <param name="createTime_"></param>
    public void SetBoxData(
        int createNum_,
        string title_,
        string content_,
        string item_Name_,
        string item_AssetName_,
        int item_Num_,
        int id_,
        DateTime createTime_,
        DateTime accessTime_
        )
    {
        this.createNum = createNum_;
        this.title = title_;
        this.content = content_;
        this.item_Name = item_Name_;
        this.item_AssetName = item_AssetName_;
        this.item_Num = item_Num_;
        this.id = id_;
        this.createTime = createTime_;
        this.accessTime = accessTime_;
    }

    public int GetCreateNum_()
    {
        return createNum;
    }

    public string GetTitle_()
    {
        return title;
    }

    public string GetContent()
    {
        return this.content;
    }

    public string GetItem_Name_()
    {
        return item_Name;
    }

    public string GetItem_Asset_Name_()
    {
        return item_AssetName;
    }

    public int GetItem_Num()
    {
        return item_Num;
    }

    public int GetID()
    {
        return id;
    }

    public DateTime GetCreateTime()
    {
        return createTime;
    }

    public string GetCalcTime()
    {
        string messages;
        // Elapsed time from the gift's creation to the server access time, shown in the largest
        // unit that fits: for example, 90 minutes gives "1時間前", 45 days "1ヶ月前" and 400 days "1年前".
        TimeSpan span = accessTime - createTime;

        if(span.TotalMinutes < 1.0)
        {
            // A negative span, where creation is later than access, has TotalMinutes below 1, so
            // the Max shows it as 0 seconds.
            messages = Mathf.Max(0, span.Seconds).ToString() + "秒前";
        }
        else if(span.TotalHours < 1.0)
        {
            messages = Mathf.Max(0, span.Minutes).ToString() + "分前";
        }
        else if (span.TotalDays < 1.0)
        {
            messages = Mathf.Max(0, span.Hours).ToString() + "時間前";
        }
        else if (span.TotalDays < 30.0)
        {
            messages = Mathf.Max(0, (int)span.TotalDays).ToString() + "日前";
        }
        else if (span.TotalDays / 365.0 < 1.0)
        {
            // Uses 30-day months, so 364 days gives 12; from 365 days on, the years branch
            // applies.
            messages = Mathf.Min(12, (int)span.TotalDays / 30).ToString() + "ヶ月前";
        }
        else
        {
            messages = ((int)span.TotalDays / 365).ToString() + "年前";
        }

        return messages;
    }
#endregion
}

public class wgtPresentHolder : MonoBehaviour
{
    /// <summary>
    /// Content characters per added line, and the height each added line adds to the sprite.
    /// </summary>
    const int textMax = 17;
    const int textSize = 27;

    const float boxBetween = 10.0f;
    const float boxStartSize = 220.0f;
    PnlPresentBoxControl pnlPresent;

    [SerializeField] UILabel lblTitle = null;
    [SerializeField] UILabel lblContent = null;
    [SerializeField] UILabel lblTime = null;
    [SerializeField] UISprite sprPresent = null;
    [SerializeField] UIDragScrollView scrollView_Present = null;

    PresentBoxData presentBoxData;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {	
	}

    /// <summary>
    /// データ更新
    /// </summary>
    /// <param name="pnlPresent_"></param>
    /// <param name="view_"></param>
    public void UpdataData(PnlPresentBoxControl pnlPresent_, UIScrollView view_)
    {
        this.pnlPresent = pnlPresent_;

        lblTitle.text = presentBoxData.GetTitle_();
        lblContent.text = presentBoxData.GetContent();
        lblTime.text = presentBoxData.GetCalcTime();
        
        // Every 17 characters of content add 27 to the 220 base height: 40 characters give 2 extra
        // lines and a height of 274.
        int a = lblContent.text.Length / textMax;
        sprPresent.height = (int)boxStartSize + (a * textSize);

        // Routes drags on this row to the panel's scroll view.
        scrollView_Present.scrollView = view_;
    }

    #region ClickFunc
    /// <summary>
    /// クリック_受け取りボタン
    /// </summary>
    public void OnClick_PresentButton()
    {
        if (BtnManager.self.GetUsedBtn())
        {
            return;
        }

        BtnManager.self.SetUsedBtn(true);

        // Single claim: mode 0 with this row's gift, sent only when the panel is not busy;
        // pnlPresent is set by UpdataData.
        if (pnlPresent.GetLoadEnd())
        {
            int all = 0;
            pnlPresent.SendData(all, this.presentBoxData);
        }

        BtnManager.self.SetUsedBtn(false);
    }
    #endregion

    /// <summary>
    /// データセット
    /// </summary>
    /// <param name="data_"></param>
    public void SetPresentBoxData(PresentBoxData data_)
    {
        // Must be called before UpdataData, which reads this data.
        this.presentBoxData = data_;
    }

    /// <summary>
    /// 大きさの取得
    /// </summary>
    /// <returns></returns>
    public float GetHeight()
    {
        // Adds 20 of spacing under the sprite; the panel adds this value to its running offset to
        // place the next row.
        float tem = sprPresent.height + 20.0f;
        return tem;
    }
}
