/*
 * Deactivates its GameObject after a delay in seconds; launching again restarts the countdown, and
 * stopping cancels it.
 */
using UnityEngine;
using System.Collections;

public class AutoDeactivate : MonoBehaviour {
	
	public void LaunchAutoDeactivate(float timer)
	{
		StopAllCoroutines();
		StartCoroutine(autoDeactivateCoroutine(timer));
	}

	public void StopAutoDeactivate()
	{
		StopAllCoroutines();
	}

	private IEnumerator autoDeactivateCoroutine(float timer)
	{
		yield return new WaitForSeconds(timer);

		gameObject.SetActive(false);
		yield break;
	}
}
