/*
 * Fills one song banner from a song-list JSON reply and reports taps on it. Init reads the entry
 * at music_id into a MusicListData and sets the title, difficulty, cost, zero-padded high score,
 * lock cover, first-clear rewards, and combo and rank sprites. It also picks banner colours by
 * difficulty. A long title scrolls in a loop through TweenPosition and OnFinishedTweenMusicTitle.
 * A tap hands the data to PnlMusicListControl, and DialogOkBtn later releases the button lock and
 * forwards the song ID and life cost to the registered callback.
 */
using UnityEngine;
using LitJson;

public class WgtMusicBanner : MonoBehaviour {

	// 楽曲情報
	private MusicListData musicListData;
	[SerializeField] private UITexture texJacketImage;
	[SerializeField] private UILabel lblTitle;
	[SerializeField] private UILabel lblDifficultyNum;
	[SerializeField] private UILabel lblUseLife;
	[SerializeField] private UILabel lblHighScore;
	[SerializeField] private UILabel lblMusicOpenText;
	[SerializeField] private UISprite sprLevel;
	[SerializeField] private UISprite sprBackGround;
	[SerializeField] private GameObject lockCoverObj;

	//楽曲の識別ID
	private int musicID;

	// コンボ関係
	[SerializeField] private UISprite sprComboStatus;

	//コールバック
	public delegate void MusicBannerCallBack(int music_id,int use_life);
	private MusicBannerCallBack musicBannerCallback;

	// ミュージックバナーテキストの色
	private Color textColor;

	//バナー文字列切り替え情報
	private Vector3 fromPos;
	private Vector3 toPos;
	private float time;

	void Start()
	{
	}

	public void Init(JsonData jsonData,	int music_id,
								Texture asset_texture)
	{
		musicListData = new MusicListData();
		musicID = music_id;
		texJacketImage.mainTexture = asset_texture;
		// jsonData["data"] is indexed by music_id, so the ID also serves as the entry position.
		string title = (string)jsonData["data"][music_id]["title"].ToString();
		musicListData.title = (string)jsonData["data"][music_id]["title"].ToString();
		lblTitle.text = musicListData.title;
		//曲名の文字列が一定幅以上の場合スライドする
		if((410.0f) <= lblTitle.width){
			lblTitle.text += "     ";
			fromPos = lblTitle.transform.localPosition;
			toPos = fromPos;
			// Example: a 500-wide title slides 500 units left over 5 seconds, or 100 units per
			// second. Spaces and a second copy of the title are appended so the copy fills the
			// gap.
			toPos.x -= lblTitle.width;
			time = lblTitle.width/100f;

			TweenPosition.Begin(lblTitle.gameObject,time,toPos); 
			lblTitle.text += musicListData.title;
		}
		musicListData.difficulty_num = int.Parse(jsonData["data"][music_id]["difficulty_num"].ToString());
		lblDifficultyNum.text = "難易度 "+musicListData.difficulty_num.ToString();
		musicListData.use_life = int.Parse(jsonData["data"][music_id]["use_life"].ToString());
		// A cost of zero is shown as free.
		if(musicListData.use_life != 0){
			lblUseLife.text = "消費     "+musicListData.use_life.ToString ();
		}else{
			lblUseLife.text = "消費     フリー";
		}

		musicListData.high_score = int.Parse(jsonData["data"][music_id]["high_score"].ToString());	
		string formedHighScore = string.Format("{0:#,0}", musicListData.high_score);
		// Pads the score to seven digits with grouping. A score of 12345 gets two extra pieces,
		// "0," then "0", giving "0,012,345"; a score of 0 gives "0,000,000".
		int addCommaCount = 7 - (musicListData.high_score.ToString().Length);
		string addHighScoreTxt = string.Empty;
		for(int k = 0; k < addCommaCount; k++){
			addHighScoreTxt += "0";
			if(k == 0 || k == 3){
				addHighScoreTxt += ",";
			}
		}
		addHighScoreTxt += formedHighScore;
		lblHighScore.text = "HighScore " + addHighScoreTxt;
		musicListData.difficulty_id = int.Parse(jsonData["data"][music_id]["difficulty_id"].ToString());
		musicListData.music_series_id = int.Parse(jsonData["data"][music_id]["music_series_id"].ToString());
		musicListData.jacket_asset_name = jsonData["data"][music_id]["jacket_asset_name"].ToString();
		musicListData.music_asset_name = jsonData["data"][music_id]["music_asset_name"].ToString();
		musicListData.open_status = int.Parse(jsonData["data"][music_id]["open_status"].ToString());
		// Only an open_status of 0 shows the lock; other values leave the cover as set in the
		// scene.
		if(musicListData.open_status == 0){
			lockCoverObj.SetActive(true);
			lblMusicOpenText.gameObject.SetActive(true);
		}

		//PnlResult用
		musicListData.firstRewardItemDataNum = int.Parse((jsonData["data"][music_id]["first_reward_item_count"].ToString()));
		// Array length follows first_reward_item_count, so the item list must hold at least that
		// many entries.
		musicListData.firstRewardItemData = new FirstRewardItemData[musicListData.firstRewardItemDataNum];
		for (int i = 0; i < musicListData.firstRewardItemDataNum; i++) {

			musicListData.firstRewardItemData[i] = new FirstRewardItemData();
			musicListData.firstRewardItemData[i].item_name = jsonData["data"][music_id]["first_reward_items"][i]["item_name"].ToString();
			musicListData.firstRewardItemData[i].item_asset_name = jsonData["data"][music_id]["first_reward_items"][i]["item_asset_name"].ToString();
			//取得時のコメントにnullが入る可能性が存在
			musicListData.firstRewardItemData[i].item_desc = (jsonData["data"][music_id]["first_reward_items"][i]["item_desc"] != null) ? jsonData["data"][music_id]["first_reward_items"][i]["item_desc"].ToString() : null;
			musicListData.firstRewardItemData[i].item_num = int.Parse((jsonData["data"][music_id]["first_reward_items"][i]["item_num"].ToString()));
			musicListData.firstRewardItemData[i].item_get = int.Parse((jsonData["data"][music_id]["first_reward_items"][i]["item_get"].ToString()));
		}
		// combo_statusに合わせてFULLCOMBO、PERFECT!のスプライトを変更する
		int comboStatus = int.Parse((jsonData["data"][music_id]["combo_status"].ToString()));
		if(comboStatus == 1){
			sprComboStatus.gameObject.SetActive(true);
			sprComboStatus.spriteName = "full";
		}else if(comboStatus == 2){
			sprComboStatus.gameObject.SetActive(true);
			sprComboStatus.spriteName = "perfect";
		}
		// レベルアイコンのsprite設定
		int S_Level = int.Parse(jsonData["data"]["GAME_LEVEL_MIN_LIST"][0].ToString());
		int A_Level = int.Parse(jsonData["data"]["GAME_LEVEL_MIN_LIST"][1].ToString());
		int B_Level = int.Parse(jsonData["data"]["GAME_LEVEL_MIN_LIST"][2].ToString());

		if(S_Level <= musicListData.high_score){
			sprLevel.spriteName = "level_S_01";
		}else if(A_Level <= musicListData.high_score){
			sprLevel.spriteName = "level_A_01";
		}else if(B_Level <= musicListData.high_score){
			sprLevel.spriteName = "level_B_01";
		}else if(musicListData.high_score == 0){
			// A zero score shows a hyphen only when it is below the B threshold.
			sprLevel.spriteName = "hyphen";
		}else{
			sprLevel.spriteName = "level_C_01";
		}

		//難易度に寄ってバナーの色とテキストを変更
		int musicBannerColor = 0;
		int musicOpenTextColor = 0;
		// Difficulty 0 leaves the unlock text unchanged. An ID outside 0 to 2 leaves the colour at
		// 0, which converts to black.
		if (musicListData.difficulty_id == 0) {
			musicBannerColor = 5655563;
			sprBackGround.spriteName = "banner_easy_01";
		} else if (musicListData.difficulty_id == 1) {
			musicBannerColor = 1657865;
			musicOpenTextColor = 5350200;
			sprBackGround.spriteName =  "banner_normal_01";
			lblMusicOpenText.text = "EASY『A』以上で解放";
			lblMusicOpenText.effectColor = ColorConvert(musicOpenTextColor);
		} else if (musicListData.difficulty_id == 2) {
			musicBannerColor = 3411277;
			musicOpenTextColor = 10568132;
			sprBackGround.spriteName = "banner_hard_01";
			lblMusicOpenText.text = "NORMAL『A』以上で解放";
			lblMusicOpenText.effectColor = ColorConvert(musicOpenTextColor);
		}
		textColor = ColorConvert(musicBannerColor);
		lblTitle.effectColor = textColor;
		lblDifficultyNum.color = textColor;
		lblHighScore.color = textColor;
		lblUseLife.color = textColor;
	}

