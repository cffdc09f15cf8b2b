/*
 * Labels a shop card widget with its numeric id and hides its buy button when the id is 1.
 */
using UnityEngine;

public class WgtShopCardInfo : MonoBehaviour
{
	[SerializeField] 
	private GameObject btnBuyObj;
	[SerializeField] 
	private UILabel lblCardName;

	// Use this for initialization
	void Start ()
	{
	   
	}

	public void Init(int id)
	{

		lblCardName.text = "Card Id:" + id.ToString();
		if(id == 1)
		{
			btnBuyObj.SetActive(false);
		}
	}
}
