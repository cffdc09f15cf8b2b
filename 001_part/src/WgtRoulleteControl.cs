/*
 * Runs a two-wheel roulette. StartRoulette turns the target item ids into stop angles, resets both
 * wheels and enters OUT_ROLL, where both wheels speed up. The outer wheel reaches top speed,
 * decelerates once inside its stop window and stops, which moves play to IN_ROLL. The inner wheel
 * then does the same, reports the result and enters RESULT. NextRoulette fills the eight item and
 * rate panels and returns to NONE, where both wheels drift slowly. A tick sound plays every 45
 * degrees, and the play flag gates the hit effects and the item covers.
 */
using UnityEngine;

public class WgtRoulleteControl : MonoBehaviour{
    /// <summary>
    /// ルーレット動作用定数
    /// </summary>
    private const float MAXROLLSPEED = 9.9f;                // ルーレット最大スピード
    /// <summary>
    /// Speeds are in degrees per 1/60 s, because they are multiplied by deltaTime * 60 when
    /// applied. The rate constants are per second, so going from 0 to 9.9 takes 9.9 / 6 = 1.65 s.
    /// </summary>
    private const float ACCELERATION_ROLL_SPEED = 6.0f;     // ルーレット加速速度
    /// <summary>
    /// Used by the outer wheel only. It takes 9.9 / 2.4 = 4.125 s to stop and turns about 297 *
    /// 4.125 ≈ 1225 degrees, more than three turns, after it starts to stop.
    /// </summary>
    private const float DECELERATION_ROLL_SPEED = 2.4f;     // ルーレット減速速度
    private const float DEFAULT_ROLL_SPEED = 6.0f;          // ルーレットのデフォルトの回転数

    /// <summary>
    /// ルーレットの動作フェーズ
    /// </summary>
    enum RoulettePhase
    {
        /// <summary>
        /// Idle: both wheels drift in opposite directions at 6 degrees per second.
        /// </summary>
        NONE,
        OUT_ROLL,
        IN_ROLL,
        RESULT,
    }

    // ルーレットの動作フェーズ
    RoulettePhase roulettePhase;

    // ルーレットのオブジェクト
    [SerializeField]
    private GameObject[] wgtRoulette = new GameObject[2];

    // 動作するルーレットのオブジェクト
    GameObject PlayRouletteObj_Outside;
    /// <summary>
    /// Index 0 of wgtRoulette is the outer wheel and index 1 the inner one. The arrays rolette,
    /// intervalSE, nextID, hitEffect and hitParticleEffect follow the same order.
    /// </summary>
    GameObject PlayRouletteObj_Inside;

    // ルーレットの選択画像
    [SerializeField]
    private UISprite[] sprItemPanel = new UISprite[8];
    [SerializeField]
    private UISprite[] sprRatePanel = new UISprite[8];

    [SerializeField]
    private UISprite sprRouletteCenter;

    [SerializeField]
    private UISprite sprRouletteTitle;

    [SerializeField]
    private GameObject flashEffectObj;

    // rouletteの種類
    int rouletteType;

    //ルーレットの板(大、小)
    [SerializeField]
    private GameObject[] sprRouletteBoard = new GameObject[2];

    //FEVERルーレットの枠
    [SerializeField]
    private GameObject[] sprFeverFrame = new GameObject[2];

    //当たった時に表示されるエフェクトオブジェクト
    [SerializeField]
    private GameObject[] hitEffect = new GameObject[2];

    [SerializeField]
    private GameObject[] hitParticleEffect = new GameObject[2];

    //外部、内部こ次回ルーレットのIDをセット
    int[] nextID = new int[2];

    /// <summary>
    /// ルーレットの情報
    /// 回転数
    /// 止まる角度
    /// 止まる時true
    /// </summary>
    class RouletteData
    {
        public float rollSpeed;
        public float stopAngle;
        /// <summary>
        /// Set once the wheel enters its stop window at top speed; from then on the wheel only
        /// decelerates.
        /// </summary>
        public bool rollStop;
    }

    /// <summary>
    /// StartRoulette replaces these with new objects, so no speed or stop flag carries over between
    /// spins.
    /// </summary>
    RouletteData[] rolette = new RouletteData[2];

