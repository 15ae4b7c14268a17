/*
 * Holds badge display state as plain settable values: an enabled flag, a new flag and a count.
 */
using UnityEngine;
using JsonFx.Json;

public class BadgeInfo
{
	public BadgeInfo()
	{
	}

	//--------------------------------------------------
	public bool Enable{ get; set; }
	public bool IsNew{ get; set; }
	public int Count{ get; set; }

}
