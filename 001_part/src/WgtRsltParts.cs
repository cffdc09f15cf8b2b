/*
 * Fills one row of the quiz result list: a 第N問 label plus either a number or a result word with a
 * circle or cross sprite.
 */
using UnityEngine;

public class WgtRsltParts : MonoBehaviour
{
	#region property
	[SerializeField]
	private	UILabel		lblDaiNMon;
	[SerializeField]
	private	UILabel		lblNum;
	[SerializeField]
	private	UILabel 	lblAns;
	[SerializeField]
	private UISprite	sprOX;
	#endregion
	
	#region MonoBehaviour
	private void Start ()
	{

	}


	private void Update ()
	{

	}
	#endregion
	public void setText (int idx, int num)
	{
		// In the custom format "第0問", 0 is the digit placeholder and the other characters are
		// literal, so idx 3 gives 第3問.
		this.lblDaiNMon.text = idx.ToString ("第0問");
		this.lblNum.text  = num.ToString ();
	}

	public void setTextN (int idx, int ans)
	{
		UISprite	sprite;

		this.lblDaiNMon.text = idx.ToString ("第0問");

		sprite = this.sprOX.GetComponent <UISprite> () as UISprite;

		// ans 1 means correct and 0 means wrong; any other value is shown as time up, with the
		// same cross sprite as a wrong answer.
		if (ans == 1)
		{
			this.lblAns.text = "正解";
			sprite.spriteName = "08_correct_03";
		}
		else if (ans == 0)
		{
			this.lblAns.text = "不正解";
			sprite.spriteName = "09_wrong_05";
		}
		else
		{
			this.lblAns.text = "時間切れ";
			sprite.spriteName = "09_wrong_05";
		}
	}

}
