/*
 * Serializable realtime shadow settings: strength, bias and distance.
 */
using UnityEngine;

[System.Serializable]
public class RealtimeShadowInfo
{
	public float mStrength = 1.0f;
	public float mBias = 0.03f;
	public float mDistance = 30.0f;
}
