/*
 * Replaces the particle system's built-in start delay with a coroutine wait of the same length
 * before playing.
 */
using UnityEngine;
using System.Collections;

//パーティクルを開始時遅延させる
public class StartDelay : MonoBehaviour
{
	IEnumerator Start()
	{
		float delay = particleSystem.startDelay;
		// The delay is zeroed so that Play starts at once instead of waiting a second time.
		particleSystem.startDelay=0;
		particleSystem.Stop();
		
		yield return new WaitForSeconds(delay);
		
		particleSystem.Play();
	}
}
