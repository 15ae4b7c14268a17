/*
 * Each frame, if switching is allowed, it hides the icon once its vertical viewport position in
 * iconCamera leaves 0..1 and shows it otherwise, recording the result in isVisible.
 */
using UnityEngine;

public class MirabexIconBaseSwitcher : MonoBehaviour
{
	public GameObject icon;
	public Camera iconCamera;
	public bool canSwitch = true;
	public bool isVisible = true;
	/// <summary>
	/// Holds the viewport point of the icon, not a world position.
	/// </summary>
	public Vector3 worldPos = new Vector3(0.0f, 0.0f, 0.0f);


	void Update()
	{
		if (null != iconCamera && null != icon && canSwitch)
		{
			//見切れ始めたタイミングで隠す
			worldPos = iconCamera.WorldToViewportPoint(icon.transform.position);
			if (worldPos.y < 0.0f || 1.0f < worldPos.y)
			{
				//ボタン無効
				icon.SetActive(false);
				isVisible = false;
			}
			else
			{
				//ボタン有効
				icon.SetActive(true);
				isVisible = true;
			}

		}
	}
}
