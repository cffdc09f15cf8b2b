// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel, NGUIText); NGUI and its
// renderer are not available here, so widgets keep their state (text, sprite name, colour, alpha, depth, size, pivot,
// anchors) and draw nothing.
using System;
using UnityEngine;

/// <summary>Base of widgets and panels: an alpha and four edge anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>One edge's anchor: the target it follows, where on the target (0 to 1) and a pixel offset.</summary>
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }

		public AnchorPoint(float relative) { this.relative = relative; }

		/// <summary>Keeps this edge at localPos from its target's edge (nothing is laid out here).</summary>
		public void SetVertical(Transform parent, float localPos)
		{
			absolute = Mathf.FloorToInt(localPos + 0.5f);
		}
	}

	// Anchors are runtime state here (no editor); each instance, clones included, makes its own.
	[NonSerialized] AnchorPoint mLeft;
	[NonSerialized] AnchorPoint mRight;
	[NonSerialized] AnchorPoint mBottom;
	[NonSerialized] AnchorPoint mTop;

	public AnchorPoint leftAnchor { get { return mLeft ?? (mLeft = new AnchorPoint(0f)); } }
	public AnchorPoint rightAnchor { get { return mRight ?? (mRight = new AnchorPoint(1f)); } }
	public AnchorPoint bottomAnchor { get { return mBottom ?? (mBottom = new AnchorPoint(0f)); } }
	public AnchorPoint topAnchor { get { return mTop ?? (mTop = new AnchorPoint(1f)); } }

	public abstract float alpha { get; set; }

	/// <summary>Anchors all four edges to the target's matching edges with no offset.</summary>
	public void SetAnchor(Transform t)
	{
		SetEdges(t, 0, 0, 0, 0);
	}

	/// <summary>Anchors the edges to the target's edges, each moved by the given pixels.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetEdges(go != null ? go.transform : null, left, bottom, right, top);
	}

	void SetEdges(Transform t, int left, int bottom, int right, int top)
	{
		Set(leftAnchor, t, 0f, left);
		Set(rightAnchor, t, 1f, right);
		Set(bottomAnchor, t, 0f, bottom);
		Set(topAnchor, t, 1f, top);
	}

	static void Set(AnchorPoint a, Transform t, float relative, int absolute)
	{
		a.target = t;
		a.relative = relative;
		a.absolute = absolute;
	}
}

/// <summary>A rectangle of the UI with colour, depth, size and pivot.</summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Width in UI units; at least 2.</summary>
	public int width
	{
		get { return mWidth; }
		set { mWidth = Math.Max(value, 2); }
	}

	/// <summary>Height in UI units; at least 2.</summary>
	public int height
	{
		get { return mHeight; }
		set { mHeight = Math.Max(value, 2); }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>
	/// The point of the rectangle that sits on the transform's position. Changing it moves the transform so the
	/// rectangle stays where it was.
	/// </summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = PivotOffset(mPivot);
			Vector2 after = PivotOffset(value);
			mPivot = value;
			Transform t = transform;
			if (t == null) return;
			Vector3 s = t.localScale;
			Vector3 shift = new Vector3((after.x - before.x) * mWidth * s.x, (after.y - before.y) * mHeight * s.y, 0f);
			t.localPosition = t.localPosition + t.localRotation * shift;
		}
	}

	/// <summary>Where the pivot lies in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	internal static Vector2 PivotOffset(Pivot p)
	{
		float x = (p == Pivot.TopLeft || p == Pivot.Left || p == Pivot.BottomLeft) ? 0f
			: (p == Pivot.TopRight || p == Pivot.Right || p == Pivot.BottomRight) ? 1f : 0.5f;
		float y = (p == Pivot.BottomLeft || p == Pivot.Bottom || p == Pivot.BottomRight) ? 0f
			: (p == Pivot.TopLeft || p == Pivot.Top || p == Pivot.TopRight) ? 1f : 0.5f;
		return new Vector2(x, y);
	}
}

/// <summary>Base of sprites and textures: the fill amount and its direction.</summary>
public class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert = false;

	/// <summary>How much of the image is shown, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Math.Clamp(value, 0f, 1f); }
	}

	public bool invert
	{
		get { return mInvert; }
		set { mInvert = value; }
	}
}

/// <summary>A sprite from an atlas, known by name.</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName = "";

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

/// <summary>A widget showing a whole texture, or the part given by uvRect.</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}
}

/// <summary>A text widget. The text is kept as given, NGUI colour markup included.</summary>
public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Color mEffectColor = Color.black;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	/// <summary>Colour of the shadow or outline.</summary>
	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}
}

/// <summary>Text layout settings.</summary>
public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}
