/*
 * Wraps a map of boss settings keyed by BossId. A new instance starts with an empty, non-null map.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

public class BossParamList
{
	public BossParamList()
	{
		List = new Dictionary<BossId, BossParam>();
	}

	//--------------------------------------------------
	public Dictionary<BossId, BossParam> List{ get; set; }
}
