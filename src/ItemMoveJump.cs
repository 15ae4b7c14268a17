/*
 * Same pickup sequence as the bounce item, but it opens with a long spinning jump and a ground
 * wait.
 */
using UnityEngine;

public class ItemMoveJump : ItemMoveBase
{
	// Use this for initialization
	void Start()
	{
		Initialize();
		AddMoveType(ItemMoveState.LongJump);
		AddMoveType(ItemMoveState.GetIn);
		AddMoveType(ItemMoveState.Wait);
		AddMoveType(ItemMoveState.FlashEnd);
		AddMoveType(ItemMoveState.End);
		MoveStart();
	}
}
