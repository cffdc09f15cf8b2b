/*
 * Displays the running combo as up to three digit sprites plus a label, using fever sprite names
 * while NotesManager reports fever mode. AddCombo and ResetCombo change the count without touching
 * the sprites. Update spots the difference from oldCombo and, through SetCombo and ActionCombo,
 * runs ChangeCombo in the same frame; ChangeCombo lays out the digits and then names them in
 * ChangeSprite. Update also keeps a beat clock, tracks the best combo, plays a voice at each
 * comboVoice_ milestone, and eases scale and alpha every frame. SetEnd fades the display out.
 */
using UnityEngine;

public class ComboManager : MonoBehaviour {
	//---------------------
	// 定数
	//---------------------
	const string				normalCombo				= "ui_combo";				// 通常時のコンボ
	const string				feverCombo				= "ui_combo_02";			// フィーバー時のコンボ
	const string				Normaltension			= "ui_number_a_";			// コンボ数[通常時]
	const string				Fevertension			= "ui_number_c_";			// コンボ数[fever時]	
	const float					beatTime				= 0.46153846f;				// 1拍毎の時間 

	//-----------------
	// Node別
	//-----------------
	public enum COMBO {
		ONE,					// 1コンボ目
		TEN,					// 10コンボ目
		HUNDRED,				// 100コンボ目
		MAX,
	};

	//------------------
	// 状態管理
	//------------------
	public enum Action {
		NONE,						// 何もしない

		CHANGE,						// コンボを変更
		DISPOSE,					// 何も表示しない
	}

	public static ComboManager self;			// instance
	[SerializeField]
	private UIWidget				wgtCombo_Hide;
	[SerializeField]
	private UISprite				sprLblCombo;
	[SerializeField]
	private UISprite[]				sprCombo			= new UISprite[3];
	[SerializeField]
	private UISprite[]				sprCombo_Hide		= new UISprite[3];

	private float					countTime			= 0.0f;		// 楽曲の切り替わり時間
	private float					startTime			= 0.0f;		// 落下開始時間
	private float					repairTime			= 0.0f;		// 切り替え時に合わせるために補正する時間
	private float					nowTime				= 0.0f;		// 現在の時間[状態遷移でのみ使用]
	private float					initTime			= 0.0f;		// 初期化チェック時間
	private Action					newState;							// コンボの状態
	private UIWidget				wgtCombo;							// 自身のWidget Component
	private int						oldCombo;							// 古いコンボ数
	private int						newCombo;							// 新しいコンボ数
	private bool					feverMode;							// Feverモードの描画を行うか

    private float					comboAlpha			= 0.0f;		// コンボの表示
	private	int						bestCombo			= 0;		// ノーツ判定の分析
    private int						voiceNum_			= 0;		// 少しずつボイスを再生させる

	private int[]					comboVoice_ = new int[]{
		10, 50, 100, 200, 300, 400, 500,
	};

	// Use this for initialization
	void Awake () {
		// インスタンスを取得
		self = this.gameObject.GetComponent<ComboManager>();
	}

	void Start () {
		// 時間を取得
		countTime				= Time.time;
		startTime				= Time.time;
		nowTime					= Time.time;
		initTime				= Time.time;
		repairTime				= 0.0f;
		oldCombo				= 0;
		newCombo				= 0;
		bestCombo				= 0;
		voiceNum_				= 0;
        
		comboAlpha				= 0.0f;

		newState				= Action.NONE;

		wgtCombo				= this.gameObject.GetComponent<UIWidget>();

		feverMode				= false;
	}

