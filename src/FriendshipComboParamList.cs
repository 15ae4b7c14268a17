/*
 * Holds friendship combo parameters keyed by integer id, in a map the constructor creates empty.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

public class FriendshipComboParamList
{
	public FriendshipComboParamList()
	{
		DataList = new Dictionary<int, FriendshipComboParam>();
	}

	//--------------------------------------------------
	public Dictionary<int, FriendshipComboParam> DataList{ get; set; }
}
