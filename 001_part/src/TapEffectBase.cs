/*
 * Shared base for tap effects. Init turns a judgement and a lane index into label text, an effect
 * colour and a sprite name. It stores both values for subclasses to read through GetJudge and
 * GetLane. Start and Update are empty virtual hooks for subclasses.
 */
using UnityEngine;

public class TapEffectBase : MonoBehaviour {
    protected enum Judge
    {
        TAP_PERFECT = 0,
        TAP_GOOD,
        TAP_BAD,
    };
    protected enum Lane
    {
        TAP_LEFT = 0,
        TAP_CENTER,
        TAP_RIGHT,
    };
    [SerializeField]
    protected const float destroyTime = 1.0f;                // 消えるまでの時間
    [SerializeField]
    protected UISprite sprTapEffect;

    [SerializeField]
    protected UILabel lblTapEffect;

    int judge;              // たたいた時の判定
    int lane;               // 現在のレーン

	// Use this for initialization
	public void Init (int judge_ = 0, int lane_ = 0)
    {
        // 判定
        switch( (Judge)judge_ ) {
            // perfect
            case Judge.TAP_PERFECT:
                // Judgements 0, 1 and 2 give Perfect in red, Good in yellow and Bad in blue. Other
                // values leave the label unchanged.
                lblTapEffect.text = "Perfect";
                lblTapEffect.effectColor = Color.red;
                break;
            // good
            case Judge.TAP_GOOD:
                lblTapEffect.text = "Good";
                lblTapEffect.effectColor = Color.yellow;
                break;
            //bad
            case Judge.TAP_BAD:
                lblTapEffect.text = "Bad";
                lblTapEffect.effectColor = Color.blue;
                break;
        }

        switch( (Lane)lane_ ) {
            case Lane.TAP_LEFT:
                // Lanes 0, 1 and 2 pick the left, centre and right sprite. Other lanes keep the
                // current sprite.
                sprTapEffect.spriteName = "MUSIC_TOUCH_BOLL_TAM";
                break;
            case Lane.TAP_CENTER:
                sprTapEffect.spriteName = "MUSIC_TOUCH_BOLL_MAR 1";
                break;
            case Lane.TAP_RIGHT:
                sprTapEffect.spriteName = "MUSIC_TOUCH_BOLL_CLAP";
                break;
        }

		// Both values are stored even when no case matched. Without an Init call both stay 0.
		this.judge = judge_;
        this.lane = lane_;
	}

    // Use this for initialization
    protected virtual void Start () {
    }

    // Update is called once per frame
    protected virtual void Update () {
    }

    // ---------------------------------------------- //

    /*
     * @ Method     GetJudge
     *
     * @ brief      たたいた時の判定
     *
     * @ return     int                 判定
     */
    public int GetJudge() { return judge; }

    /*
     * @ Method     GetLane
     *
     * @ brief      レーンの場所
     *
     * @ return     int                 レーンの場所
     */
    public int GetLane() { return lane; }
}
