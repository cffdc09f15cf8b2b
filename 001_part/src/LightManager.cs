/*
 * Turns three stage-light groups on and off from the tension value and animates the lit ones
 * against the BGM clock. Each frame ChangeTension reads TensionManager's tension. Only when it has
 * changed does it recount the lit groups and stamp newly lit ones with the current BGM time.
 * NowAction then animates the first nowLine groups by casting each index to STATE: 0 blinks the
 * point lights, 1 swings the down lights and 2 swings the up lights.
 */
using UnityEngine;

public class LightManager : MonoBehaviour
{

	//---------------------
	// 定数
	//---------------------
	private enum STATE
	{
		POINT_LIGHT,
		DOWN_LIGHT,
		UP_LIGHT,

	}

	/// <summary>
	/// The last tension seen, compared by exact equality, so any change triggers a recount.
	/// </summary>
	private	float							tension;
	[SerializeField]
	private	int								nowLine = 0;				// 有効になっているライン数
	private	float							beatTime = 0.46153846f;			// ノートのBPM

	private	float[]							actionStartTime = new float[3];		// 各々のアクションが始まった時間

	[SerializeField]
	private GameObject[]					obj_Light = new GameObject[3];
	[SerializeField]
	private	Renderer[]						obj_PointLight = new Renderer[6];
	[SerializeField]
	private	Renderer[]						obj_Up_Light = new Renderer[2];
	[SerializeField]
	private	Renderer[]						obj_Down_Light = new Renderer[4];
	[SerializeField]
	private float[]							pointLightAlpha = new float[6];
	[SerializeField]
	private float[]							UpLightAlpha = new float[4];
	[SerializeField]
	private float[]							DownLightAlpha = new float[4];
	[SerializeField]
	private Vector3[]						UpLightRot = new Vector3[4];
	[SerializeField]
	private Vector3[]						DownLightRot = new Vector3[4];

	//---------------------
	// 初期化
	//---------------------
	void Start ()
	{
		for (int i = 0; i < obj_Light.Length; i++) {
			obj_Light[i].SetActive (false);
		}
	}
	//---------------------
	// 更新
	//---------------------
	private void Update ()
	{
		ChangeTension ();
		NowAction ();
	}

	//---------------------
	// テンション変更動作
	//---------------------
	private void ChangeTension ()
	{
		float newTension		= TensionManager.self.GetTension ();
		float tension_Raito		= 0.5f;
		float nowTime			= 0.0f;

		//----
		// テンションが同じ状態なら動作を終了
		//----
		if (tension == newTension) {
			return;
		}

		nowLine			= 0;
		tension			= newTension;
		nowTime			= RhythmGameManager.self.GetSoundManager ().GetBgmTime ();
		//----
		// テンションに合わせたライン数の更新を行う
		// 有効になった物は時間の登録をする
		//----
		for (int i = 0; i < obj_Light.Length; i++) {
			// Thresholds rise by 0.25 per group: 0.5, 0.75, 1.0. Example: tension 0.8 lights
			// groups 0 and 1 and sets nowLine to 2. Rising thresholds keep the lit groups a
			// prefix, which NowAction's loop relies on.
			if (tension >= tension_Raito) {
				// A group that is already on keeps its original start time.
				if (!(obj_Light[i].activeSelf) == true) {

					obj_Light[i].SetActive (true);
					actionStartTime[i] = nowTime;		// 時間を登録
				}
				nowLine++;
			} else {
				obj_Light[i].SetActive (false);
			}
			tension_Raito += 0.25f;
		}
	}

	//---------------------
	// 常時動作
	//---------------------
	private void NowAction ()
	{
		// 一つも動いていないなら処理をスキップ
		if (nowLine == 0) {
			return;
		}
		
		// 有効になっているラインの動きを動作させる
		for( int i = 0; i < nowLine; i++) {
			STATE tmp_State = (STATE)i;

			switch(tmp_State) {
				// Up
				case STATE.POINT_LIGHT:
				Action_PointLight();
				break;
				// Left - Right
				case STATE.DOWN_LIGHT:
				Action_DownLight ();
				break;
				// Left - Right
				case STATE.UP_LIGHT:
				Action_UpLight();
				break;
			}
		}
	}

