/*
 * Holds one trace target's sprite, trace attribute, part resource and name. Init resets all four.
 */
using UnityEngine;

class SSTraceTarget
{
	public SsSprite sprite;
	public SSAnimTraceAttr updateTarget;
	public SsPartRes partRes;
	public string name;

	public SSTraceTarget()
	{
	}

	public void Init()
	{
		sprite = null;
		updateTarget = SSAnimTraceAttr.SS_NONE;
		partRes = null;
		name = string.Empty;
	}
}
