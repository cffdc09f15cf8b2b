/*
 * Fits this camera's viewport to the screen area between two world-space markers as the source
 * camera sees them. Each LateUpdate projects both markers to pixels, normalises them into a
 * viewport Rect and scales the orthographic size with its height.
 */
using UnityEngine;

/// <summary>
/// Viewport camera attaches the camera and automatically sizes it to fit the viewport.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			// Only topLeft's active state is checked; if either marker is null, nothing changes.
			if (topLeft.gameObject.activeInHierarchy)
			{
        Vector3 topLeftPosition = sourceCamera.WorldToScreenPoint(topLeft.position);
        Vector3 bottomRightPosition = sourceCamera.WorldToScreenPoint(bottomRight.position);

				// Screen y grows upward. For example, at 1000 px high with markers at y 800 and
				// 300, the rect starts at 0.3 with height 0.5, and s is 0.5 when fullSize is 1.
				Rect r = new Rect(topLeftPosition.x / Screen.width,
          bottomRightPosition.y / Screen.height,
          (bottomRightPosition.x - topLeftPosition.x) / Screen.width,
          (topLeftPosition.y - bottomRightPosition.y) / Screen.height);
        
				float s = fullSize * r.height;

				if (r != mCam.rect) mCam.rect = r;
				if (mCam.orthographicSize != s) mCam.orthographicSize = s;
				mCam.enabled = true;
			}
			else mCam.enabled = false;
		}
	}
}