	//------------------------
	// PointLightのチカチカ動作
	//------------------------
	private void Action_PointLight ()
	{
		float nowTime = RhythmGameManager.self.GetSoundManager ().GetBgmTime ();

		// Alpha is the cosine of an angle folded into 0–45 degrees, plus 0.5, so it runs from 1.5
		// on each beat to about 1.21 half a beat later. Every point light gets the same value.
		for (int i = 0; i < obj_PointLight.Length; i++) {
			// 1拍毎の経過時間を求める
			float time_		= nowTime - actionStartTime[1];

			// 1拍にかかった時間から現在の角度を求める (90度始まり)
			float beating_	= (90.0f * time_) / beatTime;

			// PingPong関数で角度を求める ( 45度から135度の間で移動を繰り返す算出 90度向いたら反転させる)
			beating_		= Mathf.PingPong(beating_, 45.0f);

			// 平常時Alpha値は0.5であるので、プラスの0.5を入れることで0〜1の範囲で制御を行う
			float alpha_	= Mathf.Cos(beating_ * Mathf.Deg2Rad) + 0.5f;

			// 色を反映させる
			Color color_	= new Color(1.0f, 1.0f, 1.0f, alpha_);
			obj_PointLight[i].material.SetColor("_InitColor", color_);
		}
	}

	//------------------------
	// DownLightの左右動作
	//------------------------
	private void Action_DownLight ()
	{
		float nowTime = RhythmGameManager.self.GetSoundManager ().GetBgmTime ();

		for (int i = 0; i < obj_Down_Light.Length; i++) {
			// 1拍毎の経過時間を求める
			float time_		= nowTime - actionStartTime[1];

			// 1拍にかかった時間から現在の角度を求める (-90度始まり)
			int numDown_	= (i % 2 == 0) ? -1 : 1;	// 要素№で奇数のものはダウン処理にする
			// The angle rises 15 degrees per beat, so PingPong's 0–60 range takes four beats each
			// way, one full swing per eight beats. Subtracting 30 centres it on −30 to 30, and
			// even indexes are mirrored.
			float beating_	= (120.0f * time_) / (beatTime * 8.0f);	// beatTimeを8倍して8拍の1サイクルにする

			// PingPong関数で角度を求める
			beating_		= (Mathf.PingPong(beating_, 60) - 30.0f) * numDown_;

			// 回転を反映させる
			Vector3 vec_	= new Vector3(0, 0, beating_);
			obj_Down_Light[i].gameObject.transform.localRotation = Quaternion.Euler(vec_);

		}
	}

	//------------------------
	// UpLightの左右動作
	//------------------------
	private void Action_UpLight ()
	{
		float nowTime = RhythmGameManager.self.GetSoundManager ().GetBgmTime ();

		for (int i = 0; i < obj_Up_Light.Length; i++) {
			// 1拍毎の経過時間を求める
			float time_		= nowTime - actionStartTime[1];

			// 1拍にかかった時間から現在の角度を求める (-90度始まり)
			int numUp_		= (i % 2 == 0) ? -1 : 1;	// 要素№で奇数のものはアップ処理にする
			// The same eight-beat sweep without the offset, so odd indexes swing 0 to 60 degrees
			// and even ones 0 to −60.
			float beating_	= (120.0f * time_) / (beatTime * 8.0f);	// beatTimeを8倍して8拍の1サイクルにする

			// PingPong関数で角度を求める
			beating_		= Mathf.PingPong(beating_, 60) * numUp_;

			// 回転を反映させる
			Vector3 vec_	= new Vector3(0, 0, beating_);
			obj_Up_Light[i].gameObject.transform.localRotation = Quaternion.Euler(vec_);

		}
	}
}
