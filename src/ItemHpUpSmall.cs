/// <summary>
/// HP-up item affecting its own range, with value 5000 and model Item01_01. It has two grow-up
/// turns and no spend turns.
/// </summary>
public class ItemHpUpSmall : BasicItemData
{
	public ItemHpUpSmall()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.HpUp;
		this.range = ItemEffectiveRange.Own;
		this.id = unit.Id;
		this.name = "ItemHpUpSmall";
		this.value = 5000;
		this.appearRate = unit.Rate;
		this.modelName = "Item01_01";
		this.growUpTurn = 2;
		this.spendTurn = 0;
	}
}
