/*
 * Moves this UI panel's own transform as a timed camera pan over a background texture, and keeps
 * one on/off flag per background effect. Update computes the elapsed time each frame and runs the
 * handler for the current camera state. SetCamera switches the state, records the panel's current
 * position and restarts the move timer. A right or left pan holds for three seconds and then
 * switches to a half-second return to centre, after which the idle state leaves the panel alone.
 */
using UnityEngine;

public class BackManager : MonoBehaviour
{

	#region PRIVATE_VALUE

	/*****************************
	 * オブジェクト
	 * ***************************/

	//背景オブジェクト
	[SerializeField] 
	private UITexture bg;

	[SerializeField] 
	private GameObject objChar;


	/*****************************
	 * エフェクトオブジェクト
	 * ***************************/

	//ビートウェーブ
	private GameObject effectBeatWave;
	//ネオンライト
	private GameObject effectLight;
	//ネオンレーザー
	private GameObject effectLaser;
	//虹色ライト
	private GameObject effectValiLight;


	/*****************************
	 * 時間
	 * ***************************/

	//ゲーム時間の管理（ポーズあり，ズレ補正）
	private float countTime;
	//ゲーム時間の管理開始
	private float startTime;
	//ズレ修正時間
	private float repairTime;


	/*****************************
	 * サイズ関係
	 * ***************************/

	//現在のパネルサイズ
	private UIPanel Pnl;


	/*****************************
	 * その他
	 * ***************************/

	//カウント関係
	private float nowTime;
	private float initTime;
	private int beatCount;
	private float moveStartTime;
	private bool moveStartF;

	//カメラ移動関係
	private Vector3 startPos;
	/// <summary>
	/// Captured by SetCamera at each state change; CenterCamera interpolates from here back to
	/// startPos.
	/// </summary>
	private Vector3 endPos;

	private Vector3 startBgPos;
	private Vector3 startCharPos;


	#endregion

	#region PRIVATE_ENUM

	/// <summary>
	/// MAX is the state Start selects; like NONE, it leaves the panel where it is.
	/// </summary>
	enum CAMERA
	{
		NONE,
		CENTER,
		RIGHT,
		LEFT,
		MAX,
	}

	enum EFFECT
	{
		LASER,
		LIGHT,
		VALILIGHT,
		MIRRORBALL,
	}

	#endregion

	#region PRIVATE_CONSTANT

	//カメラ移動にかかる時間
	const float moveTime = 0.5f;
	//カメラ移動切り替える時間
	const float limitTime = 3.0f;
	//テンポ（BPM130の４分音符の長さ）
	const float beatTime = 60.0f / 130.0f;

	#endregion

	#region PRIVATE_ARRAY

	//エフェクトの状態（フォントボタンを連打できないので）
	bool[] effect_F = new bool[(int)EFFECT.MIRRORBALL + 1];

	//カメラの状態
	CAMERA stateCamera;

	#endregion

	#region PUBLIC_VALUE

	//自身のインスタンス
	public static BackManager self = null;


	#endregion

	#region LIFECYCLE

	/// <summary>
	/// Keeps the first instance as the static self; later instances leave it unchanged.
	/// </summary>
	void Awake()
	{
		if (self == null)
		{
			self = this.gameObject.GetComponent<BackManager>();
		}
	}

	// Use this for initialization
	void Start()
	{
		effectBeatWave = Resources.Load("Prefabs/SceneRhythmGame/Effect/BackEffectWave") as GameObject;
		effectLight = Resources.Load("Prefabs/SceneRhythmGame/Effect/BackEffectLight") as GameObject;
		effectLaser = Resources.Load("Prefabs/SceneRhythmGame/Effect/BackEffectLaser") as GameObject;
		effectValiLight = Resources.Load("Prefabs/SceneRhythmGame/Effect/EffectValiLight") as GameObject;

		startTime = Time.time;
		nowTime = Time.time;
		initTime = Time.time;
		moveStartTime = Time.time;

		if (self == null)
		{
			self = this.gameObject.GetComponent<BackManager>();
		}
		Pnl = this.gameObject.GetComponent<UIPanel>();


		// stateCamera starts as NONE, so this call is not ignored; it leaves the pan idle in MAX
		// until another SetCamera call.
		SetCamera((int)CAMERA.MAX);

	}

