/*
 * Plays the intro sequence before a rhythm game. Init fills in the song title, artist and
 * difficulty sprite, resets every star and box, and starts the LABEL_START state. A state machine
 * stepped from Update then moves through LABEL_START, UI_IN_WAIT, READY_START, READY_END and
 * GAME_START. Each handler measures its own elapsed time as GetNowTime() minus moveStartTime, and
 * SetAction resets that value, so every state starts counting from zero. Other code can poll the
 * state through GetAction or move it on with SetAction, and OnClick destroys the object.
 */
using UnityEngine;

public class EffectGameStart : EffectBase
{
	public enum ACTION
	{
		LABEL_START = 0,
		UI_IN_WAIT,
		READY_START,
		READY_END,
		GAME_START,

		MAX
	};

    [SerializeField]
    ACTION debug_action = ACTION.LABEL_START;
    [SerializeField]
    ACTION action = ACTION.LABEL_START;
    float moveStartTime;
    [SerializeField]
    UIWidget wgtSong;
    [SerializeField]
    UISprite SprDifficult;
    [SerializeField]
    UILabel LblTitle;       // 曲名
    [SerializeField]
    UILabel LblArtist;     // アーティスト名
    [SerializeField]
    UIWidget wgtReady;
    [SerializeField]
    UISprite SprLbl;        // Getready
    [SerializeField]
    UISprite[] SprStar = new UISprite[8];
    [SerializeField]
    UISprite[] SprBox = new UISprite[8];

	void Start()
	{
		_Start();
	}

    /// <summary>
    /// vec3_StarPos holds each star's resting position and is indexed with the same index as
    /// SprStar, so it needs at least as many entries as SprStar.
    /// </summary>
    [SerializeField]
    Vector3[] vec3_StarPos = new Vector3[8];

	public void Init()
	{
        // 曲名とアーティスト名
        wgtSong.gameObject.SetActive( true );
        wgtSong.gameObject.transform.localPosition = Vector3.down * 10.0f;
        wgtSong.alpha = 0.0f;
        string title = RhythmGameManager.self.GetTitle();
        LblTitle.text = Convert_Text(title);
        LblArtist.text = RhythmGameManager.self.GetArtist();

        string fileName = "05_title_";

        // EASY, NORMAL and HARD give "05_title_01", "05_title_02" and "05_title_03". Any other
        // difficulty leaves the bare "05_title_" prefix as the sprite name.
        switch( RhythmGameManager.self.GetDifficult() ) {
            case AppConfig.RhyThmGameDifficultyType.GAME_DIFFICULTY_EASY :
                fileName += "01";
                break;
            case AppConfig.RhyThmGameDifficultyType.GAME_DIFFICULTY_NORMAL:
                fileName += "02";
                break;
            case AppConfig.RhyThmGameDifficultyType.GAME_DIFFICULTY_HARD:
                fileName += "03";
                break;
            default:
                break;
        }

        SprDifficult.spriteName = fileName;

        // Getready Star
        wgtReady.gameObject.SetActive( true );
        wgtReady.gameObject.transform.localPosition = Vector3.zero;
        
        // Getready文字
        SprLbl.gameObject.transform.localScale = Vector3.zero;
        
        // Star
        for( int i=0; i<SprStar.Length; i++ )
        {
            // Stars are active but have zero scale and zero alpha, so they stay invisible until
            // Ready_Start grows them. Boxes below stay inactive until Ready_End turns them on.
            SprStar[i].gameObject.SetActive( true );
            SprStar[i].gameObject.transform.localPosition = Vector3.zero;
            SprStar[i].gameObject.transform.localScale = Vector3.zero;
            SprStar[i].alpha = 0.0f;
        }

        // Box
        for( int i=0; i<SprBox.Length; i++ )
        {
            SprBox[i].gameObject.SetActive( false );
            SprBox[i].gameObject.transform.localPosition = Vector3.zero;
            SprBox[i].alpha = 1.0f;
        }

        // This also stamps moveStartTime, so Label_Start measures its time from this call.
        SetAction( ACTION.LABEL_START );
	}

    void Update()
    {
		_Update();
        NowAction();
    }

    void NowAction()
    {
        switch( action ) {
            case ACTION.LABEL_START :
                Label_Start();
                break;
            case ACTION.UI_IN_WAIT :
                Ui_In_Wait();
                break;
            case ACTION.READY_START :
                Ready_Start();
                break;
            case ACTION.READY_END :
                Ready_End();
                break;
            case ACTION.GAME_START :
                break;
        }
    }

