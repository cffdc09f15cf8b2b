/*
 * Counts elapsed quiz time against a limit and shows it. The bar grows from empty to the
 * backdrop's width as time passes, while the two labels show the time left as whole seconds and
 * hundredths. InitTimer sets the limit, StartTimer records the start moment, and Update recomputes
 * the elapsed time from the real clock until StopTimer freezes it.
 */
using UnityEngine;

public class WgtTimer : MonoBehaviour
{
	public	float	quizTimerMax;	// クイズタイマー最大値
	public	float	quizTimer;		// クイズタイマー現在値
	public	float	quizStartTime;	// クイズスタート時間

	private	float	barlength;
	
	#region PROPERTY

	[SerializeField]
	private UISprite	sprBar;
	[SerializeField]
	private UISprite	sprBack;
	[SerializeField]
	private	UILabel		lblTime1;
	[SerializeField]
	private UILabel		lblTime2;

	public	bool		timerFlag;		// タイマー動作フラグ

	#endregion

	#region MonoBehaviour
	private void Start ()
	{
		// Start overwrites the limit with 5 and the current value too, so an InitTimer call made
		// before Start does not survive it.
		quizTimerMax = 5;

		this.quizTimer = quizTimerMax;

		// The backdrop width is read once, so resizing sprBack later does not change the full bar
		// length.
		barlength = this.sprBack.width;

		Debug.Log ("TIME Length" + barlength);
		this.sprBar.width = (int) barlength;
	}
	

	private void Update ()
	{
		if (this.timerFlag)
		{
			// Uses unscaled real time, so the timer keeps counting even when Time.timeScale is
			// changed.
			this.quizTimer = Time.realtimeSinceStartup - this.quizStartTime;
		}

		float	time = this.quizTimer;

		// Clamping to 0 to quizTimerMax keeps the bar within its backdrop and the remaining time
		// from going negative.
		if (quizTimer < 0)
		{
			quizTimer = 0;
		}
		else if (quizTimer > quizTimerMax)
		{
			quizTimer = quizTimerMax;
		}

		// Example: backdrop 300, limit 5 and 1.25 s elapsed give a bar width of 75.
		this.sprBar.width = (int) ((this.barlength * this.quizTimer) / this.quizTimerMax);

		time = quizTimerMax - quizTimer;

		this.lblTime1.text = string.Empty + Mathf.FloorToInt (time);

		// Continuing the example, 3.75 s left shows "3" here and, after the remainder, ".75" in
		// the second label.
		time %= 1;

		this.lblTime2.text = time.ToString (".00");
	}

	#endregion

	public void ResetTimer ()
	{

	}

	public void InitTimer (float time)
	{
		this.quizTimerMax = time;
		this.quizTimer	= 0;
		this.timerFlag	= false;
	}

	public void StartTimer ()
	{
		this.quizTimer = 0;
		this.quizStartTime = Time.realtimeSinceStartup;
		this.timerFlag = true;
	}
	
	public void StopTimer ()
	{
		this.timerFlag = false;
	}

	public float GetTimer ()
	{
		// Returns elapsed time clamped to the limit by the last Update, not the time left.
		return this.quizTimer;
	}
}
