using UnityEngine;

public partial class UIObjectPosSetter
{
	/// <summary>
	/// The target's position seen through the main battle camera, as a UI position with the screen
	/// centre as origin (the target of a single action first, else the followed target). False when
	/// there is no target or no camera, or the target is behind the camera.
	/// </summary>
	private bool GetScreen2D(out Vector3 screenPos)
	{
		screenPos = Vector3.zero;
		GameObject target = (singleActionTargetObj != null) ? singleActionTargetObj : targetObj;
		if (target == null) {
			return false;
		}

		GameObject cameraObj = CameraManager.GetInstance().GetCamera(CameraType.Main);
		if (cameraObj == null || cameraObj.GetComponent<Camera>() == null) {
			return false;
		}

		Vector3 pos = cameraObj.GetComponent<Camera>().WorldToScreenPoint(target.transform.position);
		if (pos.z < 0.0f) {
			return false;
		}

		screenPos = new Vector3(pos.x - GarbezaUIResolution.screenCenter.x, pos.y - GarbezaUIResolution.screenCenter.y, 0.0f);
		return true;
	}
}
