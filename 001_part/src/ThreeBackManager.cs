using UnityEngine;

/// <summary>
/// 3D stage behind the rhythm game: its clock and its camera. The intro (GameStart), the notes
/// (RainbowNotes) and the ending (GameEnd) measure their animations with GetNowTime. One
/// instance per scene; self is set in Awake, before GameStart.Init runs.
/// </summary>
public class ThreeBackManager : MonoBehaviour
{
	//---------------------
	// カメラ状態
	//---------------------
	public enum CAMERA {
		NONE,					// カメラ演出なし（その場に置く）
		END,					// 演出後の位置へ移動中
		END_MAX,				// 演出後の位置に固定
	}

	/// <summary>
	/// Speed of the END move: the camera covers this share of the rest of the way per second.
	/// </summary>
	private const float			CAMERA_SPEED		= 5.0f;

	public static ThreeBackManager	self;			// instance

	[SerializeField]
	private Transform				trsCamera;							// 動かすカメラ（なければ状態のみ保持）
	[SerializeField]
	private Vector3					endPos		= Vector3.zero;			// 演出後のカメラ位置 (localPosition)

	private float					startTime	= 0.0f;					// 開始時間
	private CAMERA					cameraState	= CAMERA.NONE;			// 現在のカメラ状態

	//---------------------
	// 初期化
	//---------------------
	void Awake ()
	{
		self		= this;
		startTime	= Time.time;
		cameraState	= CAMERA.NONE;
	}

	void OnDestroy ()
	{
		self = null;
	}

	//---------------------
	// 更新
	//---------------------
	private void Update ()
	{
		if (cameraState == CAMERA.END && trsCamera != null) {
			trsCamera.localPosition = Vector3.Lerp (trsCamera.localPosition, endPos, Time.deltaTime * CAMERA_SPEED);
		}
	}

	//---------------------
	// 時間
	//---------------------
	/// <summary>
	/// Seconds since this manager woke (Time.time based). It never pauses, so it keeps running
	/// through the intro; callers subtract a start value taken from it.
	/// </summary>
	public float GetNowTime ()
	{
		return Time.time - startTime;
	}

	//---------------------
	// カメラ
	//---------------------
	/// <summary>
	/// END eases the camera toward endPos every frame, END_MAX puts it there at once, NONE stops
	/// moving it and leaves it where it is.
	/// </summary>
	public void SetCamera (CAMERA camera_)
	{
		cameraState = camera_;
		if (cameraState == CAMERA.END_MAX && trsCamera != null) {
			trsCamera.localPosition = endPos;
		}
	}
}
