/*
 * Rotates the object only about world Y so its forward points toward the camera's horizontal
 * position, then applies the rotation captured at Start.
 */
using UnityEngine;

public class BillBoardMod : MonoBehaviour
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

	/// <summary>
	/// Takes radians and converts them to degrees for AngleAxis, so π/2 becomes 90.
	/// </summary>
	Quaternion RotationY(float angleY)
	{
		return Quaternion.AngleAxis(((angleY*180.0f)/Mathf.PI),Vector3.up); 
	}

	// Update is called once per frame
    void Update()
    {
        Camera camera = GetMainCamera();

        if (camera == null)
        {
            return;
        }

        Matrix4x4 mtx = camera.worldToCameraMatrix;
		Matrix4x4 mtxconv = mtx.inverse;
		
		// Column 3 of the inverse view matrix is the camera's world position.
		Vector3 pos = (Vector3)(mtxconv.GetColumn(3));
		
		Vector3 v = pos - transform.position;

		Quaternion rotationbase;
		if( v.x > 0.0f )
		{
			// When the camera lies along +X (v.z 0), atan gives 0, plus π/2 makes 90 degrees,
			// which turns +Z forward onto +X. The v.x == 0 branch exists to avoid dividing by
			// zero.
			rotationbase = RotationY(-(Mathf.Atan(v.z/v.x))+(Mathf.PI/2.0f));
		}
		else if( v.x == 0.0f )
		{
			rotationbase = (v.z < 0.0f) ? RotationY(Mathf.PI) : Quaternion.identity;
		}
		else
		{
			rotationbase = RotationY(-(Mathf.Atan(v.z/v.x))-(Mathf.PI/2.0f));
		}
		
		transform.rotation = rotationbase * mRotation;
    }
}
