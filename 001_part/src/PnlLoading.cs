/*
 * Runs a loading overlay as a state machine stepped from Update. StartLoad shows the overlay and
 * spins its blocks in a staggered loop. EndLoad lets the spin continue until at least half a
 * second has passed since StartLoad, then fades the overlay out. Once the alpha reaches zero, it
 * unloads unused assets, hides the overlay and parks in LOAD_END_WAIT, which GetLoadEnd reports.
 */
using UnityEngine;

public class PnlLoading : MonoBehaviour {
    private enum ACTION
    {
        NONE = 0,   // なし
        LOAD,        // ロード中
        LOAD_ENDSTART,// ロード終了開始
        LOAD_END,
		LOAD_END_WAIT,
    }
    const float actionTime = 0.5f;
	public static PnlLoading self;

	[SerializeField]
	private		GameObject		alphaObg;

    [SerializeField]
    private		UISprite[]		spr_loadBlock = new UISprite[7];

	private		float			actionStartTime		= 0;
	private		float			loadStartTime		= 0;
	private		ACTION			action				= ACTION.NONE;

	// Use this for initialization
	void Awake () {
		self = this;
		alphaObg.SetActive(false);
	}

	void Start () {

	}

    // Update is called once per frame
    void Update () {
		NowAction();
	}


    private void NowAction()
    {
        switch(action)
        {
            case ACTION.NONE: break;
            case ACTION.LOAD: Load(); break;
		case ACTION.LOAD_ENDSTART: Load(); Load_EndStart (); break;
		case ACTION.LOAD_END: Load (); Load_End ();  break;
		case ACTION.LOAD_END_WAIT: Load_End_Wait ();  break;

        }
    }

    /// <summary>
    /// ロード時
    /// </summary>
    private void Load()
    {
		// 回転する速度
		float spaceTime = 0.4f;
		// 回転しきるまでの時間
		float rotationEndTime = 1.0f;
		// Block i starts i*0.4 s after actionStartTime and turns a full 360 degrees clockwise over
		// 1 s.
		for( int i = 0; i < spr_loadBlock.Length; ++i)
		{
			float block_time = i * spaceTime;
			float elapsed = Mathf.Max( 0, Time.realtimeSinceStartup - ( actionStartTime + block_time));	// まだ回転開始すんじゃねぇよ
			float rote = Mathf.Min( 360, 360 * (elapsed / rotationEndTime));

			Vector3 eulerAngles = new Vector3( 0, 0, -rote );
			Quaternion localRot = Quaternion.Euler( eulerAngles);

			spr_loadBlock[i].transform.localRotation = localRot;
		}

		float end = (Time.realtimeSinceStartup - actionStartTime);
		// With seven blocks, one cycle lasts 7*0.4+1 = 3.8 s, after which the stagger restarts
		// from the current time.
		if( spr_loadBlock.Length * spaceTime + rotationEndTime < end) {
			actionStartTime= Time.realtimeSinceStartup;
		}
    }

    /// <summary>
    /// ロード終了開始
    /// </summary>
    private void Load_EndStart()
    {
		// Measured from loadStartTime, so the overlay stays up for at least actionTime (0.5 s)
		// even when EndLoad is called sooner.
		float offset = Time.realtimeSinceStartup - loadStartTime;
		if( offset > actionTime)
		{
			SetAction( ACTION.LOAD_END);
			TweenAlpha.Begin( alphaObg, 0.3f, 0f);

		}
    }
	private void Load_End()
	{
		// Once the fade reaches zero, the overlay is hidden and its alpha set back to 1, ready for
		// the next StartLoad.
		if( alphaObg.GetComponent<UIWidget>().alpha <= 0) {
			Resources.UnloadUnusedAssets();
			SetAction( ACTION.LOAD_END_WAIT);
			alphaObg.SetActive( false);
			alphaObg.GetComponent<UIWidget>().alpha = 1;
		}
	}

	private void Load_End_Wait()
	{
	}

	public void StartLoad()
	{
		// すでに回転中？
		if( alphaObg.activeSelf) return;

		SetAction( ACTION.LOAD);
		loadStartTime = Time.realtimeSinceStartup;
		actionStartTime = Time.realtimeSinceStartup;

		alphaObg.GetComponent<TweenAlpha>().enabled = false;
		alphaObg.GetComponent<TweenAlpha>().from = 1f;
		alphaObg.SetActive( true);
	}
    public void EndLoad()
    {
        SetAction(ACTION.LOAD_ENDSTART);
	}

	private void SetAction( ACTION action_)
	{
		action = action_;
	}

	public bool GetLoadEnd()
	{
		// False while idle in NONE and throughout loading; it stays true until the next StartLoad.
		return (action == ACTION.LOAD_END_WAIT);
	}




}
