/*
 * Plays one quiz overlay at a time: the correct or wrong mark, time up, a question start banner,
 * or a result banner. EffctStart hides whatever overlay is showing, picks the object for the id,
 * and restarts the tweens on that object's direct children before showing it. For START_Q it also
 * sets the number sprite and restarts the tweens on the banner's number and label sprites.
 * EffctStop hides the current overlay and forgets it.
 */
using UnityEngine;

public class WgtQuizEffect : MonoBehaviour
{
	#region define

	public enum QuizEffectID
	{
		NONE			= 0,	// なし
		CORRECT			= 1,	// 正解！
		WRONG			= 2,	// ブブー！
		TIME_UP			= 3,	// 時間切れ！
		START_Q			= 4,	// 第何問！！	
		RSLT_PERFECT	= 5,	// パーフェクト
		RSLT_NORMAL		= 6,	// ナイスです
		EFFECT_ID_MAX	= 7
	}

	#endregion

	#region PROPERTY
	[SerializeField]
	private GameObject wgtCorrect;
	[SerializeField]
	private GameObject wgtWrong;
	[SerializeField]
	private GameObject wgtTimeUp;

	[SerializeField]
	private GameObject wgtStartQestion;
	[SerializeField]
	private GameObject sprQuestionNum;
	[SerializeField]
	private GameObject sprQuestionDai;
	[SerializeField]
	private GameObject sprQuestionMon;
	
	[SerializeField]
	private GameObject wgtResultPerfect;
	[SerializeField]
	private GameObject wgtResultNormal;
	
	/// <summary>
	/// The overlay now shown, or null; EffctStart and EffctStop both hide it before changing it.
	/// </summary>
	private GameObject currentGo;
	#endregion

	#region MonoBehaviour
	private void Start ()
	{

	}


	private void Update ()
	{

	}
	#endregion


	public void EffctStart (QuizEffectID id, int num)
	{
		Debug.Log ("*** WgtQuizEffect.EffctStart() id = " + id);

		if (currentGo != null)
		{
			currentGo.SetActive (false);
			currentGo = null;
		}

		// NONE and EFFECT_ID_MAX match no case, so currentGo stays null and the call only hides
		// the previous overlay.
		switch (id)
		{
		case QuizEffectID.CORRECT:
			this.currentGo = this.wgtCorrect;
			break;
		case QuizEffectID.WRONG:
			this.currentGo = this.wgtWrong;
			break;
		case QuizEffectID.TIME_UP:
			this.currentGo = this.wgtTimeUp;
			break;
		case QuizEffectID.START_Q:
			this.currentGo = this.wgtStartQestion;
			// num is used only here; the other effects ignore it.
			this._StartQestionInit (num);
			break;
		case QuizEffectID.RSLT_PERFECT:
			this.currentGo = this.wgtResultPerfect;
			break;
		case QuizEffectID.RSLT_NORMAL:
			this.currentGo = this.wgtResultNormal;
			break;
		}

		if (this.currentGo != null)
		{
			Debug.Log ("*** WgtQuizEffect.EffctStop()  currentGo.SetActive (true);");

			// Tweens are rewound before activation so the overlay first draws in its starting pose
			// rather than where the last play ended.
			this._RestartTween (this.currentGo);
			this.currentGo.SetActive (true);
		}
	}

	private void _StartQestionInit (int num)
	{
		UISprite	sp;

		sp = this.sprQuestionNum.GetComponent <UISprite> ();
		// The sprite name uses num + 1: num 2 gives "15_number_03".
		sp.spriteName = "15_number_0" + (num + 1);
		// Each sprite's tweens are rewound and then played forward, so the number pops in again
		// even if the same banner was just shown.
		sp.GetComponent<TweenAlpha>().ResetToBeginning ();
		sp.GetComponent<TweenScale>().ResetToBeginning ();
		sp.GetComponent<TweenAlpha>().Play (true);
		sp.GetComponent<TweenScale>().Play (true);

		sp = this.sprQuestionDai.GetComponent <UISprite> ();
		sp.GetComponent<TweenAlpha>().ResetToBeginning ();
		sp.GetComponent<TweenPosition>().ResetToBeginning ();
		sp.GetComponent<TweenAlpha>().Play (true);
		sp.GetComponent<TweenPosition>().Play (true);

		sp = this.sprQuestionMon.GetComponent <UISprite> ();
		sp.GetComponent<TweenAlpha>().ResetToBeginning ();
		sp.GetComponent<TweenPosition>().ResetToBeginning ();
		sp.GetComponent<TweenAlpha>().Play (true);
		sp.GetComponent<TweenPosition>().Play (true);
	}

	private void _RestartTween (GameObject go)
	{
		GameObject	child;

		// Only direct children are walked; tweens on the overlay object itself or on deeper
		// descendants are not restarted here.
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			child = go.transform.GetChild (i).gameObject;

			var tweenAry = child.GetComponents<UITweener>();
		
			if (tweenAry.Length >0)
			{
				foreach (var tween in tweenAry)
				{
					tween.ResetToBeginning ();
					tween.Play (true);
				}
			}

		}
	}
	public void EffctStop ()
	{
		Debug.Log ("*** WgtQuizEffect.EffctStop()");

		if (this.currentGo != null)
		{
			Debug.Log ("*** WgtQuizEffect.EffctStop()  currentGo.SetActive (false);");
			this.currentGo.SetActive (false);
			this.currentGo = null;
		}
	}
}