    /// <summary>回転音を鳴らすタイミング</summary>
    private float[] intervalSE = new float[2];

    /// <summary>ルーレット催行中か</summary>
    private bool roulettePlay;

    private bool specialMode;

    /// <summary>左右交互に回す為のカウンター</summary>
    int RouletteCnt;

    /// <summary>アイテムカバースクリプト</summary>
    SprItemCover[] sprItemCover;

    void Start()
    {
        //フィーバールーレットの枠をOFF
        sprFeverFrame[0].SetActive(false);
        sprFeverFrame[1].SetActive(false);

        // ルーレットを動かすオブジェクトをセット
        PlayRouletteObj_Outside = wgtRoulette[0];
        PlayRouletteObj_Inside = wgtRoulette[1];

        //ルーレット情報格納変数の初期化
        for (int roulette_num = 0; roulette_num < rolette.Length; roulette_num++)
        {
            rolette[roulette_num] = new RouletteData();
            rolette[roulette_num].rollSpeed = 0.1f;
            rolette[roulette_num].rollStop = false;
        }

        //子オブジェクトの描画優先度を変更しているので、ここで取得
        sprItemCover = GetComponentsInChildren<SprItemCover>();

        // GetComponentsInChildren skips inactive objects, so only covers that are active at this
        // point are found; all of them are then hidden. NextRoulette pairs them with sprItemPanel
        // by index.
        for (int cnt = 0; cnt < sprItemCover.Length; cnt++)
        {
            sprItemCover[cnt].SetCoverActive(false);
        }

    }

    /// <summary>
    /// ルーレットコントロールの初期設定
    /// </summary>
    public void Init(int type_id)
    {
        //ルーレットの種類
        rouletteType = type_id;
    }

    /// <summary>
    /// ルーレットの開始
    /// </summary>
    /// <param name="next_id">回転後のアイテムID</param>
    public void StartRoulette(int[] next_id)
    {
        //ルーレット情報格納変数の初期化
        for (int roulette_num = 0; roulette_num < rolette.Length; roulette_num++)
        {
            rolette[roulette_num] = new RouletteData();
            rolette[roulette_num].rollSpeed = 0.0f;
            rolette[roulette_num].rollStop = false;
        }

        //受け取ったパラメータをセット
        nextID = next_id;

        // Called twice in this order. StopAngle alternates its index, so the first call uses
        // nextID[0] and the outer hit effect, and the second uses nextID[1] and the inner one.
        rolette[0].stopAngle = StopAngle(155, "single");
        rolette[1].stopAngle = StopAngle(50, "single");


        //intervalSEの初期値セット
        intervalSE[0] = PlayRouletteObj_Outside.transform.localEulerAngles.z - 45.0f;
        // The first tick sounds 45 degrees into each wheel's travel: below the current angle for
        // the outer wheel, which turns negatively, and above it for the inner wheel.
        intervalSE[1] = PlayRouletteObj_Inside.transform.localEulerAngles.z + 45.0f;

        roulettePhase = RoulettePhase.OUT_ROLL;

    }

    /// <summary>
    /// ルーレット動作
    /// </summary>
    void Update () {
        switch (roulettePhase)
        {
            //待機状態
            case RoulettePhase.NONE:

                //内側のルーレットを遅く動かす
                wgtRoulette[0].transform.localEulerAngles -= new Vector3(0,0,0.1f * Time.deltaTime * 60.0f);
                // 0.1 * deltaTime * 60 is 0.1 degree per 1/60 s, which is 6 degrees per second at
                // any frame rate.
                wgtRoulette[1].transform.localEulerAngles += new Vector3(0, 0, 0.1f * Time.deltaTime * 60.0f);

                break;
            // 外側ルーレットの回転
            case RoulettePhase.OUT_ROLL:

                //外側回転動作の実行
                RouletteOutsideUpdate();

                //内側回転動作の実行
                RouletteInsideUpdate();

                break;
            // 内側ルーレットの回転
            case RoulettePhase.IN_ROLL:

                //内側回転動作の実行
                RouletteInsideUpdate();

                break;
        }

	
	}

