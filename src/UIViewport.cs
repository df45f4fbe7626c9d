using UnityEngine;

/// <summary>
/// Simple helper class that keeps the local camera looking at the same size/rect as the target viewport area.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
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
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rects are normalized from the bottom-left, so bottomRight's y is the lower
			// edge and tl.y - br.y is the height.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);

			float height = fullSize * rect.height;
			
			if (rect != mCam.rect) mCam.rect = rect;
			// Size follows the rect's share of screen height; e.g. fullSize 1 with a rect half the
			// screen tall gives 0.5.
			if (mCam.orthographicSize != height) mCam.orthographicSize = height;
		}
	}
}