	// Update is called once per frame
	void Update()
	{
		//ゲーム時間の管理
		countTime = Time.time - startTime + repairTime;

		//現在の時間管理
		nowTime = Time.time - initTime;

		ActionCamera();

	}
	#endregion

	#region PRIVATE_FUNCTION

	void ActionCamera()
	{

		switch (stateCamera)
		{
		case CAMERA.NONE:
			NoneCamera();
			break;
		case CAMERA.CENTER:
			CenterCamera();
			break;
		case CAMERA.RIGHT:
			RightCamera();
			break;
		case CAMERA.LEFT:
			LeftCamera();
			break;
		case CAMERA.MAX:
			break;
		}
	}

	void NoneCamera()
	{

	}

	//カメラを中央に戻す
	void CenterCamera()
	{

		// Vector3.Lerp clamps rate to 0..1, so past 0.5 s the panel sits at startPos until the
		// switch below.
		float rate = (nowTime - moveStartTime) / moveTime;
		this.gameObject.transform.localPosition = Vector3.Lerp(endPos, startPos, rate);

		if ((nowTime - moveStartTime) > moveTime)
		{
			SetCamera((int)CAMERA.NONE);
		}
	}

	//カメラを右に移動
	void RightCamera()
	{

		float rate = (nowTime - moveStartTime) / moveTime;

		Vector2 windowSize = Pnl.GetWindowSize() / 2;

		// Example: a 1920x1080 background in a 960x540 window gives a half size of 480x270 and a
		// moveSize of (640-480, 360-270) = (160, 90), so the target is (-160, 90, 1).
		Vector2 moveSize = new Vector2(bg.localSize.x / 3 - windowSize.x, bg.localSize.y / 3 - windowSize.y);

		Vector3 moveEndPos = new Vector3(-moveSize.x, moveSize.y, 1);

		this.gameObject.transform.localPosition = Vector3.Lerp(startPos, moveEndPos, rate);

		// The pan reaches its target after moveTime (0.5 s). It holds there until limitTime (3 s)
		// has passed since SetCamera, and then the return to centre begins.
		if ((nowTime - moveStartTime) > limitTime)
		{
			SetCamera((int)CAMERA.CENTER);
		}

	}

	//カメラを左に移動
	void LeftCamera()
	{
		float rate = (nowTime - moveStartTime) / moveTime;
		Vector2 windowSize = Pnl.GetWindowSize() / 2;
		Vector2 moveSize = new Vector2(bg.localSize.x / 3 - windowSize.x, bg.localSize.y / 3 - windowSize.y);
		Vector3 moveEndPos = new Vector3(moveSize.x, moveSize.y, 1);
		this.gameObject.transform.localPosition = Vector3.Lerp(startPos, moveEndPos, rate);
		if ((nowTime - moveStartTime) > limitTime)
		{
			SetCamera((int)CAMERA.CENTER);
		}
	}

	#endregion

	#region PUBLIC_FUNCTION


	bool CheckEffect(int num)
	{
		return effect_F[num];
	}

	public void SetEffect_F(int num, bool flag)
	{

		// Throws IndexOutOfRangeException for a num outside 0..3.
		if (effect_F[num] != flag)
			effect_F[num] = flag;
	}

	public void SetCamera(int action)
	{

		// A request for the current state is ignored, so an ongoing move keeps its start time and
		// its start position.
		if ((int)stateCamera == action)
			return;

		// Recorded before the switch, so a return to centre starts from wherever the previous pan
		// left the panel.
		endPos = this.gameObject.transform.localPosition;

		moveStartTime = nowTime;
		stateCamera = (CAMERA)action;
	}

	/// <summary>
	/// Returns the full panel width, not the half that the pans use.
	/// </summary>
	public float GetWindowSize_X()
	{
		float size = Pnl.GetWindowSize().x;
		return size;
	}

	public float GetWindowSize_Y()
	{
		float size = Pnl.GetWindowSize().y;
		return size;
	}

	public Transform GetTransform()
	{
		return this.gameObject.transform;
	}
	#endregion

}
