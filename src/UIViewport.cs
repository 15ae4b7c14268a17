using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it be focused on a specific
/// object in its viewport. Example: you have a camera displaying a player
/// and you want another camera at the top-left corner to show a radar or a mini-map.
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
		mCam = camera;
		
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// Screen points are in pixels with y growing upward, so the top-left marker gives x
			// and the bottom-right marker gives the rect's bottom edge.
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Normalised viewport rect: on an 800x600 screen, markers at (80,540) and (320,300)
			// give x 0.1, y 0.5, width 0.3, height 0.4.
			Rect rect = new Rect(
				tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);

			// Orthographic size scales with the rect height, so a rect covering 0.4 of the screen
			// gets 0.4 of fullSize.
			float size = fullSize * rect.height;

			// Assign only when changed, so the camera is not touched every frame while the markers
			// stay still.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
