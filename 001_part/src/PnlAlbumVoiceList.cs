/*
 * Shows voice entries, either all of them or one character's, as pages of six reusable list items,
 * with page arrows, a scrolling caption line and single or continuous playback. A host calls
 * SetAlbum before Init, because Init reads the album controller's selected character and sort
 * settings. Init splits the data by char_id into four lists and sorts the chosen list.
 * SortVoiceInstantiate then cuts out the current page and hands it to a coroutine that waits for
 * downloads and fills the items. Page arrows, continuous play and item taps all refresh through
 * SortVoiceInstantiate and PageNoetherChange. Single and Multiple hold the running playback
 * coroutines, which OnClickStop, OnClickContinuityPlay and SetVoice with flag set stop before
 * anything else plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PnlAlbumVoiceList : MonoBehaviour {
	[SerializeField] GameObject VoiceListItem;			// リストアイテム/プレハブ		
	[SerializeField] GameObject VoiceListItemParent;	// リストアイテムのペアレント
	[SerializeField] GameObject ButtonPlay;				// 連続再生ボタン
	[SerializeField] GameObject ButtonStop;				// 連続再生ストップボタン
	[SerializeField] GameObject AlbumDialog;			// ボイスリスト絞り込み検索ダイアログ
	[SerializeField] BoxCollider LeftPage;				// 矢印を押すやつ
	[SerializeField] BoxCollider RightPage;				// 矢印をおすやつ
	[SerializeField] UIScrollView ScrollView;			// スクロール

	/// <summary>
	/// TweenAlpha list faded out by TweenSet; the first one's finish event triggers AlphaEvent.
	/// </summary>
	[SerializeField] List<TweenAlpha> TA;				// 遷移アニメーション
	/// <summary>
	/// InitTweenPos indexes entries 0 and 1 directly, so at least two are needed.
	/// </summary>
	[SerializeField] List<TweenPosition> Pos;			// TweenPosition

	[SerializeField] UILabel NowVoiceText;				// ボイステキスト
	[SerializeField] UILabel PageText;					// ページ番号テキスト


	[SerializeField] Transform TextPos;					// テキストの移動開始位置

	/// <summary>
	/// The PageItemMax item instances created once by InitInstantiate and reused for every page;
	/// slot k shows the k-th entry of the current page.
	/// </summary>
	List<GameObject> Child = new List<GameObject>();			// 子会つめ
	List<AlbumVoiceData> Voice;
	/// <summary>
	/// sort01 to sort04 are filled by SortVoiceData from entries whose char_id is 1 to 4; entries
	/// with any other id appear only in the full list.
	/// </summary>
	List<AlbumVoiceData> sort01 = new List<AlbumVoiceData>();	// キャラクター（ソート用）
	List<AlbumVoiceData> sort02 = new List<AlbumVoiceData>();	// キャラクター（ソート用）
	List<AlbumVoiceData> sort03 = new List<AlbumVoiceData>();	// キャラクター（ソート用）
	List<AlbumVoiceData> sort04 = new List<AlbumVoiceData>();	// キャラクター（ソート用）
	/// <summary>
	/// Entries of the selected list whose is_get equals num, rebuilt by each SortAction call; both
	/// paging and continuous play index into it.
	/// </summary>
	List<AlbumVoiceData> subavd = new List<AlbumVoiceData>();	// サブ

	AudioClip[] continuityVoice;
	/// <summary>
	/// Clip that OnClickPlay plays; set by SetVoice and by the continuous-play loop.
	/// </summary>
	AudioClip voice;

	GameObject Album;	
	GameObject Item;
	GameObject VoiceItem;	// 再生中VOICEオブジェクト参照渡し
	PnlAlbumControl PAC;
	FooterControl footer;
	SoundManager Sound;

	/// <summary>
	/// Single and Multiple track the single and continuous playback coroutines; cor tracks the
	/// item-filling coroutine.
	/// </summary>
	Coroutine Single;
	Coroutine Multiple;
	Coroutine cor;
	TweenPosition tween;


	/// <summary>
	/// Suffix shown after the current page number, rewritten by setPageNoether whenever the page
	/// count is recomputed.
	/// </summary>
	string PageNoetherText = " / 1";	// ページ番号テキスト
	int PageNumberMax;					// ページの最大番号
	int PageItemMax = 6;				// ページあたりのアイテム数
	int NowPageNumber = 1;				// 現在のページ番号
	/// <summary>
	/// The is_get value an entry must have to be listed or played.
	/// </summary>
	int num = 1;

	/// <summary>
	/// Only stores the number; the list is not refreshed until SortVoiceInstantiate or an arrow
	/// handler runs.
	/// </summary>
	public int npn { set { NowPageNumber = value; } }

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		// Both objects are looked up by name, so they must exist in the scene when this panel
		// starts.
		footer = GameObject.Find ("Controller").GetComponent<MenuControl>().GetFooter();
		Sound = GameObject.Find ("Singleton/SoundManager").GetComponent<SoundManager>();

		InitTweenPos ();
	}


	/// <summary>
	/// TweenPositionの初期化
	/// </summary>
	void InitTweenPos() {
		// Pos[0] slides in from 100 units left and Pos[1] from 100 units right, each ending at its
		// placed position.
		Pos [0].from = Pos [0].transform.localPosition - new Vector3 (100, 0, 0);
		Pos [0].to = Pos [0].transform.localPosition;

		Pos [1].from = Pos [1].transform.localPosition + new Vector3 (100, 0, 0);
		Pos [1].to = Pos [1].transform.localPosition;

		for (int i = 0; i < Pos.Count; i++) {
			Pos [i].enabled = true;
			Pos [i].ResetToBeginning ();
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init (List<AlbumVoiceData> voice,int voice_max) {
		// The list is kept by reference, so sorting the full list with SelectChar 0 reorders the
		// caller's list too. InitInstantiate adds items and SortVoiceData appends, so Init is
		// meant to run once per panel.
		Voice = voice;

		// 子供生成
		InitInstantiate ();

		// VOICEデータを並び替えて配列わけ
		SortVoiceData ();

		// ソート左/右pressed対応順に変更
		// アルバム:0
		// 任意:1~4
		ItemSortOrder (PAC.SelectChar);

		// ソートして生成
		SortVoiceInstantiate ();
		// Runs after SortVoiceInstantiate because SortAction computes PageNumberMax synchronously
		// before the fill coroutine's first yield.
		SetPageArrow ();
	}

	/// <summary>
	/// 子供初期化生成
	/// </summary>
	private void InitInstantiate() {
		// Creates PageItemMax (6) pooled items under the grid; later pages reuse these same
		// objects instead of instantiating more.
		for( int i = 0; i < PageItemMax; ++i ) {
			Item = (GameObject)Instantiate (VoiceListItem);
			Item.transform.parent = VoiceListItemParent.transform;
			Item.transform.localScale = Vector3.one;

			Child.Add (Item);
		}

		VoiceListItemParent.GetComponent<UIGrid> ().Reposition ();
		ScrollView.ResetPosition ();
	}

	/// <summary>
	/// ボイスリストのアイテムを生成する
	/// </summary>
	IEnumerator InstantiateVoiceItem(List<AlbumVoiceData> voice)
	{
		// Waits for any download already in progress before hiding and refilling items.
		while(!PAC.DLM.GetLoadEnd())
		{
			yield return null;
		}

		// アイテムを非表示
		ResetVoiceItem();

		// ボイスアイテムをアクティブにしていく
		for (int i = 0; i < VoiceListItemParent.transform.childCount; i++)
		{
			// Slots past the page's entry count are hidden; the page list never holds more than
			// PageItemMax entries.
			if (voice.Count > i)
			{   
				// ボイスリスト持っているかの判定
				if (voice [i].is_get == num)
				{
					// Loads each entry's asset and waits, so VoiceListItem.Init can read the clip
					// from DownLoadManager afterwards.
					PAC.DLM.SetResource (voice [i].asset_name,DownLoadManager.SIZE.MAX);
					PAC.DLM.LoadStart();

					while(!PAC.DLM.GetLoadEnd())
					{
						yield return null;
					}

					// アイテムオブジェクトにリストのデータを代入
					Child[i].transform.localScale = Vector3.one;
					Child[i].GetComponent<UIDragScrollView>().scrollView = ScrollView;
					Child[i].GetComponent<VoiceListItem>().Init(voice[i]);
					Child[i].GetComponent<VoiceListItem>().SetVoiceList(this.gameObject);

					// Fills one item per frame instead of all at once.
					yield return new WaitForSeconds (Time.deltaTime);
				}
			}
			else
			{
				Child[i].SetActive(false);
			}
		}

		// アイテム位置を整える
		VoiceListItemParent.GetComponent<UIGrid> ().Reposition ();
		ScrollView.ResetPosition ();

		// エラーダイアログ
		if (voice.Count == 0) {
			// With no entries, a one-button dialog opens whose OK runs OnClickReturn, and the
			// coroutine ends here so no slide-in runs.
			CommonDialog.self.OpenDialog(AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON ,"ボイスがありません","ボイスリストはボイス付きの\nカードを手に入れてから、\n利用することができます。");
			CommonDialog.self.SetOkBtn (OnClickReturn);
			if( cor != null ) { StopCoroutine( cor ); cor = null; yield break; }
		}

		// アニメーション用
		List<Vector3> pos = new List<Vector3>();
		// Slide-in: each visible item is moved 600 units right and hidden; the second loop then
		// shows them one by one, 0.1 s apart, and tweens each back. An item at x=0 animates from
		// 600 to 0.
		for (int i = 0; i < voice.Count; i++) {
			Child [i].transform.localPosition += new Vector3 (600, 0, 0);
			Child [i].SetActive (false);

			pos.Add (Child [i].transform.localPosition);
		}

		for (int i = 0; i < voice.Count ; i++) {
			Child [i].SetActive (true);

			TweenPosition tp = Child[i].GetComponent<TweenPosition>();
			tp.from = pos[i];
			tp.to = pos[i] - new Vector3( 600 , 0 , 0 );
			tp.enabled = true;
			tp.ResetToBeginning();

			yield return new WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// ページ前にシート送りボタン
	/// </summary>
	public void OnClickPageNoetherLeft() {
		// Stepping below page 1 clamps without reloading; otherwise the list reloads, and reaching
		// page 1 disables the left arrow.
		--NowPageNumber;

		RightPage.enabled = true;
		// ColorToRGB(16777215) unpacks to 255 in every channel, giving (1,1,1); 8355711 unpacks to
		// 127 per channel, about 0.498, which the code uses for disabled arrows.
		RightPage.GetComponent<UISprite>().color = ColorToRGB(16777215);


		if (NowPageNumber < 1) {
			NowPageNumber = 1;
			LeftPage.enabled = false;
		} else {
			if (NowPageNumber == 1) {
				LeftPage.enabled = false;
				LeftPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
			}
			ResetVoiceItem ();
			SortVoiceInstantiate ();
		}

		// Comes after SortVoiceInstantiate, whose setPageNoether writes "1 / n"; this overwrites
		// it with the real page.
		PageText.text = NowPageNumber + PageNoetherText;

		Debug.Log ("OnClickPageNoetherLeft");
	}

	/// <summary>
	/// ページ後にシート送りボタン
	/// </summary>
	public void OnClickPageNoetherRight() {
		// Mirror of the left handler: clamps at PageNumberMax, and reaching the last page disables
		// the right arrow.
		++NowPageNumber;

		LeftPage.enabled = true;
		LeftPage.GetComponent<UISprite>().color = ColorToRGB(16777215);

		if (NowPageNumber > PageNumberMax) {
			NowPageNumber = PageNumberMax;
			RightPage.enabled = false;
		} else {
			if (NowPageNumber == PageNumberMax) {
				RightPage.enabled = false;
				RightPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
			}
			ResetVoiceItem ();
			SortVoiceInstantiate ();
		}

		PageText.text = NowPageNumber + PageNoetherText;

		Debug.Log ("OnClickPageNoetherRight");
	}

	/// <summary>
	/// Puts the arrows in the first-page state: left off, right on only when there is more than one
	/// page.
	/// </summary>
	public void SetPageArrow() {
		// PageNumberMaxが１ページだったら左右非表示
		if (PageNumberMax == 1) {
			LeftPage.enabled = false;
			LeftPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
			RightPage.enabled = false;
			RightPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
		} else {
			LeftPage.enabled = false;
			LeftPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
			RightPage.enabled = true;
			RightPage.GetComponent<UISprite>().color = ColorToRGB(16777215);
		}
	}

	/// <summary>
	/// With false, both arrows are disabled, as continuous play needs. With true, they are restored
	/// from the page position: page 1 of 1 has both off, page 1 has only right on, the last page
	/// has only left on, and any middle page has both on.
	/// </summary>
	public void PageNoetherChange(bool flag = false) {
		if (flag) {
			if (NowPageNumber == 1) {
				if (PageNumberMax == NowPageNumber) {
					LeftPage.enabled = false;
					LeftPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
					RightPage.enabled = false;
					RightPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
				} else {
					LeftPage.enabled = false;
					LeftPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
					RightPage.enabled = true;
					RightPage.GetComponent<UISprite>().color = ColorToRGB(16777215);
				}
			} else if (PageNumberMax == NowPageNumber) {
				LeftPage.enabled = true;
				LeftPage.GetComponent<UISprite>().color = ColorToRGB(16777215);
				RightPage.enabled = false;
				RightPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
			} else {
				LeftPage.enabled = true;
				LeftPage.GetComponent<UISprite>().color = ColorToRGB(16777215);
				RightPage.enabled = true;
				RightPage.GetComponent<UISprite>().color = ColorToRGB(16777215);
			}
		} else {
			LeftPage.enabled = false;
			LeftPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
			RightPage.enabled = false;
			RightPage.GetComponent<UISprite>().color = ColorToRGB(8355711);
		}
	}


	/// <summary>
	/// Unpacks a 0xRRGGBB integer into 0–1 channels with alpha 1; 8355711 is 0x7F7F7F, so each
	/// channel is 127/255.
	/// </summary>
	private Color ColorToRGB(int val)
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
	/// ボイスアイテムのみ非表示
	/// </summary>
	public void ResetVoiceItem() {
		// Hides every child of the grid; InstantiateVoiceItem reactivates the ones the page needs.
		foreach (Transform child in VoiceListItemParent.transform) {
			child.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// アイテム並べ替え
	/// </summary>
	public void ItemSortOrder(int _select) {
		// 0 sorts the full list and 1–4 sort one character's list; any other value leaves every
		// list unsorted.
		switch (_select) {
		case 0:
			ListSort (Voice, PAC.Display, PAC.AsceDesce);
			break;
		case 1:
			ListSort (sort01, PAC.Display, PAC.AsceDesce);
			break;
		case 2:
			ListSort (sort02, PAC.Display, PAC.AsceDesce);
			break;
		case 3:
			ListSort (sort03, PAC.Display, PAC.AsceDesce);
			break;
		case 4:
			ListSort (sort04, PAC.Display, PAC.AsceDesce);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// ソート番号判定
	/// </summary>
	void ListSort(List<AlbumVoiceData> list,int disp ,int ascedsce)
	{
		// With disp 0, ascedsce 0 sorts by ascending ID and 1 by descending; with disp 1 the
		// directions are swapped. Any other combination leaves the order unchanged.
		if( ascedsce == 0 && disp == 0) 
		{
			list.Sort((AlbumVoiceData mca1, AlbumVoiceData mca2) =>{ return mca1.ID - mca2.ID; });
		}
		else if( ascedsce == 1 && disp == 0)
		{

			list.Sort((AlbumVoiceData mca1, AlbumVoiceData mca2) => { return mca2.ID - mca1.ID; });
		}
		else if( ascedsce == 0 && disp == 1)
		{

			list.Sort((AlbumVoiceData mca1, AlbumVoiceData mca2) => { return mca2.ID - mca1.ID; });
		}
		else if( ascedsce == 1 && disp == 1)
		{
			list.Sort((AlbumVoiceData mca1, AlbumVoiceData mca2) =>{ return mca1.ID - mca2.ID; });
		}
	}

	/// <summary>
	/// ボイスデータを配列格納
	/// </summary>
	void SortVoiceData() {
		// Only appends, so the character lists keep whatever they held before.
		for (int i = 0; i < Voice.Count; i++) {
			switch (Voice [i].char_id) {
			case 1:
				sort01.Add (Voice [i]);
				break;
			case 2:
				sort02.Add (Voice [i]);
				break;
			case 3:
				sort03.Add (Voice [i]);
				break;
			case 4:
				sort04.Add (Voice [i]);
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// ソート番号判定
	/// </summary>
	public void SortVoiceInstantiate() {
		// Stops a previous fill coroutine first so two of them never write to the pooled items at
		// once.
		List<AlbumVoiceData> avd = new List<AlbumVoiceData> ();

		//// コルーチン初期化
		if (cor != null) {
			StopCoroutine (cor);
			cor = null;
		}

		// A SelectChar outside 0–4 leaves avd empty, so the fill coroutine shows the no-voice
		// dialog.
		switch (PAC.SelectChar) {
		case 0:
			SortAction (avd, Voice);
			break;
		case 1:
			SortAction (avd, sort01);
			break;
		case 2:
			SortAction (avd, sort02);
			break;
		case 3:
			SortAction (avd, sort03);
			break;
		case 4:
			SortAction (avd, sort04);
			break;
		default:
			break;
		}

		// 取得済みのアイテムのみを一時格納し、データを渡す場所、指せるボイスデータ配列、画像
		cor = StartCoroutine (InstantiateVoiceItem (avd));
	}

	/// <summary>
	/// 任意のキャラクターのデータの生成
	/// </summary>
	void SortAction(List<AlbumVoiceData> avd , List<AlbumVoiceData> data) {
		Debug.Log (data.Count);

		// Cleared first so each call recomputes the filtered list from scratch.
		subavd.Clear ();

		for (int i = 0; i < data.Count; i++) {
			// ボイスリスト持っているかの判定
			if (data [i].is_get == num) {
				subavd.Add (data [i]);
			}
		}

		// 任意のアイテムの格納
		int scroll = NowPageNumber - 1;
		for (int i = scroll * PageItemMax; i < (scroll * PageItemMax) + PageItemMax; i++) {
			if (subavd.Count > i) {
				avd.Add (subavd [i]);
			}
		}

		// ページ最大計算
		PageNumberMax = Mathf.Max (1, (subavd.Count + PageItemMax - 1) / PageItemMax);
		setPageNoether (PageNumberMax);

		Debug.Log (avd.Count);
	}

	/// <summary>
	/// ページネーター
	/// </summary>
	void setPageNoether(int num)
	{
		// The parameter shadows the num field; only the page count is used here.
		PageNoetherText = " / " + num; 
		PageText.text = 1 + PageNoetherText;
	}

	public void PACUpdate(PnlAlbumControl _PAC)
	{
		PAC = _PAC;
	}

	/// <summary>
	/// 破棄の為のアニメーション
	/// </summary>
	public void TweenSet() {
		// Fades each alpha tween from 1 to 0; only TA[0]'s finish is hooked to AlphaEvent.
		for (int i = 0; i < TA.Count; i++) {
			TA [i].from = 1;
			TA [i].to = 0;
			EventDelegate.Set (TA [0].onFinished, this.AlphaEvent);
			TA [i].enabled = true;
			TA [i].ResetToBeginning ();
		}
	}

	/// <summary>
	/// 表示非表示のイベント
	/// </summary>
	public void AlphaEvent() {
		// Refreshes the album's icons for the current character, shows the album again and
		// destroys this panel, which then triggers OnDestroy.
		PAC.AlphaSet(false);
		PAC.IconSortOrder (PAC.SelectChar);	
		PAC.ResetIcon ();
		PAC.SortIcon (PAC.SelectChar);
		Album.SetActive (true);
		Destroy (this.gameObject);
	}

	/// <summary>
	/// 連続再生
	/// </summary>
	/// <returns>The continuity play.</returns>
	IEnumerator VoiceContinuityPlay() {
		// Both arrows stay disabled during playback. Each pass plays subavd[i] through slot i%6
		// when no voice is sounding, waits the returned length, resets the previous highlight, and
		// turns the page when i reaches a multiple of 6. Example: after the sixth clip i=6, so the
		// page turns to 2 and Child[5] is reset.
		PageNoetherChange (false);
		while(!PAC.DLM.GetLoadEnd())
		{
			yield return null;
		}
		int i = 0;
		float time = 0f;
		while (true) {

			if (!Sound._playVoice && i < subavd.Count) {
				yield return new WaitForSeconds (0.5f);
				while(!PAC.DLM.GetLoadEnd())
				{
					yield return null;
				}
				// Caption is the character's nickname followed by the message in brackets, read
				// from the pooled item in slot i%6.
				string messeage = AppConfig.nickName [(AppConfig.CardCharID)Child [i % PageItemMax].GetComponent<VoiceListItem> ().Voice.char_id] + "「" + Child [i % PageItemMax].GetComponent<VoiceListItem> ().Voice.messeage + "」";
				SetVoice (messeage, null);
				time = Sound.PlayVoice(PAC.DLM.GetAudioClip(Child [i % PageItemMax].GetComponent<VoiceListItem> ().Voice.asset_name,DownLoadManager.SIZE.MAX), 1f, 1f, 2.5f);
				// Lowers the BGM only when it is not muted, so a muted BGM stays at 0.
				if (Sound.bgmSrc.volume != 0f) {
					Sound.bgmSrc.volume = 0.1f;
				}
				SetVoiceObject (Child [i % PageItemMax]);
				Child [i % PageItemMax].GetComponent<VoiceListItem> ().SetAfterSprite ();
				voice = Child [i % PageItemMax].GetComponent<VoiceListItem> ()._clip;
				++i;
				Debug.Log ("start");
				Debug.Log (time);
			}

			yield return new WaitForSeconds (time);


			Debug.Log (Sound._playVoice);

			if (Sound._playVoice && i % PageItemMax - 1 < Child.Count) {
				if (i % PageItemMax < Child.Count && i % PageItemMax != 0) {
					Child [i % PageItemMax - 1].GetComponent<VoiceListItem> ().ResetSprite ();
				} else if (i % PageItemMax == 0) {
					OnClickPageNoetherRight ();
					PageNoetherChange (false);
					Child [PageItemMax - 1].GetComponent<VoiceListItem> ().ResetSprite ();
				}
				Sound._playVoice = false;
				time = 0f;
				Debug.Log ("reset");
			}

			// Once all entries have played, restores the BGM and calls OnClickStop, which also
			// stops this coroutine through Multiple.
			if (!Sound._playVoice && i >= subavd.Count) {
				Sound.bgmSrc.volume = Sound.bgmVol;
				Debug.Log ("end");
				OnClickStop ();
				yield break;
			}
		}
	}

	/// <summary>
	/// 単体再生
	/// </summary>
	/// <returns>The play.</returns>
	/// <param name="_clip">Clip.</param>
	IEnumerator VoicePlay(AudioClip _clip) {
		// Waits 0.5 s, plays the clip with the BGM lowered, waits the length PlayVoice returns,
		// then restores volume and resets the buttons.
		float time = 0f;
		yield return new WaitForSeconds (0.5f);
		time = Sound.PlayVoice(_clip, 1f, 1f, 2.5f);
		if (Sound.bgmSrc.volume != 0f) {
			Sound.bgmSrc.volume = 0.1f;
		}
		Debug.Log ("start");
		yield return new WaitForSeconds (time);
		Sound.bgmSrc.volume = Sound.bgmVol;
		Debug.Log ("end");
		Sound.VoiceStop (0f);
		OnClickStop ();
		yield break;
	}

	/// <summary>
	/// 再生ストップボタン
	/// </summary>
	void ButtonChange(bool flag = false) {
		// true shows the play button; false shows the stop button.
		if (flag) {
			ButtonPlay.SetActive (true);
			ButtonStop.SetActive (false);
		} else {
			ButtonPlay.SetActive (false);
			ButtonStop.SetActive (true);
		}
	}

	/// <summary>
	/// OnDestroy
	/// </summary>
	void OnDestroy() {
		// Whatever state playback was in, the footer and BGM volume are restored and the voice is
		// stopped.
		footer.VisibleFooter (true);
		Sound.bgmSrc.volume = Sound.bgmVol;
		Sound.VoiceStop (1f);
		Child.Clear ();
	}

	/// <summary>
	/// OnClick
	/// </summary>
	public void OnClickReturn() {
		// Resets the album's paging and disables TA[0]'s collider so repeated taps cannot restart
		// the fade-out.
		PAC.sm.PlaySE (PAC.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.CANCEL]], 1f, false);
		PAC.PageInit ();
		PAC.SetPageArrow ();
		TA [0].GetComponent<BoxCollider> ().enabled = false;
		TweenSet ();
	}
	/// <summary>
	/// OnClickPlay
	/// </summary>
	public void OnClickPlay() {
		// Needs a clip set through SetVoice and no single play running; a second tap while playing
		// does nothing.
		if (voice != null && Single == null) {
			Single = StartCoroutine (VoicePlay (voice));
			ButtonChange (false);
		}
	}

	/// <summary>
	/// PageInit
	/// </summary>
	public void PageInit() {
		// Sets the page to 2 and reuses the left-arrow handler, which drops to page 1, fixes the
		// arrows and reloads.
		if (NowPageNumber != 1) {
			NowPageNumber = 2;
			OnClickPageNoetherLeft ();
		}
	}

	/// <summary>
	/// OnClickContinuityPlay
	/// </summary>
	public void OnClickContinuityPlay() {
		// Returns to page 1 first so slot i%6 lines up with subavd[i] in the continuous-play loop.
		Sound.VoiceStop (0f);
		PageInit ();
		if (Single != null) {
			StopCoroutine (Single);
			Single = null;
		}
		if (Multiple != null) {
			StopCoroutine (Multiple);
			Multiple = null;
		}
		if (Multiple == null && Single == null) {
			Multiple = StartCoroutine (VoiceContinuityPlay ());
			ButtonChange (false);
		}
	}

	/// <summary>
	/// OnClickStop
	/// </summary>
	public void OnClickStop() {
		// Restores the arrows, stops the voice, restores the BGM, ends both playback coroutines
		// and shows the play button again.
		PageNoetherChange (true);
		Sound.VoiceStop (0f);
		Sound.bgmSrc.volume = Sound.bgmVol;
		if (Single != null) {
			StopCoroutine (Single);
			Single = null;
		}
		if (Multiple != null) {
			StopCoroutine (Multiple);
			Multiple = null;
		}
		ButtonChange (true);
	}

	/// <summary>
	/// OnClickSearch
	/// </summary>
	public void OnClickSearch() {
		PAC.sm.PlaySE (PAC.seDic_ [SoundConfig.SE_ID [SoundConfig.SE_Type.OK]], 1f, false);
		// The dialog is parented beside the album rather than under this panel.
		GameObject ad = (GameObject)Instantiate (AlbumDialog);
		ad.transform.parent = Album.transform.parent;
		ad.transform.localPosition = Vector3.zero;
		ad.transform.localScale = Vector3.one;
		ad.GetComponent<AlbumDialog> ().Init (PAC.SelectChar , Album.GetComponent<PnlAlbumControl>() , this.GetComponent<PnlAlbumVoiceList>());
	}

	/// <summary>
	/// SETアルバム
	/// </summary>
	public void SetAlbum(GameObject album)
	{
		Album = album;
		PAC = Album.GetComponent<PnlAlbumControl> ();
	}

	/// <summary>
	/// 再生中VOICEオブジェクト参照代入渡し
	/// </summary>
	public void SetVoiceObject(GameObject _obj = null) {
		// Restores the previous item's normal sprite before storing the new one; passing null just
		// clears the highlight.
		if (VoiceItem != null) {
			if (VoiceItem.GetComponent<VoiceListItem> () != null) {
				VoiceItem.GetComponent<VoiceListItem> ().ResetSprite ();
			}
		}

		VoiceItem = _obj;
	}

	/// <summary>
	/// VOICEダイアログ用ボイスの代入
	/// </summary>
	public void SetVoice (string nowtext , AudioClip _voice = null , bool flag = false) {
		// Line breaks are stripped so the caption stays on one line for the scrolling check below.
		NowVoiceText.text = nowtext;
		// スペース消去
		NowVoiceText.text = NowVoiceText.text.Replace("\r",string.Empty).Replace("\n",string.Empty);

		// ScrollView リセットポジション
		NowVoiceText.transform.parent.GetComponent<UIScrollView> ().ResetPosition ();
		tween = NowVoiceText.GetComponent<TweenPosition>();
		NowVoiceText.transform.position = TextPos.position;

		// ウィスジェットの幅よりテキストの幅が大きければ作動
		if (NowVoiceText.width >= NowVoiceText.transform.parent.GetComponent<UIPanel>().width) {
			tween.from = NowVoiceText.transform.localPosition;
			Vector3 v = new Vector3(NowVoiceText.transform.parent.GetComponent<UIPanel>().width - NowVoiceText.width  ,0 , 0);
			v.x += NowVoiceText.transform.localPosition.x;
			tween.to = v;
			tween.duration = NowVoiceText.width / 150f;
			tween.enabled = true;
			tween.ResetToBeginning ();
		} else if( NowVoiceText.width < NowVoiceText.transform.parent.GetComponent<UIPanel>().width){
			tween.enabled = false;
			tween = null;
		}

		// Continuous play passes null here and assigns the item's clip to voice right afterwards.
		voice = _voice;

		// Set by item taps: stops current playback and immediately plays the new clip.
		if (flag) {
			Sound.VoiceStop(0f);
			if (Single != null) {
				StopCoroutine (Single);
				Single = null;
			}
			if (Multiple != null) {
				StopCoroutine (Multiple);
				Multiple = null;
			}
			OnClickPlay ();
		}
	}

	public void ResetText() {
		NowVoiceText.text = string.Empty;
	}

	/// <summary>
	/// テキストTwean
	/// </summary>
	void TextTweenStop() {
		// Stops the caption's scroll and snaps its scroll view back.
		NowVoiceText.GetComponent<TweenPosition> ().enabled = false;
		NowVoiceText.transform.parent.GetComponent<UIScrollView>().ResetPosition ();
	}

	/// <summary>
	/// TweenTextFinished
	/// </summary>
	public void OnFinishedTweenText() {
		// Restarts only while a scrolling caption is active, since SetVoice nulls tween for short
		// text.
		if (tween != null) {
			StartCoroutine ("Delay");
		}
	}
	/// <summary>
	/// Pauses 1 s at the end position, then replays the scroll from the start.
	/// </summary>
	IEnumerator Delay() {
		yield return new WaitForSeconds (1f);
		tween.enabled = true;
		tween.ResetToBeginning ();
	}
}
