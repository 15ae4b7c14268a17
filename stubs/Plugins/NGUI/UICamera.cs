// Stand-in for NGUI: UICamera, the event camera of the UI; it keeps the layer mask of objects
// that may receive touches (the host delivers taps, nothing raycasts here).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();

	public LayerMask eventReceiverMask = -1;

	// The camera of the first enabled event camera.
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in list)
				if (c != null) return c.GetComponent<Camera>();
			return null;
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
