/*
 * Shows the judgement sprite and a hit effect group for one tap. Start reads the fever mode and
 * whether a long-note object was handed in through GetLongNotes. ChangeEffect then picks the group
 * and sprite for the judgement, and Update runs one of three animations each frame. Long effects
 * last until the note object is gone, while the others are destroyed on a timer.
 */
using UnityEngine;
using static AppConfig;

public class TapEffect : EffectBase
{
    [SerializeField]
    GameObject wgt_Normal;
    [SerializeField]
    GameObject wgt_Fever;
    [SerializeField]
    GameObject wgt_Long;

    [SerializeField]
    ParticleSystem particle_Long;

    [SerializeField]
    GameObject obj_Starsmall;
    [SerializeField]
    GameObject obj_StarTale;

    [SerializeField]
    UISprite sprJudge;          // 判定の画像

    Vector3 movelblPos;         // lblの移動後の座標
    float lblAlpha;

    bool feveMode;              // fever状態か
    bool longMode;              // longか
    GameObject longobj_;
    float destroyPlus;

	void Start()
	{
        _Start();
        // Fever mode stretches every lifetime by 1 s, so a normal effect is destroyed after 1 s
        // and a fever one after 2 s.
        destroyPlus = NotesManager.self.GetFeverMode() ? 1.0f : 0.0f;

		feveMode = NotesManager.self.GetFeverMode();
        // longMode is set only here, so GetLongNotes must be called before Start runs for the
        // effect to count as long.
        longMode = longobj_ != null ? true : false;
        
        ChangeEffect();

        if( !longMode ) Destroy( gameObject, 1.0f + destroyPlus );
    }

    void Update()
    {
		_Update();
        // Update checks long before fever, while ChangeEffect checks fever before long. A long
        // note in fever mode therefore shows the fever group but runs LongEffect.
        if( longMode ) LongEffect();
        else if( feveMode ) FeverEffect();
        else NormalEffect();
    }

    void NormalEffect()
    {
        if( GetNowTime() < 0.4f )
        {
            // Scale is sin(180°·t/0.5) until 0.4 s, giving 1 at 0.25 s and about 0.59 at 0.4 s,
            // where it stays. From 0.4 s the targets switch to alpha 0 and y 300, so the label
            // drifts up and fades.
            float time = 180.0f * GetNowTime()/0.5f;
            float lerp = Mathf.Sin( time * Mathf.PI/180.0f );
            Vector3 lerp2 = new Vector3( lerp, lerp, 1.0f );
            sprJudge.transform.localScale = lerp2;
        }else if( GetNowTime() < 0.8f ){
            lblAlpha = 0.0f;
            movelblPos = new Vector3( -50.0f, 300.0f, 1.0f);
        }

        // Each frame closes 20% of the gap to the targets first set in ChangeEffect, so the speed
        // depends on frame rate.
        sprJudge.transform.localPosition = Vector3.Lerp( sprJudge.transform.localPosition, movelblPos, 0.2f );
        sprJudge.alpha = Mathf.Lerp( sprJudge.alpha, lblAlpha, 0.2f );

        if( !wgt_Normal.activeSelf ) return;
    }

    void LongEffect()
    {
        if( GetNowTime() < 0.4f )
        {
            float time = 180.0f * GetNowTime()/0.5f;
            float lerp = Mathf.Sin( time * Mathf.PI/180.0f );
            Vector3 lerp2 = new Vector3( lerp, lerp, 1.0f );
            sprJudge.transform.localScale = lerp2;
        }else if( GetNowTime() < 0.8f ){
            lblAlpha = 0.0f;
            movelblPos = new Vector3( -50.0f, 300.0f, 1.0f);
        }

        sprJudge.transform.localPosition = Vector3.Lerp( sprJudge.transform.localPosition, movelblPos, 0.2f );
        sprJudge.alpha = Mathf.Lerp( sprJudge.alpha, lblAlpha, 0.2f );

        // Once the long-note object is gone, the long group is hidden. The effect is destroyed
        // after 1 s plus the fever extension. A destroyed Unity object compares equal to null
        // here.
        if( longobj_ == null )
        {
            wgt_Long.gameObject.SetActive( false );
            if( 1.0f + destroyPlus < GetNowTime() )
            {
                Destroy( gameObject );
            }
        }
    }

