/*
 * Shows the issued takeover code on a scrollable page and lets the player send it by mail. Awake
 * lays out an explanation, the code in a large red centred label, and a reminder, stacking them
 * downward through the running offset yy. The code is read from wgtGMenu.user_code once in Awake,
 * so it must already be set when this object wakes. The send button opens a mailto link with no
 * recipient, and the close button notifies the menu, then hides the window and its background.
 */
using UnityEngine;
using System;

public class WgtMenuCode2 : MonoBehaviour {

	/// <summary>
	/// 要素間の幅.
	/// </summary>
	private const int	ELEMENT_SPACE = 16;

	// インスペクタからセット
	[SerializeField]
	private WgtGMenu wgtGMenu;
	[SerializeField]
	private GameObject wgtBg;
	[SerializeField]
	private GameObject wgtMenuCode2;
	[SerializeField]
	private UIScrollView scroll;
	[SerializeField]
	private UILabel lblTitle;
	[SerializeField]
	private GameObject	dragScroll;
	[SerializeField]
	private GameObject	prtWgtSubTitle;
	[SerializeField]
	private GameObject	prtLblText;

	private GameObject	objDragScroll;
	/// <summary>
	/// Local y of the next element; starts at 0 and decreases by each element's height plus
	/// ELEMENT_SPACE.
	/// </summary>
	private float		yy;
	
	// 自元クラスへの参照
	public static WgtMenuCode1 self = null;
	
	void Awake() {
		objDragScroll = (GameObject)Instantiate(dragScroll);
		objDragScroll.transform.parent = scroll.transform;
		objDragScroll.transform.localScale = Vector3.one;
		objDragScroll.transform.localPosition = Vector3.zero;
		yy = 0;

		lblTitle.text = "引き継ぎコードを発行";
		this._AddText("新しい端末でダウンロードした\n本アプリを起動し、タイトル画面の\n「引き継ぎ」を選択して、\n引き継ぎコードを入力してください。\n");
		// The [b] and [/b] tags are NGUI bold markup, so the code line is drawn bold.
		this._AddTextR("[b]引き継ぎコード：\n" + wgtGMenu.user_code + "[/b]");
		this._AddText("\n※メモやスクリーンショットなどで\n　必ず記録してください。");
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable () {
		// Returns the scroll view to its start on every show, so the explanation is visible first.
		scroll.ResetPosition();
	}
	
	private void _AddText(string text) {
		GameObject	obj;
		float		vv;
		obj = (GameObject)Instantiate(prtLblText);
		obj.GetComponent<UILabel>().text = text;
		
		vv = obj.GetComponent<UILabel>().height;
		obj.transform.parent = objDragScroll.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0, yy, 1);
		yy -= (vv + ELEMENT_SPACE);
	}

	private void _AddTextR(string text) {
		GameObject	obj;
		float		vv;
		obj = (GameObject)Instantiate(prtLblText);
		obj.GetComponent<UILabel>().text = text;
		// Colour, size and alignment are set before the height is read below, so the spacing is
		// taken after these changes.
		obj.GetComponent<UILabel>().color = new Color(0.863f, 0.035f, 0.035f);
		obj.GetComponent<UILabel>().fontSize = 36;
		obj.GetComponent<UILabel>().alignment = NGUIText.Alignment.Center;
		
		vv = obj.GetComponent<UILabel>().height;
		obj.transform.parent = objDragScroll.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0, yy, 1);
		yy -= (vv + ELEMENT_SPACE);
	}

	private void _AddSubTitle(string text) {
		GameObject	obj;
		float		vv;
		obj = (GameObject)Instantiate(prtWgtSubTitle);
		obj.transform.Find("LblTitle").GetComponent<UILabel>().text = text;
		
		// A fixed 50 stands in for the subtitle's height, advancing yy by 66.
		vv = 50f;
		obj.transform.parent = objDragScroll.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0, yy, 1);
		yy -= (vv + ELEMENT_SPACE);
	}

	public void OnClickCode() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_OK, 1f, false);
		this.sendMail();
	}
	
	public void OnClickClose() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_CANCEL, 1f, false);
		wgtGMenu.setSubWinClose();
		wgtMenuCode2.SetActive(false);
		wgtBg.SetActive(false);
	}
	
	/// <summary>
	/// 送信.
	/// </summary>
	private void sendMail() {
		// The recipient stays empty, so the player picks the address in their mail app.
		string strTo = string.Empty;
		string strSubject = "虹色☆コレクション 引き継ぎコードを発行";
		string strBody = string.Empty;
		string strText = "新しい端末でダウンロードした本アプリを起動し、\nタイトル画面の「引き継ぎ」を選択して、\n引き継ぎコードを入力してください。\n";
		string strText2 = "引き継ぎコード：" + wgtGMenu.user_code + "\n";
		strBody = strText + strText2;
		
		// Subject and body are percent-encoded so Japanese text, spaces and newlines survive
		// inside the URL, e.g. a newline becomes %0A.
		strBody = System.Uri.EscapeDataString(strBody);
		strSubject = System.Uri.EscapeDataString(strSubject);
		Application.OpenURL ("mailto:" + strTo + "?subject=" + strSubject + "&body=" + strBody);
	}
}
