/*
 * Holds an attachment entry's integer id and two name strings as settable properties. It has no
 * behavior of its own.
 */
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// パッシブスキル
/// </summary>
public class AttachParam
{
	public AttachParam()
	{
	}

	//--------------------------------------------------
	public int Id{ get; set; }
	public string Name{ get; set; }
	public string AbirityName{ get; set; } //廃止予定
}
