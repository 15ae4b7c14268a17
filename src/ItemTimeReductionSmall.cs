/// <summary>
/// Time-reduction item affecting its own range, with value 3 and model Item03_01. It has two
/// grow-up turns, unlike the large variant.
/// </summary>
public class ItemTimeReductionSmall : BasicItemData
{
	public ItemTimeReductionSmall()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.TimeReduction;
		this.range = ItemEffectiveRange.Own;
		this.id = unit.Id;
		this.name = "ItemTimeReduction";
		this.value = 3;
		this.appearRate = unit.Rate;
		this.modelName = "Item03_01";
		this.growUpTurn = 2;
		this.spendTurn = 0;
	}
}