    /// <summary>
    /// 外側ルーレット回転
    /// </summary>
    void RouletteOutsideUpdate()
    {
 
        // 停止角度
        float stopUnder = rolette[0].stopAngle - 5.0f;
        // The stop window spans 10 degrees; at top speed the outer wheel moves 9.9 degrees per
        // 1/60 s.
        float stopUpper = rolette[0].stopAngle + 5.0f;


        // localEulerAngles.z stays in 0..360. When this step would go below zero, the angle wraps
        // to near 360, so the tick threshold is raised by 360 to match. Example: at z = 5 with a
        // threshold of -40 and a step of 9.9, the check is -4.9, the threshold becomes 320 and z
        // becomes 355.1.
        float checkAngle = PlayRouletteObj_Outside.transform.localEulerAngles.z - rolette[0].rollSpeed * Time.deltaTime * 60.0f;
 
  
        //上記処理で360°を超える場合の補正
        if (checkAngle < 0.0f)
            intervalSE[0] += 360.0f;

        PlayRouletteObj_Outside.transform.localEulerAngles -= new Vector3(0, 0, rolette[0].rollSpeed * Time.deltaTime * 60.0f); 
        
        //intervalSEで定められた角度に達した場合に、ルーレット回転音を鳴らす
        if (PlayRouletteObj_Outside.transform.localEulerAngles.z <= intervalSE[0])
        {
            //ルーレット回転中のSEを鳴らし、次のSE発生角度
            PnlRouletteControl.self.PlaySE(SoundConfig.SE_Type.ROULETTE_ROLL);
            // The next tick is set 45 degrees further along.
            intervalSE[0] = PlayRouletteObj_Outside.transform.localEulerAngles.z - 45.0f;
        }

        //ルーレットが止まる時
        if (rolette[0].rollStop)
        {
            //ルーレットの回転数を減速する
            rolette[0].rollSpeed -= DECELERATION_ROLL_SPEED * Time.deltaTime;

            //回転数が止まる条件以下になったら外側ルーレットに関する情報を初期化する
            if (rolette[0].rollSpeed < 0.0f)
            {
                //内側動作フェーズへ移行する
                rolette[0].rollSpeed = 0;
                // rollStop is cleared so this branch does not run again, and the phase change
                // below ends further outer updates.
                rolette[0].rollStop = false;

                PnlRouletteControl.self.PlaySE(SoundConfig.SE_Type.ROULETTE_STOP);

                // Hit particles and the hit burst run only while the play flag is set.
                if (roulettePlay)
                {
                    //パーティクルの再生
                    hitParticleEffect[0].GetComponent<ParticleSystem>().Play();
                    //ルーレットヒットエフェクトを表示する
                    hitEffect[0].GetComponent<WgtRouletteHitEffect>().StartHitEffect();
                }

                //光のエフェクト
                flashEffectObj.SetActive(true);
                flashEffectObj.GetComponent<UISprite>().alpha = 0.0f;
                // The flash is made visible and fades in from alpha 0 over 0.1 s.
                TweenAlpha.Begin(flashEffectObj, 0.1f, 1.0f);

                roulettePhase = RoulettePhase.IN_ROLL;
            }
        }
        //ルーレットが最大スピードを超えていない場合
        else if (rolette[0].rollSpeed < MAXROLLSPEED)
        {
            //増速処理
            rolette[0].rollSpeed += ACCELERATION_ROLL_SPEED * Time.deltaTime;
        }else
        {
            rolette[0].rollSpeed = MAXROLLSPEED;

            //設定された角度の範囲内に自身がいる場合に、自身の回転をすぐ終わるようにする
            if (stopUnder <= PlayRouletteObj_Outside.transform.localEulerAngles.z &&
                PlayRouletteObj_Outside.transform.localEulerAngles.z <= stopUpper)
            {
                // From the next frame the outer wheel decelerates. SprItemCover reads this flag
                // through GetRouletteMaxSpeed.
                rolette[0].rollStop = true;
            }
            
        }

    }

