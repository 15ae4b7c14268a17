using UnityEngine;

public class ItemMoveRotate : MonoBehaviour
{
	private float rotY;
	
	// Update is called once per frame
	void Update()
	{
		// At 1000 degrees per second this makes about 2.8 turns per second. Keeping rotY under 360
		// stops the float from growing.
		rotY += Time.deltaTime * 1000f;
		if(rotY >= 360f)
		{
			rotY -= 360f;
		}
		transform.localRotation = Quaternion.Euler(new Vector3(0f, rotY, 0f));
	}
}
