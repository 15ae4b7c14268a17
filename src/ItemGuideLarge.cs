/// <summary>
/// Guide item of type ShowRay affecting all range, with value 4, model Item06_02 and zero grow-up
/// turns.
/// </summary>
public class ItemGuideLarge : BasicItemData
{
	public ItemGuideLarge()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.ShowRay;
		this.range = ItemEffectiveRange.All;
		this.id = unit.Id;
		this.name = "ItemGuide";
		this.value = 4;
		this.appearRate = unit.Rate;
		this.modelName = "Item06_02";
		this.growUpTurn = 0;
		this.spendTurn = 0;
	}
}
