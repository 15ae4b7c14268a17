/*
 * Holds error rates between 0 and 1, set in the inspector, and registers itself in Toolbox on
 * Awake.
 */
using UnityEngine;

public class SystemConfigure : MonoBehaviour , IManager {
	[Range(0,1)]
	public float NetworkErrorRate;

	[Range(0,1)]
	public float JsonErrorRate;

	[Range(0,1)]
	public float BundleErrorRate;

	private void Awake(){
		Toolbox.SystemConfigure = this;
	}
}
