/*
 * Drives a single shared modal dialog. OpenDialog or OpenDiaShotageDialog fills the title and body
 * labels, grows the window sprite by the body height, scales the window in and shows one or two
 * buttons. CreateGetItem and CreateGetVoiceItem add rows to a scrolling grid. Item rows are filled
 * only after InitItemGetDialog downloads one texture per row, in order. OnClickOk and
 * OnClickCancel destroy the rows, reset the window and run the stored callbacks, and the
 * openDialog flag makes both open calls do nothing until one of those handlers closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CommonDialog : MonoBehaviour {
	public delegate void OkCallBack();
	public delegate void CancelCallBack();

	/// <summary>
	/// Static handle set in Awake and cleared in OnDestroy, so callers reach the one live dialog.
	/// </summary>
	public static CommonDialog self;

	[SerializeField]
	private		UILabel		lblTitle;
	[SerializeField]
	private		UILabel		lblText;

	[SerializeField]
	private		GameObject	dialogWindow;

	[SerializeField]
	private		UIWidget	wgtOneButton;
	[SerializeField]
	private		UIWidget	wgtTwoButton;

	[SerializeField]
	private		UIGrid gridDialog;
	[SerializeField]
	private		UIScrollView scrDialog;

	[SerializeField]
	private		GameObject wgtGetItemDialog;
	[SerializeField]
	private		GameObject	wgtGetItemDialogVoice;
	[SerializeField]
	private		GameObject wgtScrollBar;

	private		bool	openDialog			= false;
	/// <summary>
	/// Rows added since the last close; the first two pad the body text, and later ones show the
	/// scroll bar.
	/// </summary>
	private		int		itemCnt				= 0;

	private	OkCallBack		okCallback		= null;
	private	CancelCallBack	cancelCallback	= null;

	private		SoundManager	soundManager	= null;	
	
	/// <summary>
	/// Counts SetOkBtn calls since the last OK; OnClickOk keeps okCallback when this has reached
	/// two or more.
	/// </summary>
	private int collbackCnt = 0;

	/// <summary>
	/// These three lists stay index-aligned: entry i of each describes the same item row, and
	/// InitItem reads them together.
	/// </summary>
	List<GameObject>	itemObjList		= new List<GameObject>();
	List<string>		itemTextList	= new List<string>();

	List<string>		assetNameList	= new List<string>();

	// Use this for initialization
	void Awake () {
		self = this;
	}

	// Use this for initialization
	void Start () {
		lblTitle.text = string.Empty;
		lblText.text = string.Empty;
	}

	void OnDestroy () {
		self			= null;
		soundManager	= null;
	}

	public void OpenDialog(AppConfig.DialogType type, string title, string text) {
		Debug.Log("ダイアログフラグ:" + openDialog);
		if( ! openDialog ) {
			openDialog = true;
			dialogWindow.SetActive(true);
			// Text containing the NGUI closing color tag gets a white label color; untagged text
			// gets a dark grey of about 35 of 255 per channel.
			if( title.IndexOf("[-]") == -1) {
				lblTitle.color = new Color( 0.137f,  0.137f,  0.137f);
			}
			else {
				lblTitle.color = new Color( 255f/255f,  255f/255f,  255f/255f);
			}
			// Text is appended, so the labels must already be empty; Start and both close handlers
			// clear them.
			lblTitle.text += title;
			if( text.IndexOf("[-]") == -1) {
				lblText.color = new Color( 0.137f,  0.137f,  0.137f);
			}
			else {
				lblText.color = new Color( 255f/255f,  255f/255f,  255f/255f);
			}

			lblText.text += text;
            // The window grows by the body label's height on top of its current height, which the
            // close handlers set back to 342.
            dialogWindow.GetComponent<UISprite>().height += lblText.height;
            
            // Starting from zero scale, TweenScale enlarges the window to full size over 0.2
            // seconds.
            dialogWindow.transform.localScale = Vector3.zero;
			TweenScale.Begin(dialogWindow, 0.2f, Vector3.one);
            
			// Any other type leaves both button widgets as they were.
			if( type == AppConfig.DialogType.DIALOG_TYPE_ONE_BUTTON) {
				wgtTwoButton.gameObject.SetActive(false);
				wgtOneButton.gameObject.SetActive(true);
			}
			else if( type == AppConfig.DialogType.DIALOG_TYPE_TWO_BUTTON) {
				wgtOneButton.gameObject.SetActive(false);
				wgtTwoButton.gameObject.SetActive(true);
			}
            StartCoroutine("ScrollReposition");
		}
	}

	// スクロール位置調整（ダイアログを表示した時おかしな状態になるので）
	IEnumerator ScrollReposition()
	{
		// The 0.1 s wait makes the grid and scroll reset run after the opening frame rather than
		// within it.
		yield return new WaitForSeconds(0.1f);
		

        if (gridDialog != null)
        {
            gridDialog.Reposition();
        }
        if (scrDialog != null)
        {
            scrDialog.ResetPosition();
        }
	}

	/// <summary>
	/// Opens a two-button shortage dialog whose OK opens DiaPurchaseDialog. The message gets one
	/// mode-specific line, or none for other modes, plus a line showing the needed and owned
	/// counts; for example, need 5 and own 2 puts 5 and 2 into that line.
	/// </summary>
	public void OpenDiaShotageDialog(AppConfig.GameModeType type, int dia_need_num ,int user_dia_num) {
		if( ! openDialog ) 
		{
			openDialog = true;
			dialogWindow.SetActive(true);
			wgtTwoButton.gameObject.SetActive(true);
			wgtOneButton.gameObject.SetActive(false);
			SetOkBtn(DiaPurchaseDialog.self.OpenDiaPurchaseDialog);
			string  title_blue = "[232323]ダイヤ不足[-]";
			string  text1_blue = "[232323]虹色ダイヤが不足しているため、\n";
			if( type == AppConfig.GameModeType.RHYTHMGAME) {
				text1_blue += "カラオケをはじめることが\n";
			}
			else if( type == AppConfig.GameModeType.ROULETTE) {
				text1_blue += "ルーレットをまわすことが\n";
			}
			else if( type == AppConfig.GameModeType.QUIZ) {
				text1_blue += "クイズをはじめることが\n";
			}
			text1_blue += "できません。[-]\n\n";
			
			string  dia_required_text = "必要：" + dia_need_num.ToString() + "個 所持：" + user_dia_num.ToString() + "個[-]\n";
			string  text2_red = "[dc0909]" + dia_required_text;
			string  text3_red = "[232323]虹色ダイヤを購入しますか？[-]";
			
			lblTitle.text += title_blue;
			lblText.text += text1_blue;
			lblText.text += text2_red;
			lblText.text += text3_red;
			// Body label color is set to white here whatever the content, matching the tagged-text
			// case in OpenDialog.
			lblText.color = new Color( 255f/255f,  255f/255f,  255f/255f);

            dialogWindow.GetComponent<UISprite>().height += lblText.height;
            dialogWindow.transform.localScale = Vector3.zero;
			TweenScale.Begin(dialogWindow, 0.2f, Vector3.one);
            StartCoroutine("ScrollReposition");
        }
	}

	// 余ったアイテムを表示するダイアログ
	public void CreateGetItem(string item_text, string asset_name = "") {
		GameObject wgtDialog = (GameObject)Instantiate( wgtGetItemDialog );
		wgtDialog.transform.parent = gridDialog.transform;
		wgtDialog.transform.localScale = Vector3.one;
		gridDialog.AddChild (wgtDialog.transform);    // グリッドにアイテム追加
		gridDialog.Reposition();
		scrDialog.ResetPosition();
		
		itemObjList.Add( wgtDialog);      // アイテムオブジェクト入れておく
		itemTextList.Add( item_text);
		assetNameList.Add( asset_name);

		// When itemCnt is 0 or 1, four newlines are put before the body text; from the third row
		// on (itemCnt 2), the scroll bar is turned on instead.
		if (itemCnt < 2) {
			string oldText = lblText.text;
			lblText.text = "\n\n\n\n";		// 初期設定でアイテム開封ダイアログ挿しておけば回避できるところ
			lblText.text += oldText;
		} else {
			wgtScrollBar.SetActive( true);
		}

		++itemCnt;
		wgtDialog = null;
	}

	// 収録曲開封ダイアログ
	public void CreateGetVoiceItem(string item_title, string item_text) {
		GameObject wgtDialog = (GameObject)Instantiate( wgtGetItemDialogVoice );
		wgtDialog.GetComponent<WgtDialogGetItemVoice>().Init(item_title, item_text);
		wgtDialog.transform.parent = gridDialog.transform;
		wgtDialog.transform.localScale = Vector3.one;
		dialogWindow.GetComponent<UISprite>().height = 550;
		gridDialog.AddChild (wgtDialog.transform);    // グリッドにアイテム追加
		gridDialog.Reposition();
		scrDialog.ResetPosition();

		if (itemCnt < 2) {
			string oldText = lblText.text;
			lblText.text = "\n\n\n\n";		// 初期設定でアイテム開封ダイアログ挿しておけば回避できるところ
			lblText.text += oldText;
		} else {
			wgtScrollBar.SetActive( true);
		}
		
		++itemCnt;
		wgtDialog = null;
	}

	// ダイアログ開いた後のアイテム初期化を遅らせる
	public void InitItemGetDialog()
	{
		StartCoroutine("InitItem");
	}

	/// <summary>
	/// Loads each asset one at a time in list order: it queues the asset with DownLoadManager,
	/// starts the load, polls every frame until GetLoadEnd, then hands the medium texture and the
	/// text to the row's WgtDialogGetItem.
	/// </summary>
	private IEnumerator InitItem() {
		// DLしてきたリソースで初期化するのでここだけコルーチンを呼ぶようにする
		Texture[]	asset_texture	= new Texture[assetNameList.Count];
		string[]	asset_name	= new string[assetNameList.Count];			// イテレータじゃないからstringでも大丈夫

		for(int i=0; i< assetNameList.Count; ++i) {
			asset_name[i] = assetNameList[i];
			DownLoadManager.self.SetResource( asset_name[i], DownLoadManager.SIZE.M);
			DownLoadManager.self.LoadStart();
			while( ! DownLoadManager.self.GetLoadEnd()) {
				yield return null;
			}
			asset_texture[i] = DownLoadManager.self.GetTexture( asset_name[i], DownLoadManager.SIZE.M);

			itemObjList[i].GetComponent<WgtDialogGetItem>().Init(itemTextList[i], asset_texture[i]);	
			yield return null;
		}
	}

	/// <summary>
	/// Destroys the tracked rows, then every remaining child of the grid (which also catches voice
	/// rows), then empties all three lists so indices start over.
	/// </summary>
	private void DestroyItemList()
	{
		// アイテムリスト削除
		for( int i=0; i < itemObjList.Count; ++i) {
			if( itemObjList[i]) {
				Destroy( itemObjList[i]);
				itemObjList[i].transform.parent = null;
				itemObjList[i] = null;
			}
		}
		if( gridDialog) {
			foreach( Transform child in gridDialog.transform) {
				Destroy( child.gameObject);
			}
		}
		itemObjList.Clear();
		itemTextList.Clear();
		assetNameList.Clear();
	}
	/// <summary>
	/// Everything is reset before okCallback runs, with openDialog already false and cancelCallback
	/// cleared, so the callback may open another dialog.
	/// </summary>
	public void OnClickOk() {
		if( soundManager) {
			soundManager.PlaySE( SoundManager.SE.BTN_OK );
		}
        DestroyItemList();

		openDialog = false;
        itemCnt = 0;
		dialogWindow.GetComponent<UISprite>().height = 342;

        wgtOneButton.gameObject.SetActive(false);
        wgtTwoButton.gameObject.SetActive(false);
		dialogWindow.SetActive(false);
		wgtScrollBar.SetActive( false);
		lblTitle.text = string.Empty;
		lblText.text = string.Empty;
		cancelCallback = null;

        // コールバックはやることが終わってから実行しないとバグる
        if (okCallback != null)
        {
            okCallback.Invoke();
            // Example: one SetOkBtn call gives a count of 1, and the callback is cleared after it
            // runs. If the callback itself calls SetOkBtn, the count reaches 2 and the new
            // callback is kept. Either way the count returns to 0.
            if (collbackCnt <= 1)
            {
                // コールバック消す
                okCallback = null;
            }
            collbackCnt = 0;
        }
	}
	
	/// <summary>
	/// Drops okCallback first so only the cancel callback runs, then runs and clears cancelCallback
	/// before resetting the labels, the flag and the window.
	/// </summary>
	public void OnClickCancel() {
		if( soundManager) {
			soundManager.PlaySE( SoundManager.SE.BTN_CANCEL );
		}
        DestroyItemList();
        okCallback = null;
        if (cancelCallback != null)
        {
            cancelCallback.Invoke();
            cancelCallback = null;
        }
        collbackCnt = 0;
        lblTitle.text = string.Empty;
		lblText.text = string.Empty;
		openDialog = false;

        dialogWindow.GetComponent<UISprite>().height = 342;

        wgtOneButton.gameObject.SetActive(false);
        wgtTwoButton.gameObject.SetActive(false);
		dialogWindow.SetActive(false);
		wgtScrollBar.SetActive( false);
	}

	/// <summary>
	/// Null is ignored and leaves the count unchanged; each non-null call replaces the stored
	/// callback and adds one to collbackCnt.
	/// </summary>
	public void SetOkBtn( OkCallBack callback)	
	{	
		if( callback != null) {
			okCallback = callback;
			++collbackCnt;
		}	
	}
	public void SetCancelBtn( CancelCallBack callback)	
	{	
		if( callback != null) {
			cancelCallback = callback;
		}	
	}
	/// <summary>
	/// Without a sound manager set here, both click handlers stay silent.
	/// </summary>
	public void SetSoundManager( SoundManager sound)	
	{
		soundManager = sound;	 
	}
}
