/// <summary>
/// Time-reduction item affecting all range, with value 3 and model Item03_02. Unlike the small
/// variant, it has no grow-up turns; the id and rate come from the unit.
/// </summary>
public class ItemTimeReductionLarge : BasicItemData
{
	public ItemTimeReductionLarge()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.TimeReduction;
		this.range = ItemEffectiveRange.All;
		this.id = unit.Id;
		this.name = "ItemTimeReduction";
		this.value = 3;
		this.appearRate = unit.Rate;
		this.modelName = "Item03_02";
		this.growUpTurn = 0;
		this.spendTurn = 0;
	}
}
