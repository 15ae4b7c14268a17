/*
 * Queues bounce, chest animation, flash and end. While the chest animation is in its final stage,
 * the Update override spawns one follow-up jump reward through ItemRewardManager, using the stored
 * type and parameter, so those must be set before then.
 */
using UnityEngine;

public class ItemMoveTreasure : ItemMoveBase
{
	//大当りしたか
	private bool isTreasure;
	// 大当りアイテム移動
	private DropItemType treasureType;
	private int treasureParam;

	public DropItemType TreasureType
	{
		set { treasureType = value; }
	}

	public int TreasureParam
	{
		set { treasureParam = value; }
	}

	// Use this for initialization
	void Start()
	{
		isTreasure = false;

		Initialize();
		AddMoveType(ItemMoveState.Bound);
		AddMoveType(ItemMoveState.GetAnimation);
		AddMoveType(ItemMoveState.FlashEnd);
		AddMoveType(ItemMoveState.End);
		MoveStart();
	}

	public override void Update()
	{
		base.Update();

		// アイテムの落下物が出た際に一度だけ処理を行う
		if(IsItemDrop && isTreasure == false)
		{
			// The flag is set first so the spawn happens once, even though IsItemDrop stays true
			// until the animation stops.
			isTreasure = true;
			//アイテム
			Toolbox.ItemRewardManager.Create(ItemRewardManager.TreasureMoveType.Jump, treasureType, treasureParam, transform.localPosition, transform.localRotation, -1);
		}
	}
}
