/// <summary>
/// Attack-up item affecting its own range, with value 1.25 and model Item13_01. It has zero grow-up
/// and spend turns.
/// </summary>
public class ItemAttackUp : BasicItemData
{
	public ItemAttackUp()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.AttackUp;
		this.range = ItemEffectiveRange.Own;
		this.id = unit.Id;
		this.name = "ItemAttackUp";
		this.value = 1.25;
		this.appearRate = unit.Rate;
		this.modelName = "Item13_01";
		this.growUpTurn = 0;
		this.spendTurn = 0;
	}
}
