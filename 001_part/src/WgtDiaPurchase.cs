/*
 * Shows one purchasable shop item. Init fills the icon, name, price and optional description and
 * keeps the item code and sound manager, and the purchase button then buys that code.
 */
using UnityEngine;

public class WgtDiaPurchase : MonoBehaviour {

	// パーツ
	[SerializeField]
	UITexture texItemIcon;
	[SerializeField]
	UILabel lblItemNum;
	[SerializeField]
	UILabel lblItemDesc;
	[SerializeField]
	UILabel lblPriceNum;
	
	// その他
	string shopCode;
	SoundManager soundManager;

	void Start () {

	}
	
	
	// コンテンツを初期化
	public void Init(ShopInfo.ItemList shop_data, Texture asset_texture, SoundManager sound)
	{
		soundManager = sound;
		
		// 取得したデータの整理
		string pri_name = shop_data.name;
		string pri_num = "￥";
		// pay_num must parse as int and is shown with thousands separators, e.g. 1200 becomes
		// ￥1,200.
		pri_num += string.Format("{0:#,0}",int.Parse(shop_data.pay_num));
		string pri_desc = shop_data.desc;
		shopCode        = shop_data.item_code;

		// コンテンツを表示
		texItemIcon.mainTexture = asset_texture;
		lblItemNum.text = "[232323]" + pri_name + "[-]";		
		lblPriceNum.text= pri_num;
		// The description label is hidden when desc is null or empty.
		if ( !(pri_desc == null || pri_desc.Length == 0) ) {
			lblItemDesc.gameObject.SetActive(true);
			lblItemDesc.text = pri_desc;			
		} else {
			lblItemDesc.gameObject.SetActive(false);
		}
		
	}

	
	// 購入ボタンが押された
	public void OnClickPurchaseBtn()
	{
		// Ignored while the global button lock is set. The lock is released right after
		// ShopInfo.Buy returns, and the loading indicator started here is not stopped in this
		// method.
		if (!BtnManager.self.GetUsedBtn())
		{
			BtnManager.self.SetUsedBtn(true);
			PnlLoadingShort.self.LoadStart();
			// SE
			soundManager.PlaySE(SoundManager.SE.BTN_OK, 1f, false);
			Debug.Log ("<color=red>***** OnClickPurchaseBtn(" + shopCode + ") *****</color>");
			ShopInfo.Buy(shopCode, UserConfig.GetSID());
			BtnManager.self.SetUsedBtn(false);
		}
	}
	
	
	
}
