/*
 * Pins the object's local position and rotation to the values captured on enable, overwriting any
 * other change late in every frame.
 */
using UnityEngine;

public class AnimationLatch : MonoBehaviour {

    private Quaternion rotationHold;
    private Vector3 positionHold;

    void OnEnable() {
        positionHold = this.transform.localPosition;
        rotationHold = this.transform.localRotation;
    }

	void LateUpdate () {
        this.transform.localPosition = positionHold;
        this.transform.localRotation = rotationHold;
	}
}
