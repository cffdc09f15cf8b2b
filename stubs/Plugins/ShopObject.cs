// Stand-in for the native billing plug-in's ShopObject (no store on this machine): a billing stand-in that answers unpaid. Verification is done at once (nothing pending, currency "JPY"); every Buy ends without a purchase (active = UnpaidResult). Only a test's own SetActive(2) reports a completed purchase.
using System.Collections.Generic;
using UnityEngine;

public class ShopObject : MonoBehaviour
{
	/// <summary>One product, as the app lists them for Init.</summary>
	public class ShopItem
	{
		public string item_code;
		public string name;
		public int num;
	}

	/// <summary>The active value Buy leaves: finished without a purchase (the app takes only 2 as paid).</summary>
	public const int UnpaidResult = 3;

	/// <summary>The currency this store reports once verified.</summary>
	public const string CurrencyCode = "JPY";

	int active;
	bool verified;

	/// <summary>The item list JSON given to Init.</summary>
	public string ItemJson { get; private set; }
	public string BaseUrl { get; private set; }
	/// <summary>Item codes asked for with Buy, in order.</summary>
	public readonly List<string> BuyRequests = new List<string>();

	public void Init(string itemJson)
	{
		ItemJson = itemJson;
	}

	public void SetBaseUrl(string htmlBase, string productPrefix, string userAgent, string session)
	{
		BaseUrl = htmlBase;
	}

	public void SetMessage(string success, string cancel, string error, string title)
	{
	}

	/// <summary>Checks for unfinished purchases: there are none, so it is done at once.</summary>
	public void VerifyPurchase(string session)
	{
		verified = true;
	}

	public bool isVerifyPurchase()
	{
		return verified;
	}

	/// <summary>The store's currency; null until verification is done.</summary>
	public string getCurrencyCode()
	{
		return verified ? CurrencyCode : null;
	}

	/// <summary>Asks the store for an item; the store answers unpaid.</summary>
	public void Buy(string itemCode, string session)
	{
		BuyRequests.Add(itemCode);
		Debug.Log("ShopObject: " + itemCode + " not purchased (no store here)");
		active = UnpaidResult;
	}

	public int GetActive()
	{
		return active;
	}

	public void SetActive(int value)
	{
		active = value;
	}
}
