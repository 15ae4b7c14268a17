/*
 * Queues bounce, hop, flight to the pickup point, treasure text, flash and end, then starts the
 * sequence.
 */
using UnityEngine;

public class ItemMoveBound : ItemMoveBase
{
	// Use this for initialization
	void Start()
	{
		Initialize();
		AddMoveType(ItemMoveState.Bound);
		AddMoveType(ItemMoveState.Jump);
		AddMoveType(ItemMoveState.GetIn);
		AddMoveType(ItemMoveState.Wait);
		AddMoveType(ItemMoveState.FlashEnd);
		AddMoveType(ItemMoveState.End);
		MoveStart();
	}
}
