/*
 * Shows one quiz question card: num 2 sets the number label to 第2問, and txt sets the question
 * text.
 */
using UnityEngine;

public class WgtQstCard : MonoBehaviour
{
	#region MonoBehaviour

	[SerializeField]
	private	UILabel	lblQstText;
	[SerializeField]
	private	UILabel	LblNumText;

	private void Start ()
	{

	}


	private void Update ()
	{

	}

	#endregion
	public void setText (int num, string txt)
	{
		this.LblNumText.text = "第" + num.ToString () + "問";
		this.lblQstText.text = txt;
	}
}