	// バナーテキスト、エフェクトテキスト
	private Color ColorConvert(int val)
	{
		Color res;
		// Scales each byte by about 1/255; 0xFF8000 yields r = 1, g ≈ 0.502, b = 0, with alpha 1.
		float rate = 0.003921569f;
		res.r = rate * ((val>>16)&0xFF);
		res.g = rate * ((val>>8)&0xFF);
		res.b = rate * ((val)&0xFF);
		res.a = 1.0f;
		return res;
	}

	private void DialogOkBtn()
	{
		// Releases the lock set in OnClickMusicSelect.
		BtnManager.self.SetUsedBtn(false);
		if (musicBannerCallback != null)
		{
			musicBannerCallback(musicID, musicListData.use_life);
		}
	}

	public void SetMusicBannerCallBack(MusicBannerCallBack callback)
	{
		// A null callback leaves the existing one in place.
		if (callback != null)
		{
			musicBannerCallback = callback;
		}
	}

	// 楽曲のバナーを押した時の処理
	public void OnClickMusicSelect()
	{
		// Ignored while any button holds the shared lock or while this object's own TweenPosition
		// is running.
		if (BtnManager.self.GetUsedBtn() == false && 
			GetComponent<TweenPosition>().enabled == false)
		{
			BtnManager.self.SetUsedBtn(true);
	
			PnlMusicListControl.self.SelectMusicWindowSlideIn(musicID,musicListData,textColor);
		}
	}

	// Music Titleが終わる度に呼ばれる
	public void OnFinishedTweenMusicTitle()
	{
		// Snaps back to the start and replays the same tween, so the title scrolls endlessly.
		lblTitle.gameObject.transform.localPosition = fromPos;
		TweenPosition.Begin(lblTitle.gameObject,time,toPos); 
	}
}