    /// <summary>
    /// 内側ルーレット回転
    /// </summary>
    void RouletteInsideUpdate()
    {
        // 停止角度
        float stopUnder = rolette[1].stopAngle - 5.0f;
        float stopUpper = rolette[1].stopAngle + 5.0f;

        // Mirror of the outer wrap: the inner wheel turns positively, so a step past 360 lowers
        // the tick threshold by 360.
        float checkAngle = PlayRouletteObj_Inside.transform.localEulerAngles.z + rolette[1].rollSpeed * Time.deltaTime * 60.0f;

        //初期値　最小時補正
        if (360.0f < checkAngle)
            intervalSE[1] -= 360.0f;

        PlayRouletteObj_Inside.transform.localEulerAngles += new Vector3(0, 0, rolette[1].rollSpeed * Time.deltaTime * 60.0f);

        //intervalSEで定められた角度に達した場合に、ルーレット回転音を鳴らす
        if (intervalSE[1] <= PlayRouletteObj_Inside.transform.localEulerAngles.z)
        {
            //ルーレット回転中のSEを鳴らし、次のSE発生角度
            PnlRouletteControl.self.PlaySE(SoundConfig.SE_Type.ROULETTE_ROLL);
            intervalSE[1] = PlayRouletteObj_Inside.transform.localEulerAngles.z + 45.0f;
        }

        //ルーレットが止まる時
        if (rolette[1].rollStop)
        {
            //ルーレットの回転数を減速する
            rolette[1].rollSpeed -= 0.16f * Time.deltaTime * 60.0f;

            //回転数が止まる条件以下になったら外側ルーレットに関する情報を初期化する
            if (rolette[1].rollSpeed < 0.0f)
            {

                PnlRouletteControl.self.PlaySE(SoundConfig.SE_Type.ROULETTE_STOP);

                if (roulettePlay)
                {
                    //パーティクルの再生
                    hitParticleEffect[1].GetComponent<ParticleSystem>().Play();
                    //ルーレットヒットエフェクトを表示する
                    hitEffect[1].GetComponent<WgtRouletteHitEffect>().StartHitEffect();
                }
                // rollSpeed is set to 0 but rollStop stays set; StartRoulette replaces the data
                // before the next spin.
                rolette[1].rollSpeed = 0;

                //光のエフェクト
                flashEffectObj.SetActive(true);
                flashEffectObj.GetComponent<UISprite>().alpha = 0.0f;
                TweenAlpha.Begin(flashEffectObj, 0.1f, 1.0f);

                //ルーレット演出の終了
                PnlRouletteControl.self.resultRolette();

                // Update has no RESULT case, so both wheels stay still until NextRoulette sets
                // NONE.
                roulettePhase = RoulettePhase.RESULT;
            }
        }
        //ルーレットが最大スピードを超えていない場合
        else if (rolette[1].rollSpeed < MAXROLLSPEED)
        {
            //増速処理
            rolette[1].rollSpeed += ACCELERATION_ROLL_SPEED * Time.deltaTime;
        }
        else
        {
            // In OUT_ROLL the inner wheel stays at top speed without testing its stop window.
            rolette[1].rollSpeed = MAXROLLSPEED;

            //フェーズがIN_ROLLの場合に、回転を停止するか判定する
            if (roulettePhase == RoulettePhase.IN_ROLL)
            {
                //設定された角度の範囲内に自身がいる場合に、自身の回転をすぐ終わるようにする
                if (stopUnder <= PlayRouletteObj_Inside.transform.localEulerAngles.z &&
                    PlayRouletteObj_Inside.transform.localEulerAngles.z <= stopUpper)
                {
                    // After this the inner wheel loses 0.16 per 1/60 s, which is 9.6 per second,
                    // and stops about 1.03 s later after roughly 306 more degrees.
                    rolette[1].rollStop = true;
                }
            }
        }
    }


