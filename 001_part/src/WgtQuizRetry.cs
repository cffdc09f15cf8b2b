/*
 * Sizes the retry dialog backdrop and routes its two buttons. Start anchors the backdrop to the
 * object named "UI Root" with a 40 unit overhang on every side. Yes asks PnlQuizControl to retry
 * the quiz, and No asks it to exit.
 */
using UnityEngine;

public class WgtQuizRetry : MonoBehaviour {
	#region MonoBehaviour	
	[SerializeField]
	UISprite	bg;
	
	private void Start () 
	{
		float	width;
		float	height;

		GameObject uiRoot;

		width	= 0;
		height	= 0;
		
		// Looked up by name; if nothing is found, uiRoot stays null and is still passed to
		// SetAnchor below.
		uiRoot = GameObject.Find ("UI Root");

		if (uiRoot != null)
		{
			UIPanel panel = uiRoot.GetComponent ("UIPanel") as UIPanel;
			
			if (panel != null)
			{
				width	= panel.width;
				height	= panel.height;
			}
		}
		
		int	iW;	// UI ROOT の幅
		int	iH; // UI ROOT の高さ
		
		iW	= (int) width;
		iH	= (int) height;

		UIRect	rect	= this.bg.GetComponent ("UIRect") as UIRect;
		
		// Offsets are left, bottom, right and top; -40 on left and bottom and 40 on right and top
		// push every edge 40 units outside the root.
		rect.SetAnchor (uiRoot, -40, -40, 40, 40);
	}
	
	
	private void Update () 
	{
	
	}
	#endregion

	public void OnClick_YesButton ()
	{
		PnlQuizControl.self.OnClick_QuizRetryButton ();
	}

	public void OnClick_NoButton ()
	{
		PnlQuizControl.self.OnClick_ExitButton ();
	}
}
