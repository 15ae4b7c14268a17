/// <summary>
/// キーフレーム. A new key is a step key (curve None) at frame 0.
/// </summary>
[System.Serializable]
public class SsKeyFrameBase<T> : SsKeyFrameInterface
{
	public T Value;

	public int Time { get; set; }

	public SsCurveParams Curve { get; set; } = new SsCurveParams();

	public object ObjectValue
	{
		get { return Value; }
		set { Value = (T)value; }
	}
}