    //ルーレットの当たり位置の設定（左右交互にセットする）
    float StopAngle (int stopAngle,string roulette_type)
    {
        float setAngle = 0;

        //停止するルーレットに対応したIDから角度を決める
        setAngle = nextID[RouletteCnt] * 45;

        // Only "single" calls show and turn the hit effect, and they point it at the slot angle
        // before the offset is added.
        if (roulette_type == "single")
        {
            hitEffect[RouletteCnt].SetActive(true);
            hitEffect[RouletteCnt].transform.localEulerAngles = new Vector3(0,0,-setAngle);
            hitEffect[RouletteCnt].transform.localEulerAngles = new Vector3(0,0,-setAngle);
        }

        // Each of the eight slots spans 45 degrees. Example: nextID[0] = 5 with an offset of 155
        // gives 225 + 155 = 380, which wraps to 20, and the hit effect is turned to z = -225.
        setAngle += stopAngle;

        // A single subtraction of 360 handles every sum below 720.
        if (360.0f <= setAngle)
        {
            setAngle -= 360.0f;
        }

        // RouletteCnt alternates 0, 1, 0 and so on. It starts at 0 and each StartRoulette makes
        // two calls, so each index stays paired with the same wheel.
        RouletteCnt++;
        if (RouletteCnt == 2)
        {
            RouletteCnt = 0;
        }

        return (setAngle);
    }

    /// <summary>
    /// 次のルーレットへ更新する用関数
    /// </summary>
    /// <param name="sprite_name">割合のスプライト名</param>
    /// <param name="item_name">アイテム名</param>
    /// <param name="item_num">アイテム数</param>
    /// <param name="char_id">アイコニスタ画像用キャラID</param>
    public void NextRoulette(string[] sprite_name,string[] item_name,int[] item_category,int[] item_num,int[] char_id,int[] hedden_id)
    {
        string itemName;
        int itemNum ;
        int itemCategory;
        int itemCharID = 0;

        // The play flag is read here before it is cleared at the end. While it is set, the fever
        // frames and sprite set are shown exactly as feverRoletteDisp shows them.
        if (roulettePlay)
        {
            //フィーバールーレットの枠を表示
            sprFeverFrame[0].SetActive(true);
            sprFeverFrame[1].SetActive(true);

            hitEffect[0].SetActive(false);
            hitEffect[1].SetActive(false);

            //Feverルーレット枠ここから
            if (rouletteType == 0)
            {
                sprRouletteBoard[0].GetComponent<UISprite>().spriteName = "normal_l_02";
                sprRouletteBoard[1].GetComponent<UISprite>().spriteName = "normal_m_02";
                sprRouletteCenter.spriteName = "normal_s_02";
                sprRouletteTitle.spriteName = "normal_title_04";
            }
            else if (rouletteType == 1)
            {
                sprRouletteBoard[0].GetComponent<UISprite>().spriteName = "11times_l_02";
                sprRouletteBoard[1].GetComponent<UISprite>().spriteName = "11times_m_02";
                sprRouletteCenter.spriteName = "11times_s_02";
                sprRouletteTitle.spriteName = "11times_title_02";
            }
        
        
        }
        //ここまで
        // 次のルーレットパネルを作成
        for (int count = 0; count < 8; count++)
        {
            //アイテム数取得
            itemNum = item_num[count];
            // All six arrays are read at indexes 0..7, so each must hold at least eight entries.
            itemName = item_name[count];
            itemCategory = item_category[count];
            itemCharID = char_id[count];

            
            //ルーレットパネルアイテムの更新
            if (sprItemCover != null)
            {
                // sprItemCover is still null before Start has run; in that case the item panels
                // are skipped and only the rate sprites change.
                UpdateItemPanel(sprItemPanel[count], itemCategory, itemCharID, itemName, itemNum,hedden_id[count],sprItemCover[count]);
            }

            //ルーレットパネルレートの更新
            sprRatePanel[count].spriteName = sprite_name[count];
        }

        //待機フェーズへ移行
        roulettePhase = RoulettePhase.NONE;

        //ルーレットを回さない状態
        roulettePlay = false;
    }

