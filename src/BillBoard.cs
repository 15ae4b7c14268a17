/*
 * Turns the object to face the camera each frame, then applies the rotation it had at Start on top
 * of that facing.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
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
        // With no camera tagged MainCamera, the first enabled camera is used; if there is none,
        // mCamera stays null and Update does nothing.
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

        transform.LookAt(camera.transform.position);

        transform.rotation *= mRotation;
    }
}
