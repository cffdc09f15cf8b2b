// Stand-in for NGUI's input side (UICamera, UIButtonColor, UIButton, UIProgressBar, UISlider, UIScrollBar, UIInput,
// UIEventListener, UIEventTrigger); NGUI is not available here and there is no touch screen, so events arrive as the
// engine messages NGUI sends (go.SendMessage("OnClick"), go.SendMessage("OnPress", true/false)) and the handlers
// listed in onClick/onPress/... run through EventDelegate.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>NGUI's event camera. There are no touches here, so nothing is ever pressed.</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>Whether a touch is holding the object down; always false (no touch screen).</summary>
	public static bool IsPressed(GameObject go)
	{
		return false;
	}
}

/// <summary>
/// Tints the target widget (tweenTarget, or this object) by state: defaultColor, hover, pressed or disabledColor.
/// The colour is set at once.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[NonSerialized] protected bool mInitDone;
	[NonSerialized] protected Color mDefaultColor = Color.white;
	[NonSerialized] protected UIWidget mWidget;
	[NonSerialized] protected State mState = State.Normal;

	/// <summary>The normal colour; taken from the target widget when the button starts.</summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			FindWidgetIfMissing();
			mDefaultColor = value;
			if (mState == State.Normal) ApplyColor();
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
	}

	/// <summary>Looks for the target widget again when there was none at start (it may be added later).</summary>
	protected void FindWidgetIfMissing()
	{
		if (mWidget != null || tweenTarget == null) return;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null) OnWidgetFound();
	}

	protected virtual void OnWidgetFound()
	{
		mDefaultColor = mWidget.color;
	}

	/// <summary>Changes the state and shows it (colour, and sprite for a UIButton).</summary>
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		FindWidgetIfMissing();
		mState = state;
		ApplyColor();
	}

	void ApplyColor()
	{
		if (mWidget == null) return;
		switch (mState)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}

	/// <summary>Engine message sent on touch down and up.</summary>
	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

/// <summary>
/// A button. The OnClick message (go.SendMessage("OnClick")) runs onClick with UIButton.current set to this
/// button, when the button is enabled. Sprites follow the state when the target widget is a UISprite.
/// </summary>
public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick is running; null otherwise.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	[SerializeField] string mNormalSprite;

	[NonSerialized] UISprite mSprite;

	/// <summary>The sprite shown in the normal state; setting it shows it at once when the button is normal.</summary>
	public string normalSprite
	{
		get
		{
			if (!mInitDone) OnInit();
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone) OnInit();
			FindWidgetIfMissing();
			mNormalSprite = value;
			if (mState == State.Normal) SetSprite(value);
		}
	}

	/// <summary>
	/// False when the component is disabled or its collider is. Setting it turns the collider (or, without one, the
	/// component) on or off and shows the normal or disabled state.
	/// </summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = mWidget as UISprite;
		if (string.IsNullOrEmpty(mNormalSprite) && mSprite != null) mNormalSprite = mSprite.spriteName;
	}

	protected override void OnWidgetFound()
	{
		base.OnWidgetFound();
		mSprite = mWidget as UISprite;
		if (string.IsNullOrEmpty(mNormalSprite) && mSprite != null) mNormalSprite = mSprite.spriteName;
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
			case State.Hover: SetSprite(string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite); break;
			case State.Pressed: SetSprite(string.IsNullOrEmpty(pressedSprite) ? mNormalSprite : pressedSprite); break;
			case State.Disabled: SetSprite(string.IsNullOrEmpty(disabledSprite) ? mNormalSprite : disabledSprite); break;
			default: SetSprite(mNormalSprite); break;
		}
	}

	void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp)) mSprite.spriteName = sp;
	}

	/// <summary>Engine message sent on a click.</summary>
	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>A bar with a value from 0 to 1; a changed value runs onChange with UIProgressBar.current set.</summary>
public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange is running; null otherwise.</summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Above 1, the value snaps to this many evenly spaced steps (2 makes an on/off switch).</summary>
	public int numberOfSteps = 0;

	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected float mAlpha = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Math.Clamp(value, 0f, 1f);
			if (numberOfSteps > 1) v = (float)Math.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (mValue == v) return;
			mValue = v;
			if (current != null) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Math.Clamp(value, 0f, 1f); }
	}
}

/// <summary>A draggable bar; here its value is set by code only.</summary>
public class UISlider : UIProgressBar
{
}

/// <summary>A scroll view's bar.</summary>
public class UIScrollBar : UISlider
{
}

/// <summary>A text field: its value, whether it has the focus, and the handlers for changes and submit.</summary>
public class UIInput : MonoBehaviour
{
	/// <summary>The field whose handlers are running; null otherwise.</summary>
	public static UIInput current;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[NonSerialized] bool mSelected;

	/// <summary>The text; a changed value runs onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (mValue == v) return;
			mValue = v;
			if (current != null) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	public bool isSelected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}
}

/// <summary>Code-set event handlers on an object; none are set by the app.</summary>
public class UIEventListener : MonoBehaviour
{
}

/// <summary>
/// Runs handler lists on the object's events with UIEventTrigger.current set: OnClick gives onClick,
/// OnPress(true/false) gives onPress/onRelease and OnHover(true/false) gives onHoverOver/onHoverOut.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose handlers are running; null otherwise.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onHoverOver = new List<EventDelegate>();
	public List<EventDelegate> onHoverOut = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnHover(bool isOver) { Run(isOver ? onHoverOver : onHoverOut); }

	void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }

	void OnClick() { Run(onClick); }

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		Collider col = GetComponent<Collider>();
		if (col != null && !col.enabled) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}
}
