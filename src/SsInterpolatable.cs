/// <summary>
/// 補間可能な値. A key value that blends itself between two keys; rate runs 0..1 from start to end.
/// </summary>
public interface SsInterpolatable
{
	SsInterpolatable GetInterpolated( SsCurveParams curve, float rate, SsInterpolatable start, SsInterpolatable end, int startTime, int endTime );
}
