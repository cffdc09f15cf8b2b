/*
 * One entry in a voice list. Init fills the label, sprite and outline color from the entry's
 * char_id and fetches its clip. A tap hands the entry to the panel registered through
 * SetVoiceList, either the album voice list or the alarm voice panel, and switches the sprite to
 * its highlighted form.
 */
using UnityEngine;

public class VoiceListItem : MonoBehaviour {
	[SerializeField] UILabel VoiceText;

	[HideInInspector]
	public AlbumVoiceData Voice;

	GameObject VoiceList;

	[HideInInspector]
	public AudioClip _clip;

	/// <summary>
	/// These arrays are indexed by char_id, so only ids 0 to 4 are valid.
	/// </summary>
	string[] spriteName  = new string[] { "None" , "serihu_y_03", "serihu_r_03", "serihu_g_03", "serihu_b_03" };
	string[] afterSpriteName  = new string[] { "None" , "serihu_y_04", "serihu_r_04", "serihu_g_04", "serihu_b_04" };
	/// <summary>
	/// Packed 0xRRGGBB values, unpacked by ColorToRGB for the label outline.
	/// </summary>
	int[] color  = new int[] { 0 , 8018978 , 7478578 , 4160034 , 481131 };

	string voicetext;

	Coroutine cor;

	public void Init(AlbumVoiceData voice) {
		Voice = voice;

		voicetext = AppConfig.nickName [(AppConfig.CardCharID)Voice.char_id] + "「" + Voice.messeage + "」";
		// Text longer than 17 characters keeps 16 and adds "...": a 20-character string becomes
		// 19. Line breaks are stripped after truncation.
		if (voicetext.Length > 17) {
			VoiceText.text = voicetext.Substring (0, 16) + "...";
		} else {
			VoiceText.text = voicetext;
		}

		// スペース消去
		VoiceText.text = VoiceText.text.Replace ("\r", string.Empty).Replace ("\n", string.Empty);

		this.GetComponent<UISprite>().spriteName = spriteName[Voice.char_id];

		VoiceText.effectColor = ColorToRGB (color [Voice.char_id]);

		// Reads an already downloaded clip; the album list waits for the load before calling Init.
		_clip = DownLoadManager.self.GetAudioClip (Voice.asset_name,DownLoadManager.SIZE.MAX);
	}

	public Color ColorToRGB(int val)
	{
		float f = (1.0f / 255.0f);
		Color c;
		c.r = f * ((val >> 16) & 0xff);
		c.g = f * ((val >> 8) & 0xff);
		c.b = f * (val & 0xff);
		c.a = 1.0f;
		return c;
	}

	/// <summary>
	/// 再生ボイスリストオブジェクト渡し
	/// </summary>
	public void SetVoiceList(GameObject voicelist) {
		VoiceList = voicelist;		
	}


	/// <summary>
	/// 再生中でなければスプライト変更
	/// </summary>
	public void ResetSprite() {
		this.GetComponent<UISprite>().spriteName = spriteName[Voice.char_id];
	}

	/// <summary>
	/// 再生中スプライト変更
	/// </summary>
	public void SetAfterSprite() {
		this.GetComponent<UISprite>().spriteName = afterSpriteName[Voice.char_id];
	}

	/// <summary>
	/// 押されたときのイベント
	/// </summary>
	public void OnClickVoiceTextUpdata() {
		// 目覚ましから起動した場合の条件分岐
		if (VoiceList.GetComponent<PnlAlbumVoiceList> () != null) {
			VoiceList.GetComponent<PnlAlbumVoiceList> ().PageNoetherChange (true);
			VoiceList.GetComponent<PnlAlbumVoiceList> ().SetVoiceObject (this.gameObject);
			VoiceList.GetComponent<PnlAlbumVoiceList> ().SetVoice (voicetext, DownLoadManager.self.GetAudioClip(Voice.asset_name,DownLoadManager.SIZE.MAX), true);
			this.GetComponent<UISprite>().spriteName = afterSpriteName[Voice.char_id];
		} else if (VoiceList.GetComponent<PnlAlarmVoiceSet> () != null) {
			// The alarm panel gets a path built from the asset name instead of a clip.
			string url = "alarm/Android/" + Voice.asset_name + ".mp3";
			VoiceList.GetComponent<PnlAlarmVoiceSet> ().SetVoice (voicetext, url, Voice.time);
			VoiceList.GetComponent<PnlAlarmVoiceSet> ().SetVoiceObject (this.gameObject);
			this.GetComponent<UISprite>().spriteName = afterSpriteName[Voice.char_id];
		}
	}
}
