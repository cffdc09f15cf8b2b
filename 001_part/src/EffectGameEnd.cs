/*
 * Plays the end-of-song result animation: Init clones label, star, box, light and failure-icon
 * sprites from serialized template sprites according to END_TYPE, then starts a time-driven state
 * machine with SetAction. Each Update runs NowAction, which calls the handler for the current
 * ACTION; each handler measures the time elapsed since moveStartTime (reset by every SetAction)
 * and calls SetAction to move on. Success runs SUCCESS_START, FLASH, WAIT, END, then FADE_IN.
 * Failure runs FAILUER_START, WAIT, END, then FADE_IN. Both paths reach ACTION.END, which GetEnd
 * reports, and ActionStar and ActionBox spin the effect sprites every frame on top of whichever
 * handler ran.
 */
using UnityEngine;

public class EffectGameEnd : EffectBase {
    /// <summary>
    /// States of the animation. NowAction has handlers only for the START/FLASH/WAIT/END states and
    /// FADE_IN, so NONE, SUCCESS_, FAILURE_ and END do nothing each frame.
    /// </summary>
    public enum ACTION {
        NONE,
        
        SUCCESS_,
        SUCCESS_START,
        SUCCESS_FLASH,
        SUCCESS_WAIT,
        SUCCESS_END,

        FAILURE_,
        FAILUER_START,
        FAILUER_WAIT,
        FAILUER_END,

        FADE_IN,
        END,
    }

    /// <summary>
    /// Chooses the label sprites, the title string and which effects Init builds; the three clear
    /// types take the success path, while RETIRE and FAILED get identical failure setups.
    /// </summary>
    public enum END_TYPE {
        NORMAL_CLRAR,
        FULL_CLEAR,
        PERFECT_CLEAR,
        RETIRE,
        FAILED,
    }

    /// <summary>
    /// Set to WAIT in Successs_Start once a star reaches its target; while WAIT, ActionStar and
    /// ActionBox keep the sprites drifting slowly outward.
    /// </summary>
    public enum STAR {
        NONE,
        WAIT,
        END,
    }

    [SerializeField]
    private AppConfig.CardCharID debug_ID = AppConfig.CardCharID.HASHIBA_NATUKI;
    [SerializeField]
    private EffectGameEnd.END_TYPE debug_Action_;

    /// <summary>
    /// Stored by Init and read by the handlers to pick star offsets, the clear sound effect and the
    /// box spread.
    /// </summary>
    EffectGameEnd.END_TYPE type;
    EffectGameEnd.ACTION action;
    /// <summary>
    /// Time stamp written by SetAction; every handler subtracts it from GetNowTime to get the time
    /// spent in the current state.
    /// </summary>
    float moveStartTime;
    bool voice_;
    [SerializeField] 
    UIWidget wgtLblHolder;

    [SerializeField]
    UISprite sprFade_In;

    [SerializeField]
    UISprite sprBg;
    [SerializeField]
    UISprite res_sprLbl;
    /// <summary>
    /// One sprite per character of the title, created in Init; the failure types use a single
    /// sprite.
    /// </summary>
    UISprite[] sprLbl;
    /// <summary>
    /// Duration of Fade_In: Init sets 0.3 for the clear types and 0.1 for the failure types.
    /// </summary>
    float fadeTime;

    [SerializeField]
    GameObject Success_Holder;
    [SerializeField]
    UISprite res_sprLbl_Blur;
    [SerializeField]
    UISprite res_sprStar;
    [SerializeField]
    UISprite res_sprBox;
    [SerializeField]
    UISprite res_sprLight;

    /// <summary>
    /// Threshold for CheckActionTime, changeable through SetActionTime.
    /// </summary>
    float actionTime = 1f;

    /// <summary>
    /// Horizontal and vertical spacing, in local units, used to lay out the title glyphs.
    /// </summary>
    float lblSize_X = 97f;
    float lblSize_Y = 102f;
    
    UISprite[] sprLbl_Blur;
    UISprite[] sprStar;
    UISprite[] sprBox;
    UISprite[] sprLight;
    /// <summary>
    /// Star targets: indices 0 to 7 serve FULL_CLEAR and PERFECT_CLEAR, 8 to 15 serve NORMAL_CLRAR
    /// (see the startNum/startIndex offset of 8). ActionBox also reads indices 0 to 7 of this
    /// array.
    /// </summary>
    [SerializeField]
    Vector3[] vec3_StarPos = new Vector3[16];
    [SerializeField]
    Vector3[] vec3_BoxPos = new Vector3[8];
    [SerializeField]
    Vector3[] vec3_BoxScale = new Vector3[8];
    EffectGameEnd.STAR starState;

    [SerializeField]
    GameObject Failure_Holder;
    [SerializeField]
    UISprite res_SprIcon;
    [SerializeField]
    Vector3 vec3_IconPos;
    [SerializeField]
    Vector3 vec3_LblEuler;
    UISprite sprIcon;

