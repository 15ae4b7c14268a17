/// <summary>
/// 整数座標.
/// </summary>
[System.Serializable]
public class SsPoint : SsInterpolatable
{
	public int X;
	public int Y;

	/// <summary>
	/// Blends X and Y separately with the same curve, rate and key times into a new point, leaving
	/// start and end untouched; both must be SsPoint or the casts throw.
	/// </summary>
	public SsInterpolatable GetInterpolated( SsCurveParams curve, float rate, SsInterpolatable start, SsInterpolatable end, int startTime, int endTime )
	{
		SsPoint s = (SsPoint)start;
		SsPoint e = (SsPoint)end;
		SsPoint p = new SsPoint();
		p.X = SsInterpolation.Interpolate( curve, rate, s.X, e.X, startTime, endTime );
		p.Y = SsInterpolation.Interpolate( curve, rate, s.Y, e.Y, startTime, endTime );
		return p;
	}
}
