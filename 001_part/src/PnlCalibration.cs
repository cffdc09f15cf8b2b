///
/// ぴったりタイミングを調整するなのだ
///

using UnityEngine;


public class PnlCalibration : MonoBehaviour
{
    // 各種ゲームオブジェクトの割り当て
    [SerializeField]
    private GameObject calibrationDialogObj;

    [SerializeField]
    private UILabel lblCalibrationCount = default(UILabel);

    [SerializeField]
    private UISlider slider = default(UISlider);

    private SoundManager soundManager;

    /// <summary>
    /// Offset in whole steps from -5 to +5, recomputed every frame by Update from the slider
    /// position.
    /// </summary>
    private int calibrationID;
    /// <summary>
    /// Last saved offset, which Cancel restores and OK replaces.
    /// </summary>
    private int old_calibrationID;

   void Start () {}

	void OnDestroy () {
		soundManager = null;
	}

	/// <summary>
	/// Must run before the buttons can play sounds; it reads the saved offset (0 if the key was
	/// never set) and maps it onto the slider, e.g. a saved -2 gives 0.3.
	/// </summary>
	public void Init(SoundManager sound){

        soundManager = sound;

        // スライダーを初期化
        calibrationID = PlayerPrefs.GetInt("CALIBRATION_ID");
        old_calibrationID = calibrationID;
        // The zero case gives 0.5, the same value the general formula below would give.
        if (calibrationID == 0)
        {
            slider.value = 0.5f;
        }
        else
        {
            slider.value = calibrationID * 0.1f + 0.5f;
        }
    }

	void Update () {
        //0から1の値で出力されるので、-5から+5の範囲になるように調整する
        float value = (this.slider.value - 0.5f) * 10;
        string str = value.ToString("f0");
        calibrationID = int.Parse(str);
        // Positive offsets get an explicit plus sign; zero and negatives show as they are.
        if(0 < calibrationID){
            this.lblCalibrationCount.text = "+" + calibrationID.ToString();
        }else{
            this.lblCalibrationCount.text = calibrationID.ToString();
        }
	}

    //ぴったりタイミング調整画面での「＋」ボタンが押されたときの処理
    public void OnClickCalibration_PlusButton()
    {
        if(soundManager)
            soundManager.PlaySE(SoundManager.SE.BTN_OK, 1.0f, false);

        // A 0.1 slider step equals one offset unit after Update converts the value.
        this.slider.value += 0.1f;
    }

    //ぴったりタイミング調整画面での「−」ボタンが押されたときの処理
    public void OnClickCalibration_MinusButton()
    {
        if(soundManager)
            soundManager.PlaySE(SoundManager.SE.BTN_OK, 1.0f, false);

        this.slider.value -= 0.1f;
    }

    //ぴったりタイミング調整画面での「OK」ボタンが押されたときの処理
    public void OnClickCalibration_OKButton()
    {
        if(soundManager)
            soundManager.PlaySE(SoundManager.SE.BTN_OK, 1.0f, false);

        // Saves the value Update last derived and makes it the new restore point for Cancel.
        PlayerPrefs.SetInt("CALIBRATION_ID", calibrationID);
        this.old_calibrationID = calibrationID;

        // ぴったりタイミング調整メニューを非表示に
        this.calibrationDialogObj.SetActive(false);
    }

    //ぴったりタイミング調整画面での「キャンセル」ボタンが押されたときの処理
    public void OnClickCalibration_CancelButton()
    {
        if(soundManager)
            soundManager.PlaySE(SoundManager.SE.BTN_CANCEL, 1.0f, false);

        // Moves the slider back to the saved offset; the next Update then derives calibrationID
        // from it again.
        this.calibrationID = this.old_calibrationID;
        this.slider.value = calibrationID * 0.1f + 0.5f;

        // ぴったりタイミング調整メニューを非表示に
        this.calibrationDialogObj.SetActive(false);
    }

}
