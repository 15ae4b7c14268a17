/// <summary>
/// Guide item affecting its own range, with value 4 and model Item06_01. Unlike the large guide, it
/// has two grow-up turns.
/// </summary>
public class ItemGuideSmall : BasicItemData
{
	public ItemGuideSmall()
		: base()
	{
		
	}
	
	public override void SetParameter (ItemParamUnit unit)
    {
		this.type = ItemType.ShowRay;
		this.range = ItemEffectiveRange.Own;
		this.id = unit.Id;
		this.name = "ItemGuide";
		this.value = 4;
		this.appearRate = unit.Rate;
		this.modelName = "Item06_01";
		this.growUpTurn = 2;
		this.spendTurn = 0;
	}
}