	private void Update () {
		nowTime = Time.time - initTime;
		// This is the time into the current beat plus whatever the last beat overshot. Example: a
		// frame landing 0.5 s into a beat sets repairTime to about 0.5 − 0.4615 = 0.0385, so the
		// next beat starts already 0.0385 s in instead of drifting.
		countTime = Time.time - startTime + repairTime;
		if(countTime >= beatTime) {
			startTime   = Time.time;
			repairTime  = countTime - beatTime;
			countTime   = Time.time - startTime + repairTime;
		}
		if (RhythmGameManager.self.GetPause ()) {
			return;
		}

		// コンボ数の変更チェック
		if(newCombo != oldCombo) {
			SetCombo();
		}

		ActionCombo();

		if (bestCombo < newCombo) {
			bestCombo = newCombo;
		}
		
		// Example: when newCombo reaches 50 while voiceNum_ is 1, voice type 11 plays and the next
		// target becomes 100. Only exact equality with the current entry counts, and the bounds
		// check ends the lookups after the last entry.
		if (voiceNum_ < comboVoice_.Length && newCombo == comboVoice_[voiceNum_]) {
			int num_ = 10 + voiceNum_;
			RhythmGameManager.self.PlayVoice ((SoundConfig.VOICE_Type)num_);
			voiceNum_++;
		}

		// The angle climbs 90 degrees per beat and PingPong folds it into 0–45, so the cosine is 1
		// on each beat and about 0.707 half a beat later.
		float angle		= 90.0f * nowTime / beatTime;
		angle			= Mathf.PingPong(angle, 45.0f);
		float alpha		= Mathf.Cos(angle * Mathf.PI / 180.0f);

		// ChangeCombo sets the scale to 8, so this eases it back toward 1 and gives a pop on every
		// change.
		wgtCombo.transform.localScale = Vector3.Lerp(wgtCombo.transform.localScale, new Vector3(1.0f, 1.0f, 1.0f), 20.0f * Time.deltaTime);

		wgtCombo.alpha = Mathf.Lerp(wgtCombo.alpha, comboAlpha, 7.0f * Time.deltaTime);
		wgtCombo_Hide.alpha = alpha;
	}

	//---------------------------------------------------
	// 自身を破棄する
	//---------------------------------------------------
	private void OnDestroy()
	{
		//インスタンスを開放
		self = null;
		Destroy (this.gameObject);
	}

	//---------------------------------------
	// コンボの状態を操作する
	//---------------------------------------
	private void SetCombo () {
		oldCombo = newCombo;
		newState = Action.CHANGE;
	}
	//---------------------------------------
	// コンボの状態を操作する
	//---------------------------------------
	private void ActionCombo () {
		// DISPOSE is not reset here, so DisposeCombo reruns every frame and fever polling stops
		// until a combo change makes SetCombo switch the state to CHANGE.
		switch(newState) {
			case Action.CHANGE:
			ChangeCombo();
			//----
			// 何もしない状態に
			//----
			newState = Action.NONE;
			break;
			case Action.DISPOSE:
			DisposeCombo();
			break;
			default:
			// A fever switch while idle renames the sprites but does not move them or replay the
			// pop.
			bool tmp_Fever = NotesManager.self.GetFeverMode();
			if (feverMode != tmp_Fever) {
				feverMode = tmp_Fever;
				ChangeSprite ();
			}
			break;
		}
	}

