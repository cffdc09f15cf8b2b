/*
 * Plays the result screen's rank reveal. Init must run first: it stores the result and audio,
 * picks the S/A/B/C sprites by testing the score against the S, A and B lines from highest down,
 * and fills four bonus item icons and counts. GoGameLevel starts StartLevel, which brings in the
 * level objects one after another, shows the score and chains into LevelUp. LevelUp fills the
 * gauge bar by bar, reveals the rank, plays a voice, opens the item dialog and arms the flash
 * loop. The public OnFinished and OnClick methods are entry points called from outside, and
 * counters make repeat calls act differently from the first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WgtLevelPage : MonoBehaviour {
	public static WgtLevelPage self;

	[SerializeField] private UISprite sprLevel;
	[SerializeField] private UISprite sprLevelImageEffect;

	[SerializeField] private UnityEngine.GameObject[] levelDiplayEffect = new UnityEngine.GameObject[3];

	[SerializeField] private UISprite[] sprLevelBar = new UISprite[20];
	[SerializeField] private UISprite[] sprLevelBar_Bg = new UISprite[4];

	[SerializeField] private UnityEngine.GameObject[] levelObj = new UnityEngine.GameObject[6];
	[SerializeField] private UISprite level_FlashEffect;
	[SerializeField] private UISprite levelName_FlashEffect;
	[SerializeField] private UnityEngine.GameObject characterFlashEffect;
	[SerializeField] private UnityEngine.GameObject levelBrightObj;
	[SerializeField] private UnityEngine.GameObject levelParticleEffect;
	[SerializeField] private UITexture texLevelBrightShadow;

	[SerializeField] private UITexture texGetItemIcon_S;
	[SerializeField] private UITexture texGetItemIcon_A;
	[SerializeField] private UITexture texGetItemIcon_B;
	[SerializeField] private UITexture texGetItemIcon_C;
	[SerializeField] private UILabel lblGetItemNum_S;
	[SerializeField] private UILabel lblGetItemNum_A;
	[SerializeField] private UILabel lblGetItemNum_B;
	[SerializeField] private UILabel lblGetItemNum_C;

	[SerializeField] private UnityEngine.GameObject BtnGoMusicList;

	private ResultData resultData;
	private SoundManager soundManager;
	private Dictionary<string,AudioClip> seDic_;
	private int score;
	private int charaID;

	private bool skipLevelUp;
	/// <summary>
	/// Set just before the item dialog opens and cleared by StartLevelParticle in the same call;
	/// while true, LevelFlash does nothing.
	/// </summary>
	private bool useDialog;

	/// <summary>
	/// Counts OnFinishedTweenPlayerLevel calls so that only the first call scales the rank sprite.
	/// </summary>
	private int finishedTweenPlayerLevelCnt = 0;
	private int finishedTweenCharaFlashEffect = 0;
	/// <summary>
	/// Its parity picks the LevelFlash step: even fades the flash sprites out, odd fades them back
	/// in.
	/// </summary>
	private int levelFlashCnt = 0;
	private bool levelFlashEffectLoop = false;

	void Start () {
		self = this;
	}

	public void Init(ResultData result_data, SoundManager sound_manager, Dictionary<string,AudioClip> seDic, List<int> target_scoreList, Texture asset_charaTex, Texture[] asset_tex) {
		resultData = result_data;
		soundManager = sound_manager;
		seDic_ = seDic;
		charaID = resultData.chara_id;
		score = resultData.score;

		//スコアランク
		if (resultData.LevelS_Line <= resultData.score) { //レベルＳ
			sprLevel.spriteName = "s";
			sprLevelImageEffect.spriteName = "s";
			level_FlashEffect.spriteName = "s_f";

			texLevelBrightShadow.gameObject.SetActive(true);

		}	else if(resultData.LevelA_Line <= resultData.score) { //レベルＡ
			sprLevel.spriteName = "a";
			sprLevelImageEffect.spriteName = "a";
			level_FlashEffect.spriteName = "a_f";

		}	else if(resultData.LevelB_Line <= resultData.score) { //レベルＢ
			sprLevel.spriteName = "b";
			sprLevelImageEffect.spriteName = "b";
			level_FlashEffect.spriteName = "b_f";

		}	else { //レベルＣ
			sprLevel.spriteName = "c";
			sprLevelImageEffect.spriteName = "c";
			level_FlashEffect.spriteName = "c_f";
		}

		//ランキングキャラクター
		levelObj[0].GetComponent<UITexture>().mainTexture = asset_charaTex;

		//ボーナス
		texGetItemIcon_S.mainTexture = asset_tex[target_scoreList[0]];
		texGetItemIcon_A.mainTexture = asset_tex[target_scoreList[1]];
		texGetItemIcon_B.mainTexture = asset_tex[target_scoreList[2]];
		texGetItemIcon_C.mainTexture = asset_tex[target_scoreList[3]];
		lblGetItemNum_S.text = "x" + resultData.normal_ItemData[target_scoreList[0]].num.ToString();
		lblGetItemNum_A.text = "x" + resultData.normal_ItemData[target_scoreList[1]].num.ToString();
		lblGetItemNum_B.text = "x" + resultData.normal_ItemData[target_scoreList[2]].num.ToString();
		lblGetItemNum_C.text = "x" + resultData.normal_ItemData[target_scoreList[3]].num.ToString();
	}

	public void GoGameLevel() {
		StartCoroutine("StartLevel");
	}

	IEnumerator StartLevel() {
		//LevelTitle
		float waitTime = 0;
		levelObj[0].SetActive(true);
		// The first object moves from wherever it sits now to its configured target in 0.2 s, not
		// from a preset start.
		Vector3 toPos = levelObj[0].GetComponent<TweenPosition>().to;
		levelObj[0].GetComponent<TweenPosition>().from = levelObj[0].transform.localPosition;
		TweenPosition.Begin(levelObj[0],0.2f,toPos);

		levelObj[1].SetActive(true);
		// Each wait equals the configured tween duration of the object just shown, so the objects
		// appear in sequence.
		waitTime = levelObj[1].GetComponent<TweenPosition>().duration;
		yield return new WaitForSeconds(waitTime);

		levelObj[2].SetActive(true);
		waitTime = levelObj[2].GetComponent<TweenPosition>().duration;
		yield return new WaitForSeconds(waitTime);

		levelObj[4].SetActive(true);
		levelObj[4].GetComponent<WgtScore>().SetResultScore(score);
		waitTime = levelObj[4].GetComponent<TweenAlpha>().duration;
		// The gauge fill starts a fixed 0.3 s after the score appears.
		yield return new WaitForSeconds(0.3f);

		StartCoroutine("LevelUp");

	}

	IEnumerator LevelUp() {
		int gageScale = 0;
		int indexScore = 0;
		float levelUpTime = 0.03f;
		int barCnt = 0;

		// Gives one bar per 50000 points plus one, capped at 20. For example, 120000 gives
		// 120000/50000+1 = 3 bars, and any score of 950000 or more fills all 20.
		int barNum = resultData.score/50000+1;
		if(barNum > 20) {
			barNum = 20;
		}
		for(barCnt = 0; barCnt < barNum; barCnt++) {
			// indexScore adds up each drawn bar's worth; once it passes the score, later bars stay
			// undrawn but still take their waits.
			if(indexScore <= resultData.score) {
				PlayBarSE(barCnt);
				// Bars 0–9 are the B tier, each worth LevelB_Line/10. Bars 10–15 are the A tier,
				// each worth (A−B)/6, and bars 16–18 the S tier, each worth (S−A)/3, all with
				// integer division. Bar 19 is the rainbow bar and keeps the S-tier worth.
				if(barCnt < 10) { //10マスはBランク許容ゲージ
					sprLevelBar[barCnt].spriteName = "gage_b_01";
					sprLevelBar_Bg[3].spriteName = "light_b_01";
					gageScale = resultData.LevelB_Line/10;
				} else if(barCnt < 16) { //6マスはAランク許容ゲージ
					sprLevelBar[barCnt].spriteName = "gage_g_01";
					sprLevelBar_Bg[2].spriteName = "light_g_01";
					gageScale = (resultData.LevelA_Line - resultData.LevelB_Line)/6;
				} else if(barCnt < 19) { //S～Sオーバー
					sprLevelBar[barCnt].spriteName = "gage_r_01";
					sprLevelBar_Bg[1].spriteName = "light_r_01";
					gageScale = (resultData.LevelS_Line - resultData.LevelA_Line)/3;
				} else if(barCnt < 20 && indexScore <= resultData.score ) { //Sオーバー
					sprLevelBar[barCnt].spriteName = "gage_rainbow_01";
					sprLevelBar_Bg[0].spriteName = "light_rainbow_01";
				}
			}
			indexScore = indexScore + gageScale;

			// skipLevelUp is checked on every bar, so a skip mid-fill draws the remaining bars in
			// the same frame.
			if(skipLevelUp == false) {
				if(barCnt == barNum-1) {
					levelUpTime = 0f;
				}
				yield return new WaitForSeconds(levelUpTime);
			}

			// For 10 or more bars, the wait rises to 0.3 s after barCnt passes barNum−4. With
			// barNum 12, bar 9 sets it, bar 10 waits 0.3 s, and bar 11, the last, waits 0 s.
			if(barCnt > barNum-4 && barNum >= 10) {
				//最終レベルの３バー手前までは0.03秒 → 以降0.3秒
				levelUpTime = 0.3f;
			}
		}

		//最終レベルで少し待たせる
		yield return new WaitForSeconds(0.06f);

		soundManager.PlaySE(seDic_[SoundConfig.SE_ID[SoundConfig.SE_Type.LEVEL_DISPLAY]], 1f, false);

		levelObj[3].SetActive(true);
		sprLevel.gameObject.SetActive(true);

		// Only the reached rank's icon and count are turned full white.
		if(resultData.LevelS_Line <= resultData.score) {
			texGetItemIcon_S.color = new Color(1f,1f,1f);
			lblGetItemNum_S.color = new Color(1f,1f,1f);
		} else if(resultData.LevelA_Line <= resultData.score) {
			texGetItemIcon_A.color = new Color(1f,1f,1f);
			lblGetItemNum_A.color = new Color(1f,1f,1f);
		} else if(resultData.LevelB_Line <= resultData.score) {
			texGetItemIcon_B.color = new Color(1f,1f,1f);
			lblGetItemNum_B.color = new Color(1f,1f,1f);
		} else {
			texGetItemIcon_C.color = new Color(1f,1f,1f);
			lblGetItemNum_C.color = new Color(1f,1f,1f);
		}

		yield return new WaitForSeconds(1f);

		//タイトルコール
		if(resultData.LevelS_Line <= resultData.score) { //レベルＳ
			PlayVoice(SoundConfig.VOICE_Type.RESULT_RANK_S);
		}	else if(resultData.LevelA_Line <= resultData.score) { //レベルＡ
			PlayVoice(SoundConfig.VOICE_Type.RESULT_RANK_A);
		}	else if(resultData.LevelB_Line <= resultData.score) { //レベルＢ
			PlayVoice(SoundConfig.VOICE_Type.RESULT_RANK_B);
		}	else { //レベルＣ
			PlayVoice(SoundConfig.VOICE_Type.RESULT_RANK_C);
		}

		useDialog = true;
		CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "アイテムGET！", string.Empty);
		CommonDialog.self.InitItemGetDialog();

		StartLevelParticle();

		//曲解放
		if(resultData.Release_Music == true){ 
			// When a song is unlocked, the item dialog's OK button leads on to the unlock dialog.
			CommonDialog.self.SetOkBtn(OpenMusicReleaseDialog);
		}

		//曲一覧ボタン表示
		BtnGoMusicList.SetActive(true);
	}

	/// <summary>
	/// Fades both flash sprites in over 0.15 s after a 1 s delay and plays the particle. It also
	/// resets the count to even, so the next LevelFlash step fades them out.
	/// </summary>
	void StartLevelParticle() {
		useDialog = false;
		level_FlashEffect.alpha = 0f;
		level_FlashEffect.GetComponent<TweenAlpha>().from = 0f;
		level_FlashEffect.GetComponent<TweenAlpha>().delay = 1f;
		TweenAlpha.Begin(level_FlashEffect.gameObject,0.15f,1f);

		levelName_FlashEffect.GetComponent<TweenAlpha>().from = 0f;
		levelName_FlashEffect.GetComponent<TweenAlpha>().delay = 1f;
		TweenAlpha.Begin(levelName_FlashEffect.gameObject,0.15f,1f);

		levelParticleEffect.GetComponent<ParticleSystem>().Play();

		levelFlashEffectLoop = true;
		levelFlashCnt = 0;
	}

	void OpenMusicReleaseDialog() {
		string desc = resultData.new_musicTitle + "\n";
		// A difficulty id outside 0–2 leaves only the title and a trailing newline.
		if(resultData.new_difficultyId == 0) {
			desc += "EASY";
		} else if(resultData.new_difficultyId == 1) {
			desc += "NORMAL";
		} else if(resultData.new_difficultyId == 2) {
			desc += "HARD";
		}

		string jacketImgName = resultData.new_music_jacket_asset_name;

		CommonDialog.self.CreateGetItem(desc,jacketImgName);
		CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, "曲が解放されました！", "新しい曲が\n選択できるようになりました。");
		CommonDialog.self.InitItemGetDialog();
	}

	public void OnClickLevelCountSkipBtn() {
		skipLevelUp = true;
	}

	public void OnFinishedTweenCharacterSlide() {
		StartCoroutine("dispLevelTitle");
	}

	IEnumerator dispLevelTitle() {
		yield return new WaitForSeconds(0.15f);
		levelObj[3].SetActive(true);
	}

	public void OnFinishedTweenPlayerLevel() {
		finishedTweenPlayerLevelCnt++;
		// Later calls show the rank's display effect; C gets no display effect and no particle,
		// and only S gets the bright object.
		if(finishedTweenPlayerLevelCnt == 1) {
			TweenScale.Begin( sprLevel.gameObject,0.15f,Vector3.one);
		} else {
			if(resultData.LevelS_Line <= resultData.score) { //レベルＳ
				levelDiplayEffect[0].SetActive(true);
			}	else if(resultData.LevelA_Line <= resultData.score) { //レベルＡ
				levelDiplayEffect[1].SetActive(true);
			}	else if(resultData.LevelB_Line <= resultData.score) { //レベルＢ
				levelDiplayEffect[2].SetActive(true);
			}

			characterFlashEffect.SetActive(true);
			sprLevelImageEffect.gameObject.SetActive(true);

			if(resultData.LevelS_Line <= resultData.score) { //レベルＳ
				levelBrightObj.SetActive(true);
			}
			if(resultData.LevelB_Line <= resultData.score) { //レベルＢ以上
				levelParticleEffect.SetActive(true);
			}
			level_FlashEffect.gameObject.SetActive(true);
			levelName_FlashEffect.gameObject.SetActive(true);
		}
	}

	public void OnFinishedCharacterFlashEffectIn() {
		finishedTweenCharaFlashEffect++;
		// Only the first call tints the flash white; later calls are ignored.
		if(finishedTweenCharaFlashEffect == 1) {
			TweenColor.Begin(characterFlashEffect,0.05f,Color.white);
		}
	}

	public void OnFinishedCharacterFlashEffectOut() {
		TweenAlpha.Begin(characterFlashEffect,0.15f,0f);
	}

	public void OnFinishedTweenLevelFlash() {
		StartCoroutine("LevelFlash");
	}

	IEnumerator LevelFlash() {
		if(useDialog == false) {
			// Each call advances one step. An even count fades both sprites out at once. An odd
			// count, if the loop is armed, waits 1 s, fades them in, replays the particle and
			// restarts the bright sweep.
			if(levelFlashCnt%2 == 0) {
				level_FlashEffect.GetComponent<TweenAlpha>().from = 1f;
				level_FlashEffect.GetComponent<TweenAlpha>().delay = 0f;
				TweenAlpha.Begin(level_FlashEffect.gameObject,0.15f,0f);

				levelName_FlashEffect.GetComponent<TweenAlpha>().from = 1f;
				levelName_FlashEffect.GetComponent<TweenAlpha>().delay = 0f;
				TweenAlpha.Begin(levelName_FlashEffect.gameObject,0.15f,0f);
				levelFlashCnt++;
			} else {
				if(levelFlashEffectLoop == true) {
					yield return new WaitForSeconds(1f);
					
					level_FlashEffect.GetComponent<TweenAlpha>().delay = 0f;
					level_FlashEffect.GetComponent<TweenAlpha>().from = 0f;
					TweenAlpha.Begin(level_FlashEffect.gameObject,0.15f,1f);
					levelName_FlashEffect.GetComponent<TweenAlpha>().from = 0f;
					levelName_FlashEffect.GetComponent<TweenAlpha>().delay = 0f;
					TweenAlpha.Begin(levelName_FlashEffect.gameObject,0.15f,1f);
					levelFlashCnt++;

					levelParticleEffect.GetComponent<ParticleSystem>().Play();

					// Snapping back to the start position makes the sweep replay from the same
					// place each cycle.
					levelBrightObj.transform.localPosition = levelBrightObj.GetComponent<TweenPosition>().from;
					levelBrightObj.GetComponent<TweenPosition>().delay = 0;
					TweenPosition.Begin(levelBrightObj,0.3f,levelBrightObj.GetComponent<TweenPosition>().to);
				}
			}
		}
	}



	public void OnFinishedTweenFlashEffect() {
		levelObj[5].GetComponent<UISprite>().color = Color.white;
		TweenAlpha.Begin(levelObj[5],0.3f,0f);
	}

	public void OnClickRePlayDialogBtn() {
		// The shared BtnManager flag blocks repeat taps until something clears it.
		if(!BtnManager.self.GetUsedBtn()) {
			BtnManager.self.SetUsedBtn(true);
			PnlResultControl result = this.GetComponentInParent<PnlResultControl>();
			result.OpenRePlayDialog();
		}
	}

	//Voice
	public void PlayVoice(SoundConfig.VOICE_Type voice_) {
		soundManager.VoiceStop();
		// The clip key comes from the voice type combined with this result's character id.
		soundManager.PlayVoice(seDic_[SoundConfig.GetVoice(voice_,charaID)],-1f,1.0f,2.5f);
	}

	//SE
	public void PlaySE(SoundConfig.SE_Type se_) {
		soundManager.PlaySE(seDic_[SoundConfig.SE_ID[se_]],1f,false);
	}

	void PlayBarSE(int bar_id) {
		// Bar 0 maps to key "s_032" and bar 19 to "s_051"; each key must exist in seDic_.
		string SE_ID = "s_0" + (bar_id+32).ToString();
		soundManager.PlaySE(seDic_[SE_ID],1f,false);
	}
}
