/*
 * Builds the error screen from the response code in ConnectConfig. Start picks the title, body,
 * button caption and character sprite numbers for a connection error, maintenance or version-up,
 * then writes them to the labels and button. For maintenance it also moves and enlarges the
 * background. onClickLogin reads the same code again, so its cases must stay in step with Start:
 * errors return to the Login scene, version-up opens the store URL and maintenance does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ErrorControl : AppBaseControl
{
    public UILabel m_DebugText ;

    //カラー変更をわかりやすく(共通)
    const string colorBlack = "[232323]";        //黒色
    const string colorRed = "[dc0909]";          //赤色

    //キャラクター画像の名前
    const string charBaseName = "natsuki_";

    //メンテナンス時の表記
    const string MAINTENANCE_Title = "現在メンテナンス中です。";
    /// <summary>
    /// Not const, because it is read from ConnectConfig.m_MaintComment when the component instance
    /// is created, so it shows whatever comment was set by then.
    /// </summary>
    string MAINTENANCE_Content = ConnectConfig.m_MaintComment;
    const string MAINTENANCE_back = "";

    //バージョンアップ時の表記
    const string CLIENT_VERSION_UP_Title = "新しいバージョンが\nリリースされました！";
    const string CLIENT_VERSION_UP_Content = "お手数ですが\n アプリのバージョンアップを\n お願い致します。";
    const string CLIENT_VERSION_UP_back = "ストアへ";

    //通信時エラーの表記
    const string CONNECT_ERROR_Title = "通信エラーです。";
    const string CONNECT_ERROR_Content = "※繰り返し発生する場合、\nお手数ですがアプリの再起動を\nお願いいたします。";
    const string CONNECT_ERROR_back = "タイトルへ";
    
    //文置き場の画像の高さ
    const float SprBackheight_ = 500.0f;

    [SerializeField]
    GameObject sprBG;

    [SerializeField]
    UILabel lblTitle;

    [SerializeField]
    UILabel lblContent;

    [SerializeField]
    UILabel lblback;

    [SerializeField]
    GameObject sprBack;

    //ボタンのスプライト
    [SerializeField]
    UIButton btnSprite;

    //ボタンのスプライト
    private UISprite sprButton;

    public override void Awake()
    {
        
        Debug.Log("*** ErrorControl.Awake()");
        base.Awake();
    }

    // Use this for initialization
    IEnumerator Start()
    {
        Debug.Log("*** ErrorControl.Start()");      
        this.init();
        DownLoadManager.self.ResetDic();

        sprButton = btnSprite.GetComponent<UISprite>();


        lblTitle.color = Color.white;
        lblContent.color = Color.white;

        string title_ = string.Empty; 
        string content_ = string.Empty;
        string back_ = string.Empty;
        // Sprite numbers become two-digit suffixes on charBaseName; offsetY_ and heightOffsetY_
        // stay zero except in the maintenance case.
        int normal_Num = 0;
        int pressed_Num = 0;
        float offsetY_ = 0;
        float heightOffsetY_ = 0;
       switch (ConnectConfig.m_ResponseCode)
        {                  
            // Response codes without their own case fall to default, which shows the same
            // connection error text and sprites as NG and SESSION_TIMEOUT.
            case Connect.RESPONSE_CODE.NG:
            case Connect.RESPONSE_CODE.SESSION_TIMEOUT:
                title_ = CONNECT_ERROR_Title;
                content_ = CONNECT_ERROR_Content;
                back_ = CONNECT_ERROR_back;
                normal_Num = 2;
                pressed_Num = 3;
                break;
            case Connect.RESPONSE_CODE.MAINTENANCE:
                title_ = MAINTENANCE_Title;
                content_ = MAINTENANCE_Content.ToString();
                back_ = MAINTENANCE_back;
                normal_Num = 2;
                pressed_Num = 3;
                offsetY_ = 125;
                heightOffsetY_ = 250;
                break;
            case Connect.RESPONSE_CODE.CLIENT_VERSION_UP:
                title_ = CLIENT_VERSION_UP_Title;
                content_ = CLIENT_VERSION_UP_Content;
                back_ = CLIENT_VERSION_UP_back;
                normal_Num = 1;
                pressed_Num = 1;
                break;
            default:
                title_ = CONNECT_ERROR_Title;
                content_ = CONNECT_ERROR_Content;
                back_ = CONNECT_ERROR_back;
                normal_Num = 2;
                pressed_Num = 3;
                break;
        }

        // Only the maintenance case has an empty caption, so the back button graphic is hidden
        // there, matching onClickLogin doing nothing for that code.
        if (back_ == string.Empty)
        {
            sprBack.gameObject.SetActive(false);
        }
        else
        {
            sprBack.gameObject.SetActive(true);
        }

        // The text is wrapped in the black color tag and closed with [-], which ends the NGUI
        // color block.
        lblTitle.text = colorBlack + title_ + "[-]";
        lblContent.text = colorBlack + content_ + "[-]";
        lblback.text = back_;

        // For example normal_Num 2 with format D2 gives the suffix 02; version-up uses 01 for both
        // normal and pressed, so its button image does not change when pressed.
        this.sprButton.spriteName = charBaseName + normal_Num.ToString("D2");

        this.btnSprite.normalSprite = charBaseName + normal_Num.ToString("D2");
        this.btnSprite.pressedSprite = charBaseName + pressed_Num.ToString("D2");

        // In the maintenance case the background moves up 125 units and grows 250 pixels taller;
        // the other cases add zero and leave it unchanged.
        this.sprBG.transform.localPosition += new Vector3(0, offsetY_, 0);
        this.sprBG.GetComponent<UISprite>().height += (int)heightOffsetY_;

        yield return null;
    }



    void Update()
    {

    }

    void OnDestroy()
    {
        Debug.Log("*** ErrorControl.OnDestroy()");
        destroy();
    }

    public void onClickLogin()
    {
        switch (ConnectConfig.m_ResponseCode)
        {
            case Connect.RESPONSE_CODE.SESSION_TIMEOUT:
            case Connect.RESPONSE_CODE.NG:
                LoadTransition.Load("Login", LoadTransition.FADE_TIME, Color.white, null, null);
                break;
            case Connect.RESPONSE_CODE.MAINTENANCE:
                break;
            case Connect.RESPONSE_CODE.CLIENT_VERSION_UP:
                Platform.OpenBrowser(ConnectConfig.m_StoreUrl);
                break;
            default:
                LoadTransition.Load("Login", LoadTransition.FADE_TIME, Color.white, null, null);
                break;
        }
    }

}
