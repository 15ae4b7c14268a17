/// <summary>
/// Attribute value type declaring Clone, which returns another SsAttrValueInterface.
/// </summary>
public interface SsAttrValueInterface
{
	SsAttrValueInterface Clone();

}
