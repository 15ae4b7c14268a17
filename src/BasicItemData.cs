/// <summary>
/// Base for battle items. Each subclass's SetParameter fills type, range, value, model name and
/// turn counts with its own fixed values, and takes only the id and appear rate from the given
/// ItemParamUnit. The properties then expose those values.
/// </summary>
public abstract class BasicItemData
{
    protected ItemType type;
    protected ItemEffectiveRange range;
    protected int id;
    protected string name;
    protected string modelName;
    protected double value;
    protected int appearRate;
    protected int growUpTurn;
    protected int spendTurn;
	
    protected BasicItemData()
    {
		
    }
	
	/// <summary>
	/// Callers must invoke this before reading any property; until then every field keeps its
	/// default of 0 or null.
	/// </summary>
	public abstract void SetParameter(ItemParamUnit unit);

    public int SpendTurn { get { return this.spendTurn; } set { this.spendTurn = value; } }
    public ItemType ItemType { get { return this.type; } set { this.type = value; } }
    public ItemEffectiveRange ItemEffectiveRange { get { return this.range; } set { this.range = value; } }
    public int Id { get { return this.id; } set { this.id = value; } }
    public string Name { get { return this.name; } set { this.name = value; } }
    public double Value { get { return this.value; } set { this.value = value; } }
    public int AppearRate { get { return this.appearRate; } set { this.appearRate = value; } }
	public string ModelName { get { return this.modelName; } set { this.modelName = value; } }
	public int GrowUpTurn { get { return this.growUpTurn; } set { this.growUpTurn = value; } }
}
