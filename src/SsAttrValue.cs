/// <summary>
/// Keyed attribute value: presence check, key index, time and an untyped setter.
/// </summary>
public interface SsAttrValue
{
	bool HasValue { get; }

	int RefKeyIndex { get; set; }

	void SetValue(object v);

	int Time { get; set; }

}