    void OnDestroy() { Destroy( gameObject ); }

    // ------------------------------------------------ //

    void Label_Start()
    {
        float waitTime = 1.0f;
        float nowTime = GetNowTime() - moveStartTime;
        float t = nowTime / waitTime;

        float alpha = 1.0f;
        // The title fades in and rises from y -10 to 0 within the first 0.3 s. For example, at
        // 0.15 s alpha is 0.5 and y is -5. The state moves on after 1 s.
        float interpotation_Time = Mathf.Min( nowTime/0.3f, 1.0f );
        Vector3 moveStart = Vector3.down * 10.0f;
        Vector3 moveEnd = Vector3.zero;

        wgtSong.gameObject.SetActive( true );
        wgtSong.alpha = Mathf.Lerp( 0.0f, alpha, interpotation_Time );
        wgtSong.transform.localPosition = Vector3.Lerp( moveStart, moveEnd, interpotation_Time );

        if( nowTime > waitTime )
        {
            SetAction( ACTION.UI_IN_WAIT );
        }
    }

    void Ui_In_Wait()
    {
        float waitTime = 0.3f;
        float nowTime = GetNowTime() - moveStartTime;
        float t = nowTime / waitTime;
        float alpha = 0.0f;

        // Fades the title out over 0.3 s, and Mathf.Lerp clamps t, so alpha then holds at 0. This
        // handler sets no next state, so only a SetAction call moves on from here.
        wgtSong.alpha = Mathf.Lerp( 1.0f, alpha, t );
    }

    void Ready_Start()
    {
        float waitTime = 1.0f;
        float nowTime = GetNowTime() - moveStartTime;
        float t = nowTime / waitTime;
        // Label scale is Lerp(0, 0.8, u) plus sin(180°·u) on x and y, which overshoots and
        // settles. At u = 0.5 the scale is 0.4 + 1 = 1.4. At u = 1, reached at 0.3 s, it settles
        // at 0.8.
        float interpotation_Time = Mathf.Min( 1.0f, nowTime/0.3f );
        float angleZ = Mathf.Sin( 180.0f * interpotation_Time * Mathf.Deg2Rad );

        Vector3 endScale = Vector3.one * 0.8f;
        Vector3 repairScale = new Vector3( angleZ, angleZ, 0.0f );

        SprLbl.gameObject.SetActive( true );
        SprLbl.gameObject.transform.localScale = Vector3.Lerp( Vector3.zero, endScale, interpotation_Time ) + repairScale;

        float lerpSpeed = 0.0f;
        // Stars animate in mirrored pairs i and Length-1-i. With 8 stars the pairs (0,7), (1,6),
        // (2,5) and (3,4) start at 0.15, 0.2, 0.25 and 0.3 s. With an odd count, integer division
        // skips the middle star here.
        for( int i=0; i<SprStar.Length/2; i++ )
        {
            int opp = SprStar.Length - 1 - i;
            float star_Wait = 0.15f + (0.05f*i);

            if( star_Wait < nowTime )
            {
                float interpotation_Time_Star = Mathf.Max( 0.0f, (nowTime - star_Wait)/0.2f );
                Vector3 moveStart = Vector3.Lerp( Vector3.zero, vec3_StarPos[i], 0.8f );
                Vector3 oppStart = Vector3.Lerp( Vector3.zero, vec3_StarPos[opp], 0.8f );

                // Each pair slides from 80% of its rest position to the full position over 0.2 s.
                // A sine bump on scale starts 0.1 s after the pair and lasts 0.1 s. For pair 0 at
                // 0.3 s the slide value is 0.75 and the bump value 0.5, so the scale is 0.75 + sin
                // 90° = 1.75.
                float interpotation_Time_Scale = Mathf.Min( 1.0f, Mathf.Max((nowTime - (star_Wait+0.1f) )/0.1f, 0.0f) );
                float angleZ_Star = Mathf.Sin( 180.0f * interpotation_Time_Scale * Mathf.Deg2Rad );

                Vector3 startScale = Vector3.one;
                Vector3 repairScale_Star = new Vector3( angleZ_Star, angleZ_Star, 0.0f );

                SprStar[i].gameObject.SetActive( true );
                SprStar[opp].gameObject.SetActive( true );

                SprStar[i].transform.localPosition = Vector3.Lerp( moveStart, vec3_StarPos[i], interpotation_Time_Star );
                SprStar[opp].transform.localPosition = Vector3.Lerp( oppStart, vec3_StarPos[opp], interpotation_Time_Star );
                SprStar[i].transform.localScale = Vector3.Lerp( Vector3.zero, startScale, interpotation_Time_Star ) + repairScale_Star;
                SprStar[opp].transform.localScale = Vector3.Lerp( Vector3.zero, startScale, interpotation_Time_Star ) + repairScale_Star;
                SprStar[i].alpha = Mathf.Lerp( 0.0f, 1.0f, interpotation_Time_Star );
                SprStar[opp].alpha = Mathf.Lerp( 0.0f, 1.0f, interpotation_Time_Star );
            }
        }

        if( nowTime > waitTime )
        {
            SetAction( ACTION.READY_END );
        }
    }

