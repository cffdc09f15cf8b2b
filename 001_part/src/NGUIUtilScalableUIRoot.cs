/*
 * Keeps the NGUI UIRoot's manual height such that a 640x960 reference layout fits the screen,
 * recomputing only when the screen's aspect ratio changes.
 */
using UnityEngine;

/// <summary>
/// <para>iPhone4を基準としてUIのサイズを調整するためのスクリプト</para>
/// </summary>
[ExecuteInEditMode]
public class NGUIUtilScalableUIRoot : MonoBehaviour {

	int width;
	int height;
	bool active = false;
	float prev_r;
	public int manualWidth = 640;
	public int manualHeight = 960;

	UIRoot uiRoot_;

	// Use this for initialization
	void Awake () {
		uiRoot_ = GetComponent<UIRoot>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!uiRoot_ || manualWidth <= 0 || manualHeight <= 0)
			return;

		int h = manualHeight;

		// For a 1080x1920 screen r = (1920*640)/(1080*960) ≈ 1.185, above 1, so the height grows
		// to (int)(960*1.185) = 1137 and the width stays 640. A 1536x2048 screen gives r ≈ 0.889,
		// so the width becomes 720 and the height stays 960.
		float r = (float)(Screen.height * manualWidth) / (Screen.width * manualHeight);

		// prev_r starts at 0, so the first frame with a valid screen size always computes.
		if (prev_r == r)
			return;

		prev_r = r;

		if (r > 1) {
			height = h = (int)(h * r);
			width = manualWidth;
		} else {
			height = manualHeight;
			width = (int)(manualWidth / r);
		}

		if (uiRoot_.manualHeight != h) {
			uiRoot_.manualHeight = h;
		}
		
		// Both limits are widened so that they do not override the manual height.
		if (uiRoot_.minimumHeight > 1) {
			uiRoot_.minimumHeight = 1;
		}
		if (uiRoot_.maximumHeight < int.MaxValue) {
			uiRoot_.maximumHeight = int.MaxValue;
		}

		active = true;
	}

	public int getHeight()
	{
		if (active) {
			// Until the first calculation these return 0; after it they return the stored size
			// plus 1.
			return height + 1;
		}
		return 0;
	}
	public int getWidth()
	{
		if (active) {
			return width + 1;
		}
		return 0;
	}

	public float getResolutionScale() {
		if (active) {
			float h = uiRoot_.manualHeight / 2.0f;
			// The halves cancel out, giving Screen.height / manualHeight; 1920 / 1137 ≈ 1.69.
			float texScale = Screen.height / 2.0f / h;
			return texScale;
		}
		return 0;
	}

	public bool isActive {
		get {
			return active;
		}
	}
}
