/*
 * Each frame after movement, projects two world markers through a source camera and fits this
 * camera's viewport rect and orthographic size to the screen box between them.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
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
			Vector3 topLeftScreen = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 bottomRightScreen = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so bottomRight gives the rect origin; e.g. markers at
			// (200,600) and (600,300) on an 800x600 screen give rect (0.25,0.5,0.5,0.5) and size
			// fullSize*0.5.
			Rect rect = new Rect(topLeftScreen.x/Screen.width,bottomRightScreen.y/Screen.height, (bottomRightScreen.x - topLeftScreen.x)/Screen.width, (topLeftScreen.y-bottomRightScreen.y)/Screen.height);
			float orthographicSize = fullSize * rect.height;
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != orthographicSize) mCam.orthographicSize = orthographicSize;
		}
	}
}