    void Ready_End()
    {
        float waitTime = 0.3f;
        float nowTime = GetNowTime() - moveStartTime;
        float t = nowTime / waitTime;

        Vector3 endScale = Vector3.one * 4.0f;
        // A lerp by 7·deltaTime closes a fraction of the remaining gap each frame, so the scale
        // eases toward 4 with no fixed end time. Alpha, by contrast, fades linearly over 0.3 s.
        SprLbl.transform.localScale = Vector3.Lerp( SprLbl.transform.localScale, endScale, 7.0f * Time.deltaTime );
        SprLbl.alpha = Mathf.Lerp( 1.0f, 0.0f, t );

        for( int i=0; i<SprStar.Length; i++ )
        {
            Vector3 moveEnd = vec3_StarPos[i] * 2.0f;
            Vector3 scaleEnd = Vector3.one * 2.0f;
            // Stars likewise drift toward twice their rest position and scale 2. They spin at 500
            // degrees per unit of GetNowTime() about Vector3.back.
            SprStar[i].transform.localPosition = Vector3.Lerp( SprStar[i].transform.localPosition, moveEnd, 2.0f * Time.deltaTime );

            SprStar[i].transform.localScale = Vector3.Lerp( SprStar[i].transform.localScale, scaleEnd, 2.0f * Time.deltaTime );
            SprStar[i].transform.localRotation = Quaternion.AngleAxis( GetNowTime() * 500.0f, Vector3.back );
            SprStar[i].alpha = Mathf.Lerp( 1.0f, 0.0f, t );
        }

        for( int i=0; i<SprBox.Length; i++ )
        {
            // Box i flies out along the angle 40·(i+1) degrees, from 40° for box 0 to 320° for box
            // 7. Its distance is 1.2 times the larger screen side, which is 2304 units on a
            // 1920×1080 screen. At 0.3 s the box arrives, its alpha drops to 0, and the state
            // becomes GAME_START.
            float deg = 40.0f * (i + 1);
            float cos = Mathf.Cos( deg * Mathf.Deg2Rad );
            float sin = Mathf.Sin( deg * Mathf.Deg2Rad );
            float maxPos = Mathf.Max( NGUITools.screenSize.x, NGUITools.screenSize.y );
            Vector3 moveEnd = new Vector3( cos, sin, 0.0f ) * (maxPos * 1.2f);
            float step = Mathf.Max( 0.0f, nowTime / waitTime );

            SprBox[i].gameObject.SetActive( true );
            SprBox[i].transform.localPosition = Vector3.Lerp( Vector3.zero, moveEnd, t );
            SprBox[i].transform.localRotation = Quaternion.AngleAxis( GetNowTime() * 500.0f, Vector3.back );
            if( nowTime > waitTime ) { SprBox[i].alpha = 0.0f; }
        }

        if( nowTime > waitTime )
        {
            SetAction( ACTION.GAME_START );
        }
    }
    // --------------- タップ時処理 -------------- //
    public void OnClick()
    {
        Destroy( gameObject );
    }
    // ------------------------------------------- //

    string Convert_Text( string text_ )
    {
       // Splits the title before the first "【 " so the bracketed part goes on a second line. For
       // example, "Song【 Live】" becomes "Song", a newline, then "【 Live】". Without the marker the
       // text is returned unchanged.
       int sp_Index = text_.IndexOf( "【 " );

        if( sp_Index != -1 ){
            string frontText = text_.Substring( sp_Index, text_.Length - sp_Index );
            text_ = text_.Substring( 0, sp_Index );
            text_ = text_ + "\n" + frontText;
        }

        return text_;
    }

    public void SetAction( ACTION action_ )
    {
        moveStartTime = GetNowTime();
        action = action_;
    }
    
    /// <summary>
    /// Lets other code poll the sequence, for example to wait for GAME_START.
    /// </summary>
    public bool GetAction( ACTION action_ ) { return action == action_; }
}
