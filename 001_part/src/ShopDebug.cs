/*
 * Starts a purchase of the configured shop code for the current session ID.
 */
using UnityEngine;

public class ShopDebug : MonoBehaviour {
	[SerializeField]
	private string shopCode = "g_00100";

    public void OnClickBuyNow(){
		Debug.Log("Buy: " + shopCode);
		ShopInfo.Buy(shopCode, UserConfig.GetSID());
    }
}
