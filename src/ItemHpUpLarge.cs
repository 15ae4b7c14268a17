/// <summary>
/// HP-up item affecting its own range, with value 40000 and model Item01_02. It has no grow-up or
/// spend turns.
/// </summary>
public class ItemHpUpLarge : BasicItemData
{
	public ItemHpUpLarge()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.HpUp;
		this.range = ItemEffectiveRange.Own;
		this.id = unit.Id;
		this.name = "ItemHpUpLarge";
		this.value = 40000;
		this.appearRate = unit.Rate;
		this.modelName = "Item01_02";
		this.growUpTurn = 0;
		this.spendTurn = 0;
	}
}
