/// <summary>
/// A key of any value type, as SsInterpolation reads it: its frame, its curve to the next key and its boxed value.
/// </summary>
public interface SsKeyFrameInterface
{
	int Time { get; set; }

	SsCurveParams Curve { get; set; }

	object ObjectValue { get; set; }
}
