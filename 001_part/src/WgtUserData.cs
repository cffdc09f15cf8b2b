/*
 * Each time the window is enabled, shows the player's ID and paid and free diamond counts read
 * from the shared menu object. Closing hides the window and its background after telling the menu.
 */
using UnityEngine;

public class WgtUserData : MonoBehaviour {
	// インスペクタからセット
	[SerializeField]
	private WgtGMenu wgtGMenu;
	[SerializeField]
	private GameObject wgtBg;
	[SerializeField]
	private GameObject wgtUserData;
	[SerializeField]
	private UILabel lblUserID;
	[SerializeField]
	private UILabel lblDiaBuy;
	[SerializeField]
	private UILabel lblDiaFree;
	
	// Use this for initialization
	void Start () {
	}

	void OnEnable () {
		lblUserID.text	= wgtGMenu.user_id;
		// N0 adds digit grouping with no decimals, e.g. 12345 becomes "12,345", then the counter
		// suffix is appended.
		lblDiaBuy.text	= wgtGMenu.dia_pay_num.ToString("N0") + "個";
		lblDiaFree.text	= wgtGMenu.dia_free_num.ToString("N0") + "個";
	}

	// Update is called once per frame
	void Update () {
	}

	public void OnClickCopy() {
	}

	public void OnClickClose() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_CANCEL, 1f, false);
		wgtGMenu.setSubWinClose();
		wgtUserData.SetActive(false);
		wgtBg.SetActive(false);
	}
}
