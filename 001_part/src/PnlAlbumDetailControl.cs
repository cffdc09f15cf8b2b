/*
 * Shows one album card's detail panel. SetAlbum must run before Init, because Init starts the Load
 * coroutine, which at once reads the caller's PnlAlbumControl to wait on its Loadflag. Load then
 * registers the card's L and LL textures and every voice clip with DownLoadManager, waits for the
 * download and stores the results. The L texture is shown here, while the LL texture and the clips
 * are handed to a new PnlAlbumVoiceControl panel by OnClickVoice. OnClickReturn shows the album
 * list again, fades this panel out and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PnlAlbumDetailControl : MonoBehaviour {

	[SerializeField]
	private GameObject Voice;		//ボイス表示のプレハブ
	[SerializeField]
	private GameObject VoiceText;	//ボイスリストのテキストボタン
	[SerializeField]
	private UITexture MainTexture;
	[SerializeField]
	private UILabel Title;

	[SerializeField]
	private List<TweenPosition> TP;

	private AlbumCardData cardData;

	private string[] VoiceListText;		//ボイスリストの名前
	private string[] VoiceListName;		//キャラ名
	private string VoiceListTitle = "ボイステキスト";	//ダイアログのタイトル
	private GameObject Album; 			//呼び出し元格納用
	private PnlAlbumControl PAC;		//呼び出し元スクリプト
	private GameObject voice;			//ボイス生成時格納用
	private AudioClip[] voiceClip;		//ボイス格納用
	private Texture nextTex;
	private Coroutine cor;              //コルーチン保持用

	void Awake()
	{
		InitTweenPos ();
	}

	/// <summary>
	/// Each tween ends at the object's position in the scene and starts 100 units away, e.g. an
	/// item at x=50 slides from x=-50 to 50; ResetToBeginning snaps every tween back to its start
	/// so it plays in from there.
	/// </summary>
	void InitTweenPos()
	{
		//左メニュー写真用
		TP [0].from = TP [0].transform.localPosition - new Vector3 (100, 0f, 0f);
		TP [0].to = TP [0].transform.localPosition;

		//右
		TP [1].from = TP [1].transform.localPosition + new Vector3 (100, 0f, 0f);
		TP [1].to = TP [1].transform.localPosition;
		
		//ボタン
		TP [2].from = TP [2].transform.localPosition - new Vector3 (0f, 100f, 0f);
		TP [2].to = TP [2].transform.localPosition;

		//初期化
		for (int i = 0; i < TP.Count; i++) {
			TP[i].enabled = true;
			TP[i].ResetToBeginning();
		}
	}
	public void Init(AlbumCardData album)
	{
		//名前を表示
		cardData = album;
		Title.text = cardData.name;
		// With no voices the text button is hidden, so the name and text arrays are only filled,
		// one entry per VoiceData item, when voice_size is above zero.
		if (cardData.voice_size == 0) {
			VoiceText.SetActive (false);
		} else {
			VoiceListText = new string[album.voice_size];
			VoiceListName = new string[album.voice_size];
			for (int i = 0; i < album.voice_size; i++) {
				VoiceListText [i] = album.VoiceData [i].messeage;
				VoiceListName [i] = AppConfig.nickName [(AppConfig.CardCharID)album.VoiceData [i].char_id].ToString();
			}
		}
		// Started by name; the stored handle lets SetAlbum stop it.
		cor = StartCoroutine ("Load");
	}

	IEnumerator Load()
	{
		PnlLoadingShort.self.LoadStart ();

		//ロード完了まで待機する
		while (PAC.Loadflag) {
			yield return null;
		}
		//ダウンロードマネージャーに登録
		DownLoadManager.self.ResetDic ();
		DownLoadManager.self.SetResource (cardData.asset_name, DownLoadManager.SIZE.L);
		DownLoadManager.self.SetResource (cardData.asset_name, DownLoadManager.SIZE.LL);
		List<string> sound = new List<string> ();
		for (int i = 0; i < cardData.VoiceData.Count; i++) {
			sound.Add (cardData.VoiceData [i].asset_name);
		}
		string[] Clip = sound.ToArray ();
		// Clip names follow VoiceData order, so voiceClip lines up with VoiceListText.
		DownLoadManager.self.SetResource (Clip, DownLoadManager.SIZE.MAX, null);
		
		DownLoadManager.self.LoadStart ();
		
		while (!DownLoadManager.self.GetLoadEnd ()) {
			yield return null;
		}
		
		MainTexture.mainTexture = DownLoadManager.self.GetTexture (cardData.asset_name, DownLoadManager.SIZE.L);
		nextTex = DownLoadManager.self.GetTexture (cardData.asset_name, DownLoadManager.SIZE.LL);
		// nextTex and voiceClip are only set once loading ends; before that OnClickVoice passes
		// null values.
		voiceClip = DownLoadManager.self.GetAudioClip (Clip, DownLoadManager.SIZE.MAX);
		
		PnlLoadingShort.self.LoadEnd ();	
	}
	
	public void SetAlbum(GameObject album)
	{
		Album = album;
		// Stops a Load still running from an earlier Init so it cannot write its results later.
		if (cor != null)
		{
			StopCoroutine(cor);
			cor = null;
		}
		PAC = Album.GetComponent<PnlAlbumControl> ();
	}
	public void OnClickReturn()
	{
		// The album list is shown before the fade; this panel is destroyed only when the alpha
		// tween finishes.
		Album.SetActive (true);
		PAC.sm.PlaySE (PAC.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.CANCEL]]);
		GetComponent<TweenAlpha> ().enabled = true;
		GetComponent<TweenAlpha> ().ResetToBeginning ();
		EventDelegate.Set (GetComponent<TweenAlpha> ().onFinished, TweenEnd);

	}
	public void TweenEnd()
	{
		Destroy(gameObject);
	}
	public void OnClickVoice()
	{
		voice = Instantiate (Voice) as GameObject;
		// Parented beside the album panel rather than under this one, so it is not destroyed along
		// with this panel.
		voice.transform.parent = Album.transform.parent;
		voice.transform.localPosition = Vector3.zero;
		voice.transform.localScale = Vector3.one;

		// Without voices only the texture is passed, so the voice panel starts no playback.
		if (cardData.voice_size == 0) {
			voice.GetComponent<PnlAlbumVoiceControl>().Init(nextTex);
		} else {
			voice.GetComponent<PnlAlbumVoiceControl>().Init(nextTex,voiceClip);
		}
	}
	public void OnClickVoiceText()
	{
		PAC.sm.PlaySE (PAC.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.OK]]);
		CommonDialog.self.OpenDialog (AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON, VoiceListTitle, " ");
		for (int i = 0; i < VoiceListText.Length; i++) {
			// Each line is wrapped in Japanese quote brackets and paired with its character's
			// nickname.
			CommonDialog.self.CreateGetVoiceItem(VoiceListName[i],"「" + VoiceListText[i] + "」");
		}
	}
}
