/*
 * Sets the field of view of the child cameras from this object's z scale. A z scale of at least 10
 * is used directly as the FOV; below that, the FOV read from the first camera is restored.
 * SettingCameraFOV then adjusts the result for the screen shape.
 */
using UnityEngine;

public class FOVAnimation : MonoBehaviour
{
	private Camera[] cameras_;
	private float default_fov_;

	private void Start ()
	{
		cameras_ = GetComponentsInChildren<Camera> ();
		default_fov_ = cameras_ [0].fieldOfView;
	}	

	private void Update () {
		if (cameras_ == null) {
			return;
		}

		foreach (Camera cam in cameras_) {
			if (cam == null) {
				// The loop stops at the first destroyed camera, so cameras after it are not
				// updated.
				break;
			}
			if (this.transform.localScale.z >= 10.0f) {
				cam.fieldOfView = this.transform.localScale.z;
			} else {
				cam.fieldOfView = default_fov_;
			}
			SettingCameraFOV (cam);
		}
	}

	public void SetCameraCompornentsInChildren (GameObject cam)
	{
		cameras_ = cam.GetComponentsInChildren<Camera> ();
		default_fov_ = cameras_ [0].fieldOfView;
	}

	public static void SettingCameraFOV (Camera cam)
	{
		float baseFov = 2f / 3f;
		float answer = ((float)Screen.width / (float)Screen.height);
		// For aspects under 0.75 the FOV is multiplied by (2/3)/aspect, e.g. 9:16 gives
		// 0.667/0.5625 ≈ 1.185. Update resets the FOV before each call, so the factor does not
		// compound across frames.
		float dFov = baseFov / answer;
		if (answer >= 0.75f) {
			dFov = 1f;
		}
		cam.fieldOfView = cam.fieldOfView * dFov;
		cam.fieldOfView = Mathf.Clamp (cam.fieldOfView, 1f, 100f);
	}
}
