/*
 * Builds a scrollable help page about moving play to a new device by stacking a subtitle and four
 * text labels top to bottom under a drag-scroll container created in Awake. Each element is placed
 * at the running offset yy, which then moves down by the element's height plus ELEMENT_SPACE. The
 * code button swaps this window for the second code window with a scale-up tween. The close button
 * tells the menu the sub-window closed, then hides this window and its background.
 */
using UnityEngine;

public class WgtMenuCode1 : MonoBehaviour {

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
	private GameObject wgtMenuCode1;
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
	/// Local y of the next element; starts at 0 and only decreases as elements are added.
	/// </summary>
	private float		yy;

	// 自元クラスへの参照
	public static WgtMenuCode1 self = null;
	
	void Awake() {
		// The container has to exist before any _AddText or _AddSubTitle call, because each
		// element is parented to it.
		objDragScroll = (GameObject)Instantiate(dragScroll);
		objDragScroll.transform.parent = scroll.transform;
		objDragScroll.transform.localScale = Vector3.one;
		objDragScroll.transform.localPosition = Vector3.zero;
		yy = 0;

		lblTitle.text = "引き継ぎコード";
		this._AddSubTitle("機種変更について");
		this._AddText("①機種変更前の端末で、\n「引き継ぎコード」を確認し、\n　メモやスクリーンショットなどで\n　記録してください。");
		this._AddText("②機種変更後の端末で、ストアから\n　本アプリをインストールします。");
		this._AddText("③アプリ起動後、タイトル画面の\n　右下の「引き継ぎ」を選択します。");
		this._AddText("④引き継ぎコードの入力フォームが\n　表示されるので、機種変更前の\n　端末で発行したものを入力します。");
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable () {
		// Each time the window is shown, the scroll view returns to its start so the text begins
		// at the top.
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
		// Example: a label 100 high at yy 0 moves yy to -116 for the next element.
		yy -= (vv + ELEMENT_SPACE);
	}

	private void _AddSubTitle(string text) {
		GameObject	obj;
		float		vv;
		obj = (GameObject)Instantiate(prtWgtSubTitle);
		obj.transform.Find("LblTitle").GetComponent<UILabel>().text = text;

		// Subtitles use a fixed height of 50 instead of a measured one, so each advances yy by 66.
		vv = 50f;
		obj.transform.parent = objDragScroll.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0, yy, 1);
		yy -= (vv + ELEMENT_SPACE);
	}

	public void OnClickCode() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_OK, 1f, false);
		GameObject	newObj = wgtMenuCode2;
		wgtMenuCode1.SetActive(false);
		newObj.SetActive(true);
		// The new window starts at zero scale and grows to full size over 0.2 seconds, playing
		// once.
		newObj.transform.localScale = Vector3.zero;
		newObj.GetComponent<TweenScale>().from = Vector3.zero;
		newObj.GetComponent<TweenScale>().style = UITweener.Style.Once;
		TweenScale.Begin(newObj, 0.2f, Vector3.one);
	}
	
	public void OnClickClose() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_CANCEL, 1f, false);
		wgtGMenu.setSubWinClose();
		wgtMenuCode1.SetActive(false);
		wgtBg.SetActive(false);
	}
}
