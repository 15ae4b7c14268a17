/// <summary>
/// Speed-up item affecting its own range, with value 100 and model Item02_01. It has no grow-up or
/// spend turns.
/// </summary>
public class ItemSpeedUp : BasicItemData
{
	public ItemSpeedUp()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.SpeedUp;
		this.range = ItemEffectiveRange.Own;
		this.id = unit.Id;
		this.name = "ItemSpeedUp";
		this.value = 100;
		this.appearRate = unit.Rate;
		this.modelName = "Item02_01";
		this.growUpTurn = 0;
		this.spendTurn = 0;
	}
}
