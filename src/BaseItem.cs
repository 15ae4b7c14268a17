/*
 * Holds reward values: a coin amount, an array of treasure ids and one drop item value. Character
 * derives from it.
 */
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// 撃破報酬
/// </summary>
public class BaseItem
{
	public BaseItem()
	{
	}

	//--------------------------------------------------
	public int Coin{ get; set; }
	public int[] Treasure{ get; set; }
	public int DropItem{ get; set; }
}
