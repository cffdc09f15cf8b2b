/*
 * Sets up in-app purchasing once. Fetches the shop item list from the server and converts its
 * entries to ShopObject items. Then creates a ShopObject, configures it, waits for purchase
 * verification and a currency code, and parents it under "Singleton". InitInApp must run as a
 * coroutine to completion before Buy is used; active tolerates a missing shop object. A request
 * error or a status other than "ok" ends InitInApp early with shopObject still null, so a later
 * call tries again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public static class ShopInfo{	
	/// <summary>
	/// Shape of the ShopList JSON response; LitJson maps fields by these names.
	/// </summary>
	public class ShopCode {
		public List<ItemList> item_list;
		public string status;
		public string callback_url;
	}
	public class ItemList {
		public string item_code;
		public string name;
		/// <summary>
		/// Kept as text and parsed with int.Parse, which throws on non-numeric input and ends
		/// InitInApp.
		/// </summary>
		public string item_num;
		public string icon_name;
		public string desc;
		public string pay_num;
	}

	//内部変数
	private static Connect connectControl;
	/// <summary>
	/// Non-null only after InitInApp creates it, which turns later InitInApp calls into no-ops.
	/// </summary>
	private static ShopObject shopObject = null;
	private static string shopCodeJson;
	private static string currencyCode;
	public static ShopCode response;

	public static IEnumerator InitInApp(string session)
	{
		if (shopObject == null) {

			List<ShopObject.ShopItem> item_lists = new List<ShopObject.ShopItem> ();

			connectControl = GameObject.Find ("Singleton").GetComponentInChildren<Connect> ();
			ConnectContainer con;
			con = connectControl.Post (ConnectConfig.ApiType.ShopList, Connect.ResultType.JSON, true, false, GetShopCode, null, 10f);
			while (con.isActive == true) {
				yield return null;
			}

			if (con.errorType != Connect.ErrorTypeID.None) {
				yield break;				
			}

			// Fields absent from the JSON stay null on the mapped object.
			response = JsonMapper.ToObject<ShopCode> (con.responseString);

			if (response.status != "ok") {
				yield break;
			}

			foreach (ItemList itemlist in response.item_list) {
				ShopObject.ShopItem item = new ShopObject.ShopItem ();
				item.item_code = itemlist.item_code;
				item.name = itemlist.name;
				item.num = int.Parse (itemlist.item_num);
				item_lists.Add (item);
			}

			// Only code, name and count reach the ShopObject; icon_name, desc and pay_num are not
			// copied.
			string item_json = JsonMapper.ToJson (item_lists);
		
			shopObject = new GameObject ("ShopObject").AddComponent<ShopObject> ();

			shopObject.Init(item_json);

			//html5支払いのベースURLを設定
			shopObject.SetBaseUrl (UserConfig.html_base, UserConfig.productPrefix, Platform.userAgent, session);

			//トークンの認証
			shopObject.SetMessage (Localization.Get("NativeShop.SuccessAndroid"), Localization.Get("NativeShop.Cancel"), Localization.Get("NativeShop.Error"),Localization.Get("Shop.Title"));
			shopObject.VerifyPurchase (session);
			// Polls once per frame with no timeout until verification reports completion.
			while (!shopObject.isVerifyPurchase ()) {
				yield return null;
			}

			//country code
			currencyCode = null;
			// Assigned before yielding, so the loop ends on the first frame a non-null code is
			// returned.
			while (currencyCode == null) {
				currencyCode = shopObject.getCurrencyCode ();
				yield return null;
			}
					
			GameObject go = GameObject.Find ("Singleton");
			shopObject.transform.parent = go.transform;
		}
		yield return null;
	}

	
	///	ショップコード取得用の応答処理
	private	static	void	GetShopCode(ConnectStatus stat, ref ConnectContainer container) {

		switch(stat) {
		case	ConnectStatus.INIT:
			break;
		case	ConnectStatus.VALIDATE:
			break;
		case	ConnectStatus.FINISH:
			break;
		case	ConnectStatus.ERROR:
			break;
		}
		
	}
	
		/// <summary>
		/// On INIT, adds "country" to the post fields, using whatever currencyCode InitInApp last
		/// read.
		/// </summary>
		private	static	void	SetCurrencyCode(ConnectStatus stat, ref ConnectContainer container) {
		
				switch(stat) {
				case	ConnectStatus.INIT:
						//アイテム数と価格の表示を地域用の文字列にする場合の変数
						container.post.Add ("country", currencyCode);
						
						break;
				case	ConnectStatus.VALIDATE:
						break;
				case	ConnectStatus.FINISH:
						break;
				case	ConnectStatus.ERROR:
						break;
				}
		
		}

	public static int Buy(string item_code, string session)
	{
		// The back button is disabled before the purchase starts, and nothing here turns it back
		// on.
		Platform.IsEnableBackButton = false;

		shopObject.Buy (item_code, session);
		// Returns 0 in every case.
		return 0;

	}

	/// <summary>
	/// Reads as 0 and ignores writes until the shop object exists.
	/// </summary>
	public static int active
	{
		get
		{
			if (shopObject == null) {
				return 0;
			}
			return shopObject.GetActive ();
		}

		set
		{
			if (shopObject == null) {
				return;
			}
			shopObject.SetActive (value);
		}
	}
}
