/*
 * Drives one answer button in the quiz. setText loads an answer's id, its text and the correct id,
 * and resets the plate sprites and edge marks. setResult then marks this button as right or wrong
 * against a given answer. A tap reports the id to PnlQuizControl and plays two effects at once: a
 * short white flash and a circle or cross that pops in and fades out. _init must run before any
 * tap, because OnClick calls the stored controller.
 */
using UnityEngine;
using System.Collections;

public class WgtAnswer : MonoBehaviour 
{
	#region PROPERTY

	[SerializeField]
	private	UILabel		lblAnsText;
	[SerializeField]
	private	GameObject	sprBase;
	[SerializeField]
	private	GameObject	sprBaseBtn;
	[SerializeField]
	private	GameObject	colButton;
	[SerializeField]
	private	GameObject	sprEdgWrong;
	[SerializeField]
	private	GameObject	sprEdgCorect;
	[SerializeField]
	private	GameObject	sprFlash;
	[SerializeField]
	private	GameObject	sprOX;

	/// <summary>
	/// Set only by _init; OnClick uses it without a null check.
	/// </summary>
	private PnlQuizControl	pnlQuizControl;
	private int				answerId;
	/// <summary>
	/// The correct answer id for the current question, stored by setText and read by ResultFlash to
	/// pick the circle or cross.
	/// </summary>
	private int				colectId;
	private bool			click;

	#endregion
	#region MonoBehaviour	

	private void Start () 
	{
		// Buttons start untappable; the controller is expected to enable them with setButtonActive
		// once answers are shown.
		setButtonActive (false);
	}
	

	#endregion

	public void _init (PnlQuizControl pnl)
	{
		this.pnlQuizControl = pnl;
	}

	private void Update ()
	{

	}

	public void setText (int id, string txt, int correct)
	{
		this.click = false;
		this.answerId = id;
		this.colectId = correct;
		this.lblAnsText.text = txt;
		this.sprEdgCorect.SetActive (false);
		this.sprEdgWrong.SetActive (false);

		Debug.Log ("Answer setText  ID = " + answerId + "  " + txt);

		UISprite sp;
		
		sp = this.sprBase.GetComponent <UISprite> ();
		sp.spriteName = "03_plate_02";
		
		sp = this.sprBaseBtn.GetComponent <UISprite> ();
		sp.spriteName = "03_plate_01a";
	}

	public void setButtonActive (bool flg)
	{
		this.colButton.SetActive (flg);

	}

	public void setResult (int ans)
	{
		Debug.Log ("Answer setResult  ID = " + answerId + " correct " + ans);
		// Wrong plates get both the edge mark and darker base sprites; a correct plate keeps the
		// base sprites that setText set.
		if (answerId == ans)
		{
			this.sprEdgCorect.SetActive (true);
		}
		else
		{
			this.sprEdgWrong.SetActive (true);

			UISprite sp;
			
			sp = this.sprBase.GetComponent <UISprite> ();
			sp.spriteName = "03_plate_03";
			
			sp = this.sprBaseBtn.GetComponent <UISprite> ();
			sp.spriteName = "03_plate_01b";
		}
	}

	public void OnClick ()
	{
		this.click = true;

		this.pnlQuizControl.DecideAnser (this.answerId);

		this.StartCoroutine ("Flash");
		// Both coroutines start in the same frame, so the flash and the result mark overlap.
		this.StartCoroutine ("ResultFlash");
	}

	private IEnumerator Flash ()
	{
		sprFlash.SetActive (true);
		TweenAlpha.Begin (sprFlash, 0.01f, 1);
		// Overrides the start value Begin assigned, so the flash always rises from fully clear.
		sprFlash.GetComponent<TweenAlpha>().from = 0;
		sprFlash.GetComponent<TweenAlpha>().style = UITweener.Style.Once;
		// Fade in takes 0.01 s, then the flash holds fully visible for the rest of this 0.04 s
		// wait before a 0.04 s fade out.
		yield return new WaitForSeconds (0.04f);
		TweenAlpha.Begin (sprFlash, 0.04f, 0);
		yield return new WaitForSeconds (0.04f);

		sprFlash.SetActive (false);
	}

	private IEnumerator ResultFlash ()
	{
		UISprite	sp;

		sp = this.sprOX.GetComponent <UISprite> ();

		if (this.answerId == this.colectId)
		{
			sp.spriteName = "08_correct_01";
		}
		else
		{
			sp.spriteName = "09_wrong_01";
		}
		sprOX.SetActive (true);

		TweenAlpha.Begin (sprOX, 0.2f, 1);
		sprOX.GetComponent<TweenAlpha>().from = 0;
		sprOX.GetComponent<TweenAlpha>().style = UITweener.Style.Once;

		TweenScale.Begin (sprOX, 0.2f, Vector3.one);
		// The mark starts at 1.5 times its size and shrinks to normal size as it fades in, over
		// 0.2 s.
		sprOX.GetComponent<TweenScale>().from = new Vector3(1.5f, 1.5f, 1);
		sprOX.GetComponent<TweenScale>().style = UITweener.Style.Once;

		// Waits 0.8 s from the start of the pop-in; after that, the mark fades out while growing
		// back to 1.5 times its size over 0.2 s.
		yield return new WaitForSeconds (0.8f);
		TweenAlpha.Begin (sprOX, 0.2f, 0);
		TweenScale.Begin (sprOX, 0.2f, new Vector3 (1.5f, 1.5f, 1));
		yield return new WaitForSeconds (0.2f);

		sprFlash.SetActive (false);
	}
}
