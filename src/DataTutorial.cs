/*
 * Fixed tutorial lineup: the static constructor fills the slot-to-character id table for slots 1
 * to 3 and sets the three slot character ids once, before the class is first used.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataTutorial
{
	public static Dictionary<int, int> SelectCharaIdList {	get; set; }
	public static int Slot2_CharaId { get; set; }
	public static int Slot3_CharaId { get; set; }
	public static int Slot4_CharaId { get; set; }

	static DataTutorial ()
	{
		SelectCharaIdList = new Dictionary<int, int> ();

		//SlotId = 1:ゴンザレス
		SelectCharaIdList [1] = 127;
		
		//SlotId = 2:田中
		SelectCharaIdList [2] = 128;
		
		//SlotId = 3:景虎
		SelectCharaIdList [3] = 129;

		Slot2_CharaId = 1;	//田中
		Slot3_CharaId = 2;	//マリサ
		Slot4_CharaId = 3;	//景虎
	}
}
