/*
 * Keeps the object upright while turning it about Y toward the camera, then applies the rotation
 * captured at Start.
 */
using UnityEngine;

public class BillBoardY : MonoBehaviour
{
	protected Camera mCamera;

	protected Quaternion mRotation;

    public virtual Camera GetMainCamera()
    {
        return mCamera;
    }

    // Use this for initialization
    void Start()
    {
        if (Camera.main == null && Camera.allCameras.Length > 0)
        {
            mCamera = Camera.allCameras[0];
        }
        else
        {
            mCamera = Camera.main;
        }

        mRotation = this.transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        Camera camera = GetMainCamera();

        if (camera == null)
        {
            return;
        }
		
		Vector3 cv = camera.transform.position - this.transform.position;
		
		// Only the height difference remains in cv, so the look target is the camera lowered or
		// raised to this object's height, and LookAt turns about Y only.
		cv.x = cv.z = 0.0f;
		
        transform.LookAt(camera.transform.position - cv);

        transform.rotation *= mRotation;
    }
}
