// Stand-in for NGUI's panels and layout (UIRoot, UIPanel, UIScrollView, UIDragScrollView, UIGrid, UICenterOnChild,
// UIWrapContent); NGUI and its renderer are not available here, so these keep state and lay children out by
// position only: nothing is drawn or clipped, and scroll views do not drag or spring.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The top of the UI: the virtual screen height the UI is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The UI height in use: the manual height (the fixed-size style).</summary>
	internal int activeHeight { get { return manualHeight > 0 ? manualHeight : Screen.height; } }
}

/// <summary>
/// A panel: alpha and depth for its widgets, and an optional clip rectangle (set with SetRect) moved by clipOffset.
/// </summary>
public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>Called whenever clipOffset changes.</summary>
	[NonSerialized] public OnClippingMoved onClipMove;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	// The clip rectangle: centre and size in the panel's space; a size of 0 means the panel does not clip.
	[SerializeField] float mClipX;
	[SerializeField] float mClipY;
	[SerializeField] float mClipWidth;
	[SerializeField] float mClipHeight;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Math.Clamp(value, 0f, 1f); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	bool clips { get { return mClipWidth > 0f && mClipHeight > 0f; } }

	/// <summary>Sets the clip rectangle: centre (x, y) and size in the panel's space.</summary>
	public void SetRect(float x, float y, float width, float height)
	{
		mClipX = x;
		mClipY = y;
		mClipWidth = Math.Max(width, 2f);
		mClipHeight = Math.Max(height, 2f);
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	/// <summary>The clip size, or the whole window for a panel that does not clip.</summary>
	public Vector2 GetViewSize()
	{
		return clips ? new Vector2(mClipWidth, mClipHeight) : GetWindowSize();
	}

	/// <summary>The screen in UI units: the UI Root's height and the width that the screen's aspect gives it.</summary>
	public Vector2 GetWindowSize()
	{
		Vector2 screen = NGUITools.screenSize;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root == null || screen.y <= 0f) return screen;
		float h = root.activeHeight;
		return new Vector2(screen.x * h / screen.y, h);
	}

	/// <summary>World corners of the visible area: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 size = GetViewSize();
			float cx = (clips ? mClipX : 0f) + mClipOffset.x;
			float cy = (clips ? mClipY : 0f) + mClipOffset.y;
			float x0 = cx - size.x * 0.5f, x1 = cx + size.x * 0.5f;
			float y0 = cy - size.y * 0.5f, y1 = cy + size.y * 0.5f;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	/// <summary>The centre of the visible area in the panel's space.</summary>
	internal Vector2 viewCenter
	{
		get { return new Vector2((clips ? mClipX : 0f) + mClipOffset.x, (clips ? mClipY : 0f) + mClipOffset.y); }
	}
}

/// <summary>
/// A scroll view over the panel on the same object. Nothing drags here; ResetPosition puts the content back where
/// it was when the scroll view started, and SetDragAmount records the amount asked for.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] bool mHasStart;
	[NonSerialized] Vector3 mStartPosition;
	[NonSerialized] Vector2 mStartClipOffset;
	[NonSerialized] Vector2 mDragAmount;

	public UIPanel panel
	{
		get
		{
			if (!mPanel) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	void Awake()
	{
		RecordStart();
	}

	void RecordStart()
	{
		if (mHasStart) return;
		mHasStart = true;
		mStartPosition = transform.localPosition;
		mStartClipOffset = panel != null ? panel.clipOffset : Vector2.zero;
	}

	/// <summary>Moves the content back to where it was when the scroll view started.</summary>
	public void ResetPosition()
	{
		RecordStart();
		mDragAmount = Vector2.zero;
		transform.localPosition = mStartPosition;
		if (panel != null) panel.clipOffset = mStartClipOffset;
	}

	/// <summary>Records the scroll amount (0 to 1 on each axis); the content is not moved here.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		RecordStart();
		mDragAmount = new Vector2(Math.Clamp(x, 0f, 1f), Math.Clamp(y, 0f, 1f));
	}
}

/// <summary>Marks an object whose drags scroll the given scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>
/// Lays its children out in cells: along a row (Horizontal) or a column (Vertical), wrapping after maxPerLine when
/// it is above 0. The first cell is at the grid's origin; rows go right, columns go down.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	/// <summary>Orders left to right.</summary>
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }

	/// <summary>Orders top to bottom.</summary>
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	/// <summary>Makes the object a child of the grid and lays the grid out again.</summary>
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	/// <summary>Places each child (active ones only when hideInactive) in its cell, in child order.</summary>
	public void Reposition()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t || (hideInactive && !t.gameObject.activeSelf)) continue;
			list.Add(t);
		}
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>Centres the scroll view's panel on a child, at once (no spring), and reports the child.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	[NonSerialized] public OnCenterCallback onCenter;

	[NonSerialized] GameObject mCenteredObject;

	/// <summary>
	/// Moves the panel above this object so the target is in the middle of its view (along the scroll view's
	/// axis), then calls onCenter with the target.
	/// </summary>
	public void CenterOn(Transform target)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (target != null && panel != null)
		{
			Transform pt = panel.transform;
			Vector3 local = pt.InverseTransformPoint(target.position);
			Vector2 center = panel.viewCenter;
			Vector3 offset = new Vector3(local.x - center.x, local.y - center.y, 0f);
			UIScrollView sv = panel.GetComponent<UIScrollView>();
			if (sv != null && sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			if (sv != null && sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
			Vector3 s = pt.localScale;
			pt.localPosition = pt.localPosition - pt.localRotation * new Vector3(offset.x * s.x, offset.y * s.y, 0f);
			panel.clipOffset = panel.clipOffset + new Vector2(offset.x, offset.y);
		}
		mCenteredObject = target != null ? target.gameObject : null;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

/// <summary>Lines its children up by name, itemSize apart, along the axis of the scroll view above it.</summary>
public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	/// <summary>Sorts the children by name and places them one itemSize apart (down, or right when the scroll view
	/// above moves horizontally).</summary>
	public void SortAlphabetically()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t) list.Add(t);
		}
		list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UIScrollView sv = panel != null ? panel.GetComponent<UIScrollView>() : null;
		bool horizontal = sv != null && sv.movement == UIScrollView.Movement.Horizontal;
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
	}
}
