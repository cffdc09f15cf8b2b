using UnityEngine;

/// <summary>
/// Stage "tension" gauge of the rhythm game. The value runs from 0 to 1: a Good tap raises it
/// (NotesManager), a Bad tap or a miss lowers it by one step, and CenterChar3D and LightManager
/// read it to tint the character and light the stage. GameStart slides the gauge in during the
/// intro. One instance per scene; self is set in Awake so that other Start methods can read it.
/// </summary>
public class TensionManager : MonoBehaviour
{
	//---------------------
	// 定数
	//---------------------
	/// <summary>
	/// Lost on a Bad tap or a miss. It equals the rise of a Good tap (NotesManager AddTension 0.02f),
	/// so one miss cancels one Good.
	/// </summary>
	private const float			DOWN_TENSION			= 0.02f;
	/// <summary>
	/// Seconds the gauge takes to slide in (GameStart.Ui_In uses the same 1 s).
	/// </summary>
	private const float			IN_TIME					= 1.0f;

	//---------------------
	// 状態
	//---------------------
	public enum STATE {
		IN,						// スライドイン中（経過時間 0〜1秒）
		IN_MAX,					// 定位置に固定
	}

	public static TensionManager	self;			// instance

	[SerializeField]
	private UISprite				sprGauge;						// ゲージ（fillAmount = テンション）
	[SerializeField]
	private Transform				trsGauge;						// スライドさせるゲージ本体
	[SerializeField]
	private Vector3					outOffset	= new Vector3( -300.0f, 0.0f, 0.0f );	// 画面外への距離

	private float					tension		= 0.0f;				// 現在のテンション (0〜1)
	private Vector3					inPos;							// ゲージの定位置（シーン配置時の位置）

	//---------------------
	// 初期化
	//---------------------
	void Awake ()
	{
		self		= this;
		tension		= 0.0f;

		// The gauge waits off-screen until GameStart slides it in.
		if (trsGauge != null) {
			inPos						= trsGauge.localPosition;
			trsGauge.localPosition		= inPos + outOffset;
		}
		UpdateGauge ();
	}

	void OnDestroy ()
	{
		self = null;
	}

	//---------------------
	// テンション
	//---------------------
	/// <summary>
	/// The current tension, 0 to 1.
	/// </summary>
	public float GetTension ()
	{
		return tension;
	}

	/// <summary>
	/// Raises the tension by amount, kept within 0..1.
	/// </summary>
	public void AddTension (float amount)
	{
		SetTension (tension + amount);
	}

	/// <summary>
	/// Lowers the tension by one step (DOWN_TENSION), kept within 0..1.
	/// </summary>
	public void DownTension ()
	{
		SetTension (tension - DOWN_TENSION);
	}

	private void SetTension (float value)
	{
		tension = Mathf.Min (1.0f, Mathf.Max (0.0f, value));
		UpdateGauge ();
	}

	private void UpdateGauge ()
	{
		if (sprGauge != null) {
			sprGauge.fillAmount = tension;
		}
	}

	//---------------------
	// 表示状態
	//---------------------
	/// <summary>
	/// IN: time is the seconds since the slide began; 0 puts the gauge off-screen, IN_TIME and
	/// later puts it in place. IN_MAX pins it in place (time is not used).
	/// </summary>
	public void SetState (STATE state_, float time)
	{
		if (trsGauge == null) {
			return;
		}

		float raito = 1.0f;
		if (state_ == STATE.IN) {
			raito = Mathf.Min (1.0f, Mathf.Max (0.0f, time / IN_TIME));
		}
		trsGauge.localPosition = Vector3.Lerp (inPos + outOffset, inPos, raito);
	}
}