    void FeverEffect()
    {
        if( GetNowTime() < 1.0f )
        {
            if( GetNowTime() < 0.4f )
            {
                float time = 180.0f * GetNowTime()/0.5f;
                float lerp = Mathf.Sin( time * Mathf.PI/180.0f );
                Vector3 lerp2 = new Vector3( lerp, lerp, 1.0f );
                sprJudge.transform.localScale = lerp2;
            }else if( GetNowTime() < 0.8f ){
                lblAlpha = 0.0f;
                movelblPos = new Vector3( -50.0f, 300.0f, 1.0f);
            }

            sprJudge.transform.localPosition = Vector3.Lerp( sprJudge.transform.localPosition, movelblPos, 0.2f );
            sprJudge.alpha = Mathf.Lerp( sprJudge.alpha, lblAlpha, 0.2f );

            Vector3 startPos = GetStartPos();
            // The tail follows CalcCurve from an x offset of -200 minus the start x, and the small
            // star is kept on top of it. After 1 s the tail hides and only the small star shows.
            Vector2 tail_Move = CalcCurve( new Vector2( -200.0f - startPos.x, 0.0f ), GetNowTime() );
            obj_StarTale.transform.localPosition = new Vector3( tail_Move.x, tail_Move.y, 0.0f );
            obj_Starsmall.transform.localPosition = obj_StarTale.transform.localPosition;
        }else{
            obj_Starsmall.SetActive( true );
            obj_StarTale.SetActive( false );
        }
    }

    void ChangeEffect()
    {
        lblAlpha = 1.0f;
        movelblPos = new Vector3( -50.0f, 100.0f, 1.0f);

        wgt_Normal.SetActive( false );
        wgt_Fever.SetActive( false );
        wgt_Long.SetActive( false );
        obj_StarTale.SetActive( false ) ;

        GameObject effectGroup = null;              // どの判定をみせるか
        GameObject tailStar = null;

        Vector3 startPos = GetStartPos();
        // The target is a fixed point shifted by the start position. For a start of (100, 50) it
        // is (-360, 438, 0).
        SetTargetPos( new Vector3( -260.0f - startPos.x, 488.0f - startPos.y, 0.0f ) );          // 分かれて表示される「Score」の表示位置用

        // fevermode分け
        if( feveMode ){
            effectGroup = wgt_Fever;
            tailStar = obj_StarTale;
        }
        else if( longMode ) {
            effectGroup = wgt_Long;
        }
        else {
            effectGroup = wgt_Normal;
        }

        bool ActiveBool = false;
        bool LineEffect = false;
        // Perfect and good show the effect group and the fever tail. Miss and out set "ui_miss"
        // with both hidden. Any other judgement keeps the current sprite name and leaves the
        // groups hidden.
        switch( GetJudge() ) {
            case (int)TAP_JUDGE.TAP_PERFECT:
                sprJudge.spriteName = "ui_perfect";
                ActiveBool = true;
                LineEffect = true;
                break;
            case (int)TAP_JUDGE.TAP_GOOD:
                sprJudge.spriteName = "ui_good";
                ActiveBool = true;
                LineEffect = true;
                break;
            case (int)TAP_JUDGE.TAP_MISS:
            case (int)TAP_JUDGE.TAP_OUT:
                sprJudge.spriteName = "ui_miss";
                ActiveBool = false;
                LineEffect = false;
                break;
        }

        if( effectGroup != null ) effectGroup.SetActive( ActiveBool );
        if( tailStar != null ) tailStar.SetActive( ActiveBool );
    }

    public void GetLongNotes( GameObject obj_ )
    {
        // Read in Start to choose long mode, and in LongEffect to detect the end of the note.
        longobj_ = obj_;
    }
}