    /// <summary>
    /// Builds every sprite for the given result and starts the first state. The template sprites'
    /// names are cleared here, and each clone sets its own name after AddChild. charID_ is used
    /// only by the failure types, to pick the icon.
    /// </summary>
    public void Init(END_TYPE type_, int charID_) {

        string spriteName_head = string.Empty;
        string title = string.Empty;
        float bgAlpha = 0f;
        bool isStarEffect = false;
        bool isBoxEffect = false;
        bool isCrownEffect = false;
        bool _isActiveFailureEffect = false;
        voice_ = false;

        EffectGameEnd.ACTION action_ = EffectGameEnd.ACTION.NONE;

        res_sprLbl.spriteName = string.Empty;
        res_sprLbl_Blur.spriteName = string.Empty;

        res_sprStar.spriteName = string.Empty;
        res_sprBox.spriteName = string.Empty;
        res_sprLight.spriteName = string.Empty;

        res_SprIcon.spriteName = string.Empty;

        starState = EffectGameEnd.STAR.NONE;

        type = type_;
        sprFade_In.alpha = 0;
        fadeTime = 0;

        // Each case fixes the holder visibility, label prefix, title, start state, effect flags
        // and fade length. The failure title "N" yields exactly one label sprite.
        switch( type ) {
        case EffectGameEnd.END_TYPE.NORMAL_CLRAR:
            Success_Holder.SetActive( true );
            Failure_Holder.SetActive( false );
            wgtLblHolder.gameObject.SetActive( true );

            spriteName_head = "13_clear_";
            title = "clear";
            action_ = EffectGameEnd.ACTION.SUCCESS_START;
            isStarEffect = true;
            isBoxEffect = false;
            isCrownEffect = true;
            _isActiveFailureEffect = false;
            fadeTime = 0.3f;
            break;

        case EffectGameEnd.END_TYPE.FULL_CLEAR:
            Success_Holder.SetActive( true );
            Failure_Holder.SetActive( false );
            wgtLblHolder.gameObject.SetActive( true );

            spriteName_head = "14_full_";
            title = "fullcombo";
            action_ = EffectGameEnd.ACTION.SUCCESS_START;
            isStarEffect = true;
            isBoxEffect = true;
            isCrownEffect = true;
            _isActiveFailureEffect = false;
            fadeTime = 0.3f;
            break;

        case EffectGameEnd.END_TYPE.PERFECT_CLEAR:
            Success_Holder.SetActive( true );
            Failure_Holder.SetActive( false );
            wgtLblHolder.gameObject.SetActive( true );

            spriteName_head = "12_perfect_";
            title = "perfectcombo";
            action_ = EffectGameEnd.ACTION.SUCCESS_START;
            isStarEffect = true;
            isBoxEffect = true;
            isCrownEffect = true;
            _isActiveFailureEffect = false;
            fadeTime = 0.3f;
            break;

        case EffectGameEnd.END_TYPE.RETIRE:
            Success_Holder.SetActive( false );
            Failure_Holder.SetActive( true );

            spriteName_head = "15_failed";
            title = "N";
            action_ = EffectGameEnd.ACTION.FAILUER_START;
            isStarEffect = false;
            isBoxEffect = false;
            isCrownEffect = false;
            _isActiveFailureEffect = true;
            fadeTime = 0.1f;
            bgAlpha = 0.5f;
            break;

        case EffectGameEnd.END_TYPE.FAILED:
            Success_Holder.SetActive( false );
            Failure_Holder.SetActive( true );

            spriteName_head = "15_failed";
            title = "N";
            action_ = EffectGameEnd.ACTION.FAILUER_START;
            isStarEffect = false;
            isBoxEffect = false;
            isCrownEffect = false;
            _isActiveFailureEffect = true;
            fadeTime = 0.1f;
            bgAlpha = 0.5f;
            break;
        }

        wgtLblHolder.alpha = 1f;
        wgtLblHolder.transform.localScale = Vector3.one;

        // Array length equals the title length: "clear" 5, "fullcombo" 9, "perfectcombo" 12, "N"
        // 1.
        sprLbl = new UISprite[ title.Length ];
        sprLbl_Blur = new UISprite[ title.Length ];

        for( int i = 0; i < sprLbl.Length; ++i ) {

            // For "N" the suffix is empty, so the lone label shows the prefix image itself;
            // otherwise one letter is appended, e.g. "13_clear_" + "c".
            string number = title == "N" ? string.Empty : title.Substring(i, 1 );

            sprLbl[ i ] = NGUITools.AddChild( wgtLblHolder.gameObject, res_sprLbl.gameObject ).GetComponent<UISprite>();
            sprLbl[ i ].spriteName = spriteName_head + number;

            float posX = 0;
            float posY = 0;
            float alpha_ = 1f;
            Vector3 scale_ = Vector3.zero;
            Quaternion rotation_ = Quaternion.identity;

            // タイトル
            if( sprLbl.Length - 5 > 0 ) {
                // 2列以上

                if( sprLbl.Length - 5 <= i ) {
                    // Bottom row: the last five glyphs at full lblSize_X spacing, centred. For
                    // "fullcombo", i = 4..8, start = -2.5*97 + 48.5 = -194, giving x = -194, -97,
                    // 0, 97, 194 at y = -51.
                    int num = 5;
                    float tmpMarginX = lblSize_X;
                    float start = -(num/2f) * tmpMarginX + tmpMarginX/2;
                    posX = start + (i - (sprLbl.Length - 5) ) * tmpMarginX;
                    posY = -lblSize_Y/2f;
                } else {
                    // Top row: the leading glyphs, spaced 15 narrower. For "fullcombo", num = 4
                    // and margin = 82, so start = -164 + 41 = -123 and x = -123, -41, 41, 123 at y
                    // = 51; "perfectcombo" puts 7 glyphs here.
                    int num = sprLbl.Length - 5;
                    float tmpMarginX = lblSize_X - 15f;
                    float start = -(num/2f) * tmpMarginX + tmpMarginX/2;
                    posX = start + i * tmpMarginX;
                    posY = lblSize_Y/2f;
                }

            } else {

                // Single row of up to five glyphs. addPosX narrows the spacing for the first two
                // glyphs. For "clear", margin is 82, 82, 92, 92, 92 and start is -2*margin, so x =
                // -179, -97, -15, 77, 169 after the -15 shift.
                int num = sprLbl.Length;
                int mod = sprLbl.Length == 1 ? 0 : num % 2;
                float[] addPosX = new float[ 5 ] { 10f, 10f, 0, 0, 0f };
                float tmpMarginX = lblSize_X - 5 - addPosX[ i ];
                float start = -(num/2f) * tmpMarginX + tmpMarginX/2 * mod;
                posX = start + i * tmpMarginX - 15f;

                // Single failure banner: full scale but transparent, tilted by vec3_LblEuler,
                // left-pivoted at x = -257.5 (half of 515) and placed at screen height, ready for
                // Failure_Start to slide it in.
                if( sprLbl.Length == 1 ) {
                    scale_ = Vector3.one;
                    alpha_ = 0f;
                    rotation_ = Quaternion.Euler( vec3_LblEuler );

                    sprLbl[ i ].width = 515;
                    sprLbl[ i ].height = 115;
                    sprLbl[ i ].pivot = UIWidget.Pivot.Left;
                    posX = -sprLbl[ i ].width/2f;
                    posY = NGUITools.screenSize.y;
                }
            }
            // Multi-glyph labels keep scale zero here so they stay invisible until Successs_Start
            // grows them.
            sprLbl[ i ].transform.localScale = scale_;
            sprLbl[ i ].transform.localPosition = new Vector3( posX, posY, 0 );
            sprLbl[ i ].transform.localRotation = rotation_;
            sprLbl[ i ].alpha = alpha_;

            // Each glyph gets a hidden blur child. On failure it keeps the template's cleared
            // name; on success it shows the same letter at scale zero with alpha 0.2, for
            // Successs_Flash to pulse.
            if( _isActiveFailureEffect == true ) {

                sprLbl_Blur[ i ] = NGUITools.AddChild( sprLbl[ i ].gameObject, res_sprLbl_Blur.gameObject ).GetComponent<UISprite>();
                sprLbl_Blur[ i ].gameObject.SetActive( false );

            } else {
                sprLbl_Blur[ i ] = NGUITools.AddChild( sprLbl[ i ].gameObject, res_sprLbl_Blur.gameObject ).GetComponent<UISprite>();
                sprLbl_Blur[ i ].gameObject.SetActive( false );
                sprLbl_Blur[ i ].spriteName = spriteName_head + number;
                sprLbl_Blur[ i ].transform.localScale = Vector3.zero;
                sprLbl_Blur[ i ].transform.localPosition = Vector3.zero;
                sprLbl_Blur[ i ].transform.localRotation = Quaternion.identity;
                sprLbl_Blur[ i ].alpha = 0.2f;
            }
                
        }

        // エフェクト - 星
        if( isStarEffect == true ) {

            // Variant per star, formatted to two digits, e.g. 2 becomes "06_star_02". All eight
            // stars start hidden at the origin with scale zero until Successs_Start activates
            // them.
            int[] effectType = new int[ 8 ] { 2, 3, 1, 4, 1, 4, 2, 3 };

            sprStar = new UISprite[ 8 ];
            for( int i = 0; i < sprStar.Length; ++i ) {
                sprStar[ i ] = NGUITools.AddChild( Success_Holder, res_sprStar.gameObject ).GetComponent<UISprite>();
                sprStar[ i ].spriteName = "06_star_" + effectType[ i ].ToString( "D2" );
                sprStar[ i ].alpha = 1f;
                sprStar[ i ].transform.localScale = Vector3.zero;
                sprStar[ i ].transform.localPosition = Vector3.zero;
                sprStar[ i ].transform.localRotation = Quaternion.identity;
                sprStar[ i ].gameObject.SetActive( false );
            }

        } else {
            sprStar = null;
        }


        // エフェクト - 枠
        if( isBoxEffect == true ) {

            // Boxes exist only for FULL_CLEAR and PERFECT_CLEAR, using the same variant order.
            // They stay hidden until Successs_Flash.
            int[] effectType = new int[ 8 ] { 2, 3, 1, 4, 1, 4, 2, 3 };

            sprBox = new UISprite[ 8 ];
            for( int i = 0; i < sprBox.Length; ++i ) {
                sprBox[ i ] = NGUITools.AddChild( Success_Holder, res_sprBox.gameObject ).GetComponent<UISprite>();
                sprBox[ i ].spriteName = "07_square_" + effectType[ i ].ToString( "D2" );
                sprBox[ i ].alpha = 1f;
                sprBox[ i ].transform.localScale = Vector3.zero;
                sprBox[ i ].transform.localPosition = Vector3.zero;
                sprBox[ i ].transform.localRotation = Quaternion.identity;

                sprBox[ i ].gameObject.SetActive( false );
            }

        } else {
            sprBox = null;
        }

        // エフェクト - フレア
        if( isCrownEffect == true ) {

            // Two flare sprites rotated 0 and 45 degrees, so together they form an eight-pointed
            // light. Transparent and inactive until Successs_End.
            sprLight = new UISprite[ 2 ];
            for( int i = 0; i < sprLight.Length; ++i ) {
                sprLight[ i ] = NGUITools.AddChild( Success_Holder, res_sprLight.gameObject ).GetComponent<UISprite>();
                sprLight[ i ].spriteName = "11_star";
                sprLight[ i ].alpha = 0;
                sprLight[ i ].transform.localScale = Vector3.zero;
                sprLight[ i ].transform.localPosition = Vector3.zero;
                sprLight[ i ].transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, i * 45f ) );
                sprLight[ i ].gameObject.SetActive( false );
            }
        } else {
            sprLight = null;
        }

        // 失敗エフェクト
        if( _isActiveFailureEffect == true ) {

            // アイコン
            int charID = charID_;
            // Icon name from the character ID with two digits, e.g. 3 becomes "15_icon_03". It
            // starts transparent, 50 units above vec3_IconPos, and Failure_Start moves it down.
            sprIcon = NGUITools.AddChild( Failure_Holder, res_SprIcon.gameObject ).GetComponent<UISprite>();
            sprIcon.spriteName = "15_icon_" + charID.ToString( "D2" );
            sprIcon.alpha = 0;
            sprIcon.transform.localPosition = vec3_IconPos + Vector3.up * 50f;
            sprIcon.gameObject.SetActive( false );
        }

        // 背景黒透過
        sprBg.alpha = bgAlpha;

        // Called last, so the first state's clock starts after all sprites exist.
        SetAction( action_ );
    }

	private void Start () {
        _Start();
	}

	/// <summary>
	/// Base per-frame work runs first, then the current state handler.
	/// </summary>
	private void Update () {
        _Update();

        NowAction();
	}

    /// <summary>
    /// Dispatches on the current state, then runs ActionStar and ActionBox every frame in any
    /// state, ACTION.END included. Their rotation overrides any rotation a handler set in the same
    /// frame.
    /// </summary>
    void NowAction() {
        switch( action ) {
        case EffectGameEnd.ACTION.SUCCESS_START:     Successs_Start();               break;
        case EffectGameEnd.ACTION.SUCCESS_FLASH:     Successs_Flash();               break;
        case EffectGameEnd.ACTION.SUCCESS_WAIT:      Successs_Wait();                break;
        case EffectGameEnd.ACTION.SUCCESS_END:       Successs_End();                 break;
        case EffectGameEnd.ACTION.FAILUER_START:    Failure_Start();                break;
        case EffectGameEnd.ACTION.FAILUER_WAIT:     Failure_Wait();                 break;
        case EffectGameEnd.ACTION.FAILUER_END:      Failure_End();                  break;
        case EffectGameEnd.ACTION.FADE_IN:           Fade_In();                      break;
        case EffectGameEnd.ACTION.END:                                              break;
        }
        ActionStar();
        ActionBox();
    }

    void OnDestroy() {
        Destroy( gameObject );
    }

    /// <summary>
    /// Returns at once when Init built no stars. Active stars spin by 100 degrees per unit of
    /// GetNowTime, even and odd indices in opposite directions.
    /// </summary>
    void ActionStar() {
        if( sprStar == null ) return;

        int[] rotDir = new int[ 8 ]{ 1, 0, 1, 0, 0, 1, 0, 1 };

        for( int i = 0; i < sprStar.Length; ++i ) {
            if( sprStar[ i ].gameObject.activeSelf == true ) {
                int rot = (i % 2 == 0) ? -1 : 1;
                sprStar[ i ].gameObject.transform.localRotation = Quaternion.AngleAxis( GetNowTime() * 100 * rot, Vector3.back );

                // While WAIT, each star eases toward 1.5 times its target with factor
                // 0.1*deltaTime, so it creeps outward slowly.
                if( starState == EffectGameEnd.STAR.WAIT ) {
                    int startNum = type == EffectGameEnd.END_TYPE.NORMAL_CLRAR ? 8 : 0;
                    int index = startNum + i;
                    Vector3 resPos = vec3_StarPos[ index ] * 1.5f;
                    sprStar[ i ].transform.localPosition = Vector3.Lerp( sprStar[ i ].transform.localPosition, resPos, 0.1f * Time.deltaTime );
                }
            }
        }
    }
    /// <summary>
    /// Same spin as the stars but with the opposite sign for a given index. During WAIT each box
    /// drifts toward 1.5 × vec3_StarPos[i].
    /// </summary>
    void ActionBox() {
        if( sprBox == null ) return;

        for( int i = 0; i < sprBox.Length; ++i ) {
            if( sprBox[ i ].gameObject.activeSelf == true ) {
                int rot = (i % 2 == 0) ? 1 : -1;
                sprBox[ i ].gameObject.transform.localRotation = Quaternion.AngleAxis( GetNowTime() * 100 * rot, Vector3.back );

                if( starState == EffectGameEnd.STAR.WAIT ) {
                    Vector3 resPos = vec3_StarPos[ i ] * 1.5f;
                    sprBox[ i ].transform.localPosition = Vector3.Lerp( sprBox[ i ].transform.localPosition, resPos, 0.1f * Time.deltaTime );
                }
            }
        }
    }
    /// <summary>
    /// Pops the title glyphs in over 1 s. Pass i scales glyph i and its mirror sprLbl.Length-1-i,
    /// each pass starting 0.1*i s later. For "clear", swichIndex is 3 and the passes cover the
    /// pairs (0,4), (1,3) and glyph 2.
    /// </summary>
    void Successs_Start() {
        float flashTime = 1f;
        float time = GetNowTime() - moveStartTime;
        int plus = 0;
        int swichIndex = Mathf.Max( 3, sprLbl.Length/2 + 1 );

        Vector3 nomralScale = Vector3.one;
        Vector3 effectScale = Vector3.one;

        for( int i = 0; i < swichIndex; ++i ) {
            float distance = 0.1f * i;
            float resTime = 0.2f;

            if( time > distance ) {
                // Each glyph grows over 0.2 s with an overshoot: scale = lerp(0,1,p) + sin(180p°).
                // At p = 0.5 that is 0.5 + 1 = 1.5, and at p = 1 it is 1 + 0 = 1. Lerp clamps p,
                // and after 0.2 s the scale snaps to one.
                float progress = (time - distance) / resTime;
                float deg = 180f * progress;
                float sin = Mathf.Sin( deg * Mathf.Deg2Rad );
                Vector3 moveVec = new Vector3( sin, sin, 0f );
                Vector3 nextScale = Vector3.Lerp( Vector3.zero, Vector3.one, progress ) + moveVec;

                if( time > distance + resTime ) {
                    nextScale = nomralScale;
                }

                sprLbl[ i ].transform.localScale = nextScale;

                // The mirror glyph is scaled only when its index is at least swichIndex. For
                // "fullcombo" (swichIndex 5), i = 0..3 also drive glyphs 8..5, so no glyph is
                // scaled twice.
                if( sprLbl.Length - 1 - i >= swichIndex ) {
                    int bottomIndex = sprLbl.Length - i - 1;
                    sprLbl[ bottomIndex ].transform.localScale = nextScale;
                }
            }
        }

        // From 0.5 s, the stars appear and ease toward their targets at 8*deltaTime. The first
        // star within 5 units, or any star once 1 s has passed, switches starState to WAIT and is
        // snapped. Later stars are not snapped because the state is already WAIT.
        if( time > flashTime/2f ) {
            int startIndex = type == EffectGameEnd.END_TYPE.NORMAL_CLRAR ? 8 : 0;

            for( int i = 0; i < sprStar.Length; ++i ) {
                int cnt = startIndex + i;
                sprStar[ i ].gameObject.SetActive( true );

                sprStar[ i ].transform.localPosition = Vector3.Lerp( sprStar[ i ].transform.localPosition                       , vec3_StarPos[ cnt ], 8f * Time.deltaTime );
                sprStar[ i ].transform.localScale = Vector3.Lerp( sprStar[ i ].transform.localScale, effectScale, 8f * Time.deltaTime );

                if( time > flashTime || Vector3.Distance( vec3_StarPos[ cnt ], sprStar[ i ].transform.localPosition ) < 5f ) {
                    if( starState != EffectGameEnd.STAR.WAIT ) {
                        starState = EffectGameEnd.STAR.WAIT;
                        sprStar[ i ].transform.localPosition = vec3_StarPos[ cnt ];
                        sprStar[ i ].transform.localScale = effectScale;
                    }
                }
            }
        }

        // Moves to SUCCESS_FLASH on the first frame past 1 s, so the sound effect plays once.
        // NORMAL_CLRAR gets GAME_CLEAR; full and perfect clears get GAME_PERFECT_CLEAR.
        if( time > flashTime ) {
            SetAction( EffectGameEnd.ACTION.SUCCESS_FLASH );

            switch( type ) {
            case EffectGameEnd.END_TYPE.NORMAL_CLRAR: RhythmGameManager.self.PlaySE( SoundConfig.SE_Type.GAME_CLEAR, false ); break;
            default:  RhythmGameManager.self.PlaySE( SoundConfig.SE_Type.GAME_PERFECT_CLEAR, false ); break;
            }
        }
    }

    /// <summary>
    /// Pulses the blur copies for 0.3 s. PingPong(50*time/0.3, 25) runs 0→25 degrees, so the scale
    /// peaks near 1 + sin 25° ≈ 1.42 at 0.15 s, then snaps back to one.
    /// </summary>
    void Successs_Flash() {

        float resTime = 0.3f;
        float time = GetNowTime() - moveStartTime;

        Vector3 nomralScale = Vector3.one;

        float sin = Mathf.Sin( Mathf.PingPong( 50f * time/resTime, 25f ) * Mathf.Deg2Rad );
        Vector3 moveVec = new Vector3( sin, sin, 0f );
        Vector3 nextScale = nomralScale + moveVec;

        for( int i = 0, cnt = sprLbl_Blur.Length; i < cnt; ++i ) {
            sprLbl_Blur[ i ].gameObject.SetActive( true );
            sprLbl_Blur[ i ].transform.localScale = nextScale;

            if( time > resTime ) {
                sprLbl_Blur[ i ].transform.localScale = nomralScale;
            }
        }

        // Boxes ease toward vec3_BoxPos and vec3_BoxScale at 10*deltaTime. On the final frame they
        // snap to the scale and to a position of 0.8 × vec3_BoxPos for FULL_CLEAR, or the full
        // vec3_BoxPos for PERFECT_CLEAR.
        if( sprBox != null ) {
            for( int i = 0; i < sprBox.Length; ++i ) {

                float tmpTime = type == EffectGameEnd.END_TYPE.FULL_CLEAR ? 0.8f : 1f;

                Vector3 resPos = Vector3.Lerp( Vector3.zero, vec3_BoxPos[ i ], tmpTime );

                sprBox[ i ].gameObject.SetActive( true );
                sprBox[ i ].gameObject.transform.localPosition = Vector3.Lerp( sprBox[ i ].transform.localPosition, vec3_BoxPos[ i ], 10f * Time.deltaTime );
                sprBox[ i ].gameObject.transform.localScale = Vector3.Lerp( sprBox[ i ].transform.localScale, vec3_BoxScale[ i ], 10f * Time.deltaTime );

                if( time > resTime ) {
                    sprBox[ i ].gameObject.transform.localPosition = resPos;
                    sprBox[ i ].gameObject.transform.localScale = vec3_BoxScale[ i ];
                }
            }
        }

        if( time > resTime ) {
            SetAction( EffectGameEnd.ACTION.SUCCESS_WAIT );
        }
    }

    /// <summary>
    /// Holds the finished title for one second.
    /// </summary>
    void Successs_Wait() {
        float waitTime = 1f;
        float time = GetNowTime() - moveStartTime;
        if( time > waitTime ) {
            SetAction( EffectGameEnd.ACTION.SUCCESS_END );
        }
    }

    void Successs_Wiat_Perfect() {
        float waitTime_ = 2f;
        float time_ = GetNowTime() - moveStartTime;
    }

    /// <summary>
    /// Blows the title and effects outward over 0.5 s. Alpha lerps toward 0 with t = time/0.5, so
    /// it reaches zero at 0.5 s, while scale and position ease at per-frame rates.
    /// </summary>
    void Successs_End() {
        float resTime = 0.5f;
        float time = GetNowTime() - moveStartTime;
        float progress = time / resTime;
        float alpha = 0f;

        Vector3 lblScale = Vector3.one * 3f;
        wgtLblHolder.alpha = Mathf.Lerp( wgtLblHolder.alpha, 0f, progress );
        wgtLblHolder.transform.localScale = Vector3.Lerp( wgtLblHolder.transform.localScale, lblScale, 10f * Time.deltaTime );

        // Stars fly to three times their target offset and grow to scale 3. Boxes below reach 2 ×
        // vec3_BoxPos and 3 × their scale.
        if( sprStar != null ) {
            int startIndex = type == EffectGameEnd.END_TYPE.NORMAL_CLRAR ? 8 : 0;

            for( int i = 0; i < sprStar.Length; ++i ) {
                int idnex = startIndex + i;
                float _alpha = 0;
                Vector3 endScale = Vector3.one * 3f;
                Vector3 endPos = vec3_StarPos[ idnex ] * 3f;

                sprStar[ i ].alpha = Mathf.Lerp( sprStar[ i ].alpha, _alpha, progress );
                sprStar[ i ].transform.localScale = Vector3.Lerp( sprStar[ i ].transform.localScale, endScale, 5f * Time.deltaTime );
                sprStar[ i ].transform.localPosition = Vector3.Lerp( sprStar[ i ].transform.localPosition, endPos, 5f * Time.deltaTime );
            }
        }

        if( sprBox != null ) {
            for( int i = 0; i < sprBox.Length; ++i ) {
                float _alpha = 0;
                Vector3 endScale = vec3_BoxScale[ i ] * 3f;
                Vector3 endPos = vec3_BoxPos[ i ] * 2f;

                sprBox[ i ].alpha = Mathf.Lerp( sprBox[ i ].alpha, _alpha, progress );
                sprBox[ i ].transform.localScale = Vector3.Lerp( sprBox[ i ].transform.localScale, endScale, 5f * Time.deltaTime );
                sprBox[ i ].transform.localPosition = Vector3.Lerp( sprBox[ i ].transform.localPosition, endPos, 5f * Time.deltaTime );
            }
        }

        if( sprLight != null ) {
            // Flare strength follows sin(180° × time/0.5): 0 at the start, 1 at 0.25 s, back to 0
            // at 0.5 s. It sets both alpha and the extra scale (1 + sin).
            float deg = 180f * (time / resTime);
            float sin = Mathf.Sin( deg * Mathf.Deg2Rad ) * 1f;

            float _alpha = sin;

            Vector3 resScale = Vector3.one + new Vector3( sin, sin, 0 );

            for( int i = 0; i < sprLight.Length; ++i ) {
                sprLight[ i ].gameObject.SetActive( true );
                sprLight[ i ].alpha = _alpha;
                sprLight[ i ].transform.localScale = resScale;
            }
        }

        if( time > resTime ) {
            SetAction( EffectGameEnd.ACTION.FADE_IN );
        }
            
    }

    /// <summary>
    /// Brings the failure banner in over 0.6 s. It fades in at 3*deltaTime and slides from screen
    /// height to centre. The slide factor time/0.6 - 0.2 is negative before 0.12 s, so Lerp clamps
    /// it and nothing moves until then.
    /// </summary>
    void Failure_Start() {

        float resTime = 0.6f;
        float time = GetNowTime() - moveStartTime;

        for( int i = 0; i < sprLbl.Length; ++i ) {
            float progress = time / resTime - 0.2f;

            float alpha = 1f;
            Vector3 resPos = new Vector3( -sprLbl[ i ].width/2f, 0, 0 );
            Vector3 resEulerAngle = Vector3.zero;

            sprLbl[ i ].alpha = Mathf.Lerp( sprLbl[ i ].alpha, alpha, 3f * Time.deltaTime );
            sprLbl[ i ].transform.localPosition = Vector3.Lerp( sprLbl[ i ].transform.localPosition, resPos, progress );

            // From 0.3 s to 0.4 s the tilt interpolates from vec3_LblEuler to upright.
            if( time > 0.3f ) {
                progress = (time - 0.3f)/(0.1f);
                Vector3 rotZ = Vector3.zero;

                // From 0.4 s the pivot flips to Right and x is mirrored to +width/2, which keeps
                // the same on-screen span while the right end becomes the hinge. A wobble of up to
                // 5 degrees (sin peak at 0.5 s) swings around it.
                if( time > 0.4f ) {
                    float progress_ = Mathf.Max( 0, (time - 0.4f)/(0.2f) );
                    float deg_ = 180f * progress_;
                    float sin_ = Mathf.Sin(deg_ * Mathf.Deg2Rad) * (5);
                    rotZ = new Vector3( 0, 0, -sin_ );

                    sprLbl[ i ].pivot = UIWidget.Pivot.Right;
                    sprLbl[ i ].transform.localPosition = resPos * -1f;
                }

                Vector3 resEuler = Vector3.Slerp( vec3_LblEuler, resEulerAngle, progress ) + rotZ;
                sprLbl[ i ].transform.localRotation = Quaternion.Euler( resEuler );
            }

            // On the final frame the pivot returns to Left at -width/2 with no rotation, which
            // occupies the same span.
            if( time > resTime ) {
                sprLbl[ i ].pivot = UIWidget.Pivot.Left;
                sprLbl[ i ].alpha = alpha;
                sprLbl[ i ].transform.localPosition = resPos;
                sprLbl[ i ].transform.localRotation = Quaternion.Euler( resEulerAngle );
            }
        }

        // アイコン
        if( time > 0.4f ) {
            // From 0.4 s the icon fades in over 0.2 s and eases down 50 units to vec3_IconPos,
            // then snaps there on the final frame.
            float progress = (time - 0.4f ) / (0.2f);
            float alpha = 1f;
            Vector3 endPos = vec3_IconPos;

            sprIcon.gameObject.SetActive( true );
            sprIcon.alpha = Mathf.Lerp( sprIcon.alpha, alpha, progress );
            sprIcon.transform.localPosition = Vector3.Lerp( sprIcon.transform.localPosition, endPos, 10f * Time.deltaTime );

            if( time > resTime ) {
                sprIcon.alpha = alpha;
                sprIcon.transform.localPosition = endPos;
            }
        }

        // Reached once, because the state changes, so the game-over voice plays a single time.
        if( time > resTime ) {
            SetAction( EffectGameEnd.ACTION.FAILUER_WAIT );
            RhythmGameManager.self.PlayVoice( SoundConfig.VOICE_Type.RHYTHMGAME_GAMEOVER );
        }
    }

    /// <summary>
    /// Holds the failure screen for two seconds.
    /// </summary>
    void Failure_Wait() {
        float waitTime = 2f;
        float time = GetNowTime() - moveStartTime;
        float progress = time / (waitTime);
        if( time > waitTime ) {
            SetAction( EffectGameEnd.ACTION.FAILUER_END );
        }
    }

    /// <summary>
    /// Drops the banner off screen over 1 s. It rotates back toward vec3_LblEuler and falls toward
    /// -screen height at an accelerating rate. At 0.5 s the position factor is (0.2 + 0.3*30)*dt =
    /// 9.2*dt and the fade factor 30*dt, and fading begins only after 0.2 s.
    /// </summary>
    void Failure_End() {

        float resTime = 1f;
        float time = GetNowTime() - moveStartTime;
        float progress = time / resTime;

        float alpha = 0f;
        Vector3 resEulerAngle = vec3_LblEuler;

        for( int i = 0; i < sprLbl.Length; ++i ) {
            Vector3 resPos = new Vector3( sprLbl[ i ].transform.localPosition.x, -NGUITools.screenSize.y, 0f );

            float addTime = Mathf.Max( 0, (time - 0.2f) );
            float addTime2 = Mathf.Max(0, (time - 0.2f));
            sprLbl[ i ].transform.localRotation = Quaternion.Slerp( sprLbl[ i ].transform.localRotation, Quaternion.Euler( resEulerAngle ), 1f * Time.deltaTime );

            sprLbl[ i ].transform.localPosition = Vector3.Lerp(sprLbl[i].transform.localPosition, resPos, (0.2f + addTime * 30f) * Time.deltaTime);
            sprLbl[ i ].alpha = Mathf.Lerp( sprLbl[ i ].alpha, alpha, (addTime2 * 100f) * Time.deltaTime );
        }

        // The branch opens at 0.15 s, but progress_ is negative until 0.2 s and the Lerp/Slerp
        // calls clamp it. The icon therefore holds at vec3_IconPos, then over 0.2 s tilts to
        // vec3_LblEuler, drops 100 units and fades out.
        if( time > 0.15f ) {
            float progress_ = (time - 0.2f ) / (0.2f);
            float alpha_ = 0;
            Vector3 resEuler = vec3_LblEuler;
            Vector3 resPos = vec3_IconPos + Vector3.down * 100f;

            sprIcon.transform.localRotation = Quaternion.Slerp( Quaternion.Euler( Vector3.zero ), Quaternion.Euler( resEuler ), progress_ );
            sprIcon.transform.localPosition = Vector3.Lerp( vec3_IconPos, resPos, progress_ );
            sprIcon.alpha = Mathf.Lerp( 1f, alpha_, progress_ );

        }

        if( time > resTime ) {
            SetAction( EffectGameEnd.ACTION.FADE_IN );
        }
    }

    /// <summary>
    /// Raises the fade sprite to full alpha over fadeTime, 0.3 s for clears and 0.1 s for failures.
    /// t = time/fadeTime reaches 1 at the end, then the state becomes END.
    /// </summary>
    void Fade_In() {
        float resTime = fadeTime;
        float time = GetNowTime() - moveStartTime;
        float progress = time / resTime;

        sprFade_In.alpha = Mathf.Lerp( sprFade_In.alpha,1f, progress );

        if( time > resTime ) {
            SetAction( EffectGameEnd.ACTION.END );
        }
    }

    /// <summary>
    /// True once the current state has run longer than actionTime (default 1).
    /// </summary>
    bool CheckActionTime() {
        float nowTime = GetNowTime();
        return nowTime - moveStartTime > actionTime;
    }

    /// <summary>
    /// Resets the elapsed-time origin along with the state. Calling it again with the same state
    /// restarts that state's timing.
    /// </summary>
    public void SetAction( EffectGameEnd.ACTION action_ ) {
        moveStartTime = GetNowTime();
        action = action_;
    }

    public void SetActionTime( float actionTime_ ) {
        actionTime = actionTime_;
    }

    /// <summary>
    /// True only after Fade_In has finished and the state is END.
    /// </summary>
    public bool GetEnd() {
        return (action == EffectGameEnd.ACTION.END);
    }
}
