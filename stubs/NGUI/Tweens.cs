// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenRotation, TweenColor); NGUI is not
// available here. A tween runs on the engine's frame clock: after `delay` it goes linearly from `from` to `to` over
// `duration` seconds (Time.deltaTime a frame) and applies the value to its object; a Once tween then disables
// itself and runs onFinished. Loop and PingPong tweens go on.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the tweens: timing, direction, style and the onFinished handlers.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;

	/// <summary>Run when a Once tween reaches its end. Begin keeps it, so it runs after every play.</summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] bool mStarted;
	[NonSerialized] float mWait;
	[NonSerialized] float mFactor;
	[NonSerialized] float mDirection = 1f;

	/// <summary>A frame of the tween: waits out the delay, then moves the factor and applies it.</summary>
	protected virtual void Update()
	{
		if (!enabled) return;
		float delta = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mWait = delay;
		}
		if (mWait > 0f)
		{
			mWait -= delta;
			if (mWait > 0f) return;
			delta = -mWait;
			mWait = 0f;
		}

		mFactor += (duration > 0f ? delta / duration : 1000f) * mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= (float)Math.Floor(mFactor);
			else if (mFactor < 0f) mFactor += (float)Math.Ceiling(-mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
				mDirection = -1f;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)Math.Floor(mFactor);
				mDirection = 1f;
			}
		}

		// A small tolerance keeps float sums such as 6 x (1/30)/0.2 from needing an extra frame.
		const float eps = 1e-4f;
		bool done = style == Style.Once &&
			(duration <= 0f || (mDirection > 0f && mFactor >= 1f - eps) || (mDirection < 0f && mFactor <= eps));
		if (done)
		{
			mFactor = mDirection > 0f ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Plays forward or backward from where the tween is now.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		if (!enabled)
		{
			mStarted = false;
			enabled = true;
		}
	}

	/// <summary>Goes back to the start of the current direction (from, or to when reversed) and applies it; the
	/// delay counts again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Applies the value at the factor (0 = from, 1 = to).</summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Math.Clamp(factor, 0f, 1f), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Finds the tween of this type on the object (adding one when missing) and sets it to play once, forward, from
	/// the start over the duration. Its delay and onFinished are kept.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}

	/// <summary>Ends a tween with no duration at once: the end value is applied and the tween disabled.</summary>
	protected void FinishIfInstant()
	{
		if (duration > 0f) return;
		Sample(1f, true);
		enabled = false;
	}
}

/// <summary>Fades the alpha of the widget or panel on the object (or the first one below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[NonSerialized] UIRect mRect;
	[NonSerialized] float mOwnAlpha = 1f;

	UIRect target
	{
		get
		{
			if (!mRect)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	/// <summary>The alpha now.</summary>
	public float value
	{
		get { UIRect r = target; return r != null ? r.alpha : mOwnAlpha; }
		set
		{
			UIRect r = target;
			if (r != null) r.alpha = value;
			else mOwnAlpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from + (to - from) * factor;
	}

	/// <summary>Fades from the current alpha to the given one.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Moves the object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from + (to - from) * factor;
	}

	/// <summary>Moves from the current local position to the given one.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Scales the object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from + (to - from) * factor;
	}

	/// <summary>Scales from the current local scale to the given one.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Turns the object's local rotation; from and to are Euler angles, interpolated per axis.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(from + (to - from) * factor);
	}

	/// <summary>Turns from the current local rotation to the given one.</summary>
	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = comp.value.eulerAngles;
		comp.to = rot.eulerAngles;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Changes the colour of the widget on the object (or the first one below it).</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	[NonSerialized] UIWidget mWidget;
	[NonSerialized] Color mOwnColor = Color.white;

	UIWidget target
	{
		get
		{
			if (!mWidget)
			{
				mWidget = GetComponent<UIWidget>();
				if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			}
			return mWidget;
		}
	}

	public Color value
	{
		get { UIWidget w = target; return w != null ? w.color : mOwnColor; }
		set
		{
			UIWidget w = target;
			if (w != null) w.color = value;
			else mOwnColor = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	/// <summary>Changes from the current colour to the given one.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp.FinishIfInstant();
		return comp;
	}
}