    //更新用ルーレットアイテム画像読み込み
    void UpdateItemPanel(UISprite sprUpdatePanel, int item_category, int char_id, string item_name, int item_num, int hedden_id, SprItemCover item_Cover)
    {
        // Categories 2 and 3 use fixed sprites. Any other category is treated as a piece, and its
        // sprite is loaded through DownLoadManager at size R.
        DownLoadManager.SIZE setSize = DownLoadManager.SIZE.R;

        //ダイヤの場合
        if (item_category == 2)
        {
            sprUpdatePanel.spriteName = "item_diamond";
        }
        //カードの場合
        else if (item_category == 3)
        {
			// A char_id outside 1..4 leaves the panel's previous sprite in place.
			if (char_id == 1)
			{
				sprUpdatePanel.spriteName = "item_rcard_n";
			}
			else if (char_id == 2)
			{
				sprUpdatePanel.spriteName = "item_rcard_m";
			}
			else if (char_id == 3)
			{
				sprUpdatePanel.spriteName = "item_rcard_k";
			}
			else if (char_id == 4)
			{
				sprUpdatePanel.spriteName = "item_rcard_t";
			}
        }
        //ピースの場合
        else
        {
            // SetResource is called before GetSpriteName, with the same name, size and number.
            DownLoadManager.self.SetResource(item_name, setSize, item_num);
            string spriteName = DownLoadManager.self.GetSpriteName(item_name, setSize, item_num);
            sprUpdatePanel.spriteName = spriteName;
        }

        //ルーレットのアイテムが隠れキャラの場合、アイテムカバーを表示
        if (hedden_id == 0)
        {
            // A hedden_id of 0 shows the cover, which then animates away while the outer wheel
            // decelerates.
            item_Cover.SetCoverActive(true);
        }
        else
        {
            item_Cover.SetCoverActive(false);
        }
    }

    //フィーバールーレット外枠の表示関数
    public void feverRoletteDisp()
    {
        sprFeverFrame[0].SetActive(true);
        sprFeverFrame[1].SetActive(true);

        hitEffect[0].SetActive(false);
        hitEffect[1].SetActive(false);

        // A rouletteType other than 0 or 1 toggles the frames but keeps the board sprites.
        if (rouletteType == 0)
        {
            sprRouletteBoard[0].GetComponent<UISprite>().spriteName = "normal_l_02";
            sprRouletteBoard[1].GetComponent<UISprite>().spriteName = "normal_m_02";
            sprRouletteCenter.spriteName = "normal_s_02";
            sprRouletteTitle.spriteName = "normal_title_04";
        }
        else if (rouletteType == 1)
        {
            sprRouletteBoard[0].GetComponent<UISprite>().spriteName = "11times_l_02";
            sprRouletteBoard[1].GetComponent<UISprite>().spriteName = "11times_m_02";
            sprRouletteCenter.spriteName = "11times_s_02";
            sprRouletteTitle.spriteName = "11times_title_02";
        }
    
    }

    //フィーバールーレット外枠の非表示関数
    public void feverRoletteHide()
    {
        sprFeverFrame[0].SetActive(false);
        sprFeverFrame[1].SetActive(false);
        if (rouletteType == 0)
        {
            sprRouletteBoard[0].GetComponent<UISprite>().spriteName = "normal_l_01";
            sprRouletteBoard[1].GetComponent<UISprite>().spriteName = "normal_m_01";
            sprRouletteCenter.spriteName = "normal_s_01";
            sprRouletteTitle.spriteName = "normal_title_03"; 
        }
        else if(rouletteType == 1)
        {
            sprRouletteBoard[0].GetComponent<UISprite>().spriteName = "11times_l_01";
            sprRouletteBoard[1].GetComponent<UISprite>().spriteName = "11times_m_01";
            sprRouletteCenter.spriteName = "11times_s_01";
            sprRouletteTitle.spriteName = "11times_title"; 
        
        }
    
    }

    //GETTER
    public float GetRouletteSpeed()
    {
        return rolette[0].rollSpeed;
    }

    /// <summary>
    /// Returns the outer wheel's stop flag, which is true from the moment it enters the stop window
    /// until the wheel halts.
    /// </summary>
    public bool GetRouletteMaxSpeed()
    {
        return rolette[0].rollStop;
    }

    public bool GetSpecialMode()
    {
        return specialMode;
    }

    public void SetSpecialMode(bool set)
    {
        specialMode = set;
    }

    public bool GetPlayRoulette()
    {
        return roulettePlay;
    }

    public void SetPlayRoulette(bool set)
    {
        // Gates the hit effects, the fever sprite swap in NextRoulette and SprItemCover's
        // animation.
        roulettePlay = set;
    }
    
}