	//---------------------------------------
	// コンボを変化させる
	//---------------------------------------
	private void ChangeCombo () {
		oldCombo = newCombo;

		int digit_1		= newCombo % 10;
		int digit_10	= newCombo / 10 % 10;
		int digit_100	= newCombo / 100;		

		// スケール調整
		Vector3 tmp_Scale = new Vector3(8.0f, 8.0f, 1.0f);
		wgtCombo.transform.localScale = tmp_Scale;

		// コンボを一瞬だけ画面から消すためアルファを0にする
		wgtCombo.alpha = 0.0f;
		comboAlpha = 1.0f;

		// コンボの数に合わせたUIの配置
		if (newCombo >= 100) {
			// 百の位まで配置
			for (int i = 0; i < 3; i++) {
				// Index 0 lands at x = 110 and index 2 at −110, so the ones digit is rightmost;
				// the two-digit branch uses 55 and −55 to stay centred.
				Vector3 tmpVec3 = new Vector3(110.0f + i * -110.0f, 0, 1.0f);
				sprCombo[i].transform.localPosition = tmpVec3;
				sprCombo[i].gameObject.SetActive(true);
				sprCombo_Hide[i].transform.localPosition = tmpVec3;
				sprCombo_Hide[i].gameObject.SetActive(feverMode);
			}
		} else if (newCombo >= 10) {
			// 十の位まで配置
			for (int i = 0; i < 2; i++) {
				Vector3 tmpVec3 = new Vector3(55.0f + i * -110.0f, 0, 1.0f);
				sprCombo[i].transform.localPosition = tmpVec3;
				sprCombo[i].gameObject.SetActive(true);
				sprCombo_Hide[i].transform.localPosition = tmpVec3;
				sprCombo_Hide[i].gameObject.SetActive(feverMode);
			}
		} else if (newCombo == 0) {
			// 全てのspriteを隠す
			for (int i = 0; i < 3; i++) {
				sprCombo[i].gameObject.SetActive(false);
				sprCombo_Hide[i].gameObject.SetActive(false);
				sprLblCombo.gameObject.SetActive(false);
			}
		} else {
			// 一の位を配置
			sprCombo[0].transform.localPosition = Vector3.zero;
			sprCombo[0].gameObject.SetActive(true);
			sprCombo_Hide[0].transform.localPosition = Vector3.zero;
			sprCombo_Hide[0].gameObject.SetActive(feverMode);
			sprLblCombo.gameObject.SetActive(true);
		}

		ChangeSprite ();
	}

	//---------------------------------------
	// コンボのスプライトを変更
	//---------------------------------------
	private void ChangeSprite () {
		// コンボの一の位・十の位・百の位の数値を求める
		int digit_1		= newCombo % 10;
		// For 345 the digits are 5, 4 and 3; from 1000 up the hundreds value has several digits,
		// e.g. 1234 gives 12.
		int digit_10	= newCombo / 10 % 10;
		int digit_100	= newCombo / 100;

		string tension_ = string.Empty;
		tension_ = Normaltension;
		// The normal names are written first and the hidden copies switched off; the fever block
		// then overwrites both, so feverMode alone decides the final look.
		sprCombo[0].spriteName = tension_ + digit_1.ToString();
		sprCombo[1].spriteName = tension_ + digit_10.ToString();
		sprCombo[2].spriteName = tension_ + digit_100.ToString();

		sprCombo_Hide[0].gameObject.SetActive (false);
		sprCombo_Hide[1].gameObject.SetActive (false);
		sprCombo_Hide[2].gameObject.SetActive (false);

		sprLblCombo.spriteName = normalCombo;

		// fevertrue
		if (feverMode) {
			tension_ = Fevertension;
			sprCombo[0].spriteName = tension_ + digit_1.ToString();
			sprCombo[1].spriteName = tension_ + digit_10.ToString();
			sprCombo[2].spriteName = tension_ + digit_100.ToString();

			for (int i = 0; i < sprCombo.Length; i++) {
				if (sprCombo[i].gameObject.activeSelf) {
					sprCombo_Hide[i].gameObject.SetActive (true);
				}
			}
			sprCombo_Hide[0].spriteName = tension_ + digit_1.ToString () + "h";
			sprCombo_Hide[1].spriteName = tension_ + digit_10.ToString () + "h";
			sprCombo_Hide[2].spriteName = tension_ + digit_100.ToString () + "h";

			sprLblCombo.spriteName = feverCombo;
		}
	}

	public void DisposeCombo () {
		comboAlpha = 0.0f;
	}

	//---------------------------------------
	// コンボ加算
	//---------------------------------------
	public void AddCombo () {
		newCombo++;
	}

	//---------------------------------------
	// コンボ初期化
	//---------------------------------------
	public void ResetCombo () {
		// The next Update hides every digit and the label; bestCombo is kept.
		newCombo = 0;
		voiceNum_ = 0;
	}

	public void SetEnd () {
		newState	= Action.DISPOSE;
	}

	public int GetCombo () {
		return newCombo;
	}

	public int GetBestCombo () {
		return bestCombo;
	}

	public int[] GetComboVoice () {
		return comboVoice_;
	}
}
