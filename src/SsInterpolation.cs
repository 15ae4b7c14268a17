/*
 * Static helpers that turn a rate, normally 0 to 1, into a value between two keyframes by linear,
 * Hermite or Bezier curves. For Bezier, the curve parameter is found by bisection on the time
 * axis. Interpolate picks the curve from SsCurveParams and converts values with Convert.ToSingle.
 * InterpolateKeyValue derives the rate from the two keys' times and either holds the first value,
 * defers to SsInterpolatable or calls Interpolate.
 */
using UnityEngine;

public class SsInterpolation
{
	public static float Linear( float cur , float start , float end )
	{
		// The rate is not clamped: cur 1.5 with start 0 and end 10 gives 15.
		return start + ( end - start ) * cur;
	}

	public static int Linear( float cur , int istart , int iend )
	{
		float fstart = (float)istart;
		float fend = (float)iend;
		// The cast truncates toward zero, so Linear(0.5f, 0, 3) gives 1.5, which becomes 1.
		return (int)( fstart + ( fend - fstart ) * cur );
	}

	/** エルミート曲線 */
	public static float Hermite( float fTime, float fStartV, float fEndV, float fSParamV, float fEParamV )
	{
		float t = fTime;
		if (t > 1.0f)
			t = 1.0f;
		if (t < 0.0f)
			t = 0.0f;

		// Rate 0 yields fStartV and rate 1 yields fEndV; the tangents enter as offsets fSParamV −
		// fStartV and fEParamV − fEndV.
		float vt = fTime;
		float vt2 = vt * vt;
		float vt3 = vt2 * vt;
		float value = (2.0f * vt3 - 3.0f * vt2 + 1.0f) * fStartV
					+ (-2.0f * vt3 + 3.0f * vt2) * fEndV
					+ (vt3 - 2.0f * vt2 + vt) * (fSParamV - fStartV)
					+ (vt3 - vt2) * (fEParamV - fEndV);
		return value;
	}

	public static int Hermite( float fTime, int fStartV, int fEndV, float fSParamV, float fEParamV )
	{
		// The float result is truncated to int.
		return (int)Hermite( fTime, (float)fStartV, (float)fEndV, fSParamV, fEParamV );
	}


	/** ベジェ曲線 */
	public static float Bezier(
			float fTime,
			float fStartT, float fStartV, float fEndT, float fEndV,
			float fSParamT, float fSParamV, float fEParamT, float fEParamV )
	{
		float t = fTime;
		if ( t > 1.0f )
		{
			t = 1.0f;
		}
		if ( t < 0.0f )
		{
			t = 0.0f;
		}
		// Maps the rate onto the keys' time range: start 10, end 30 and fTime 0.25 give 15.
		float ft = (fEndT-fStartT)*fTime + fStartT;
		float value = fEndV;

		// 時間軸の値から媒介変数を二分探索で求める
		float baseT = 0.5f;
		float divT = 0.5f;
		float invT, invT2, invT3;

		// Eight halvings narrow baseT to within 0.5/256 ≈ 0.002. This relies on time along the
		// curve rising as baseT rises.
		for ( int i = 0 ; i < 8; i++ )
		{
			invT = 1.0f - baseT;
			invT2 = invT*invT;
			invT3 = invT2*invT;
			// Handle times are stored as offsets and added to their endpoints to form the control
			// points.
			float v3s = invT3*fStartT
					+ 3f*invT2*baseT*(fSParamT+fStartT)
					+ 3f*invT*baseT*baseT*(fEParamT+fEndT)
					+ baseT*baseT*baseT*fEndT;

			divT /= 2.0f;

			if ( v3s > ft)
			{
				baseT -= divT;
			}
			else
			{
				baseT += divT;
			}
		}

		invT = 1.0f - baseT;
		invT2 = invT*invT;
		invT3 = invT2*invT;
		// The parameter found on the time axis is reused on the value axis, with the same handle
		// offsets.
		value = invT3*fStartV
				+ 3f*invT2*baseT*(fSParamV+fStartV)
				+ 3f*invT*baseT*baseT*(fEParamV+fEndV)
				+ baseT*baseT*baseT*fEndV;
		return value;
	}

	/** Sigmaの曲線データを使った補完 */
	public static float Interpolate<T>(
				SsCurveParams curve, float time,
				T startValue, T endValue, int startTime, int endTime )
	{
		// Hermite takes no time arguments, so startTime and endTime matter only for Bezier.
		switch ( curve.Type )
		{
		case SsInterpolationType.Linear:
			return Linear(
					time,
					System.Convert.ToSingle( startValue ),
					System.Convert.ToSingle( endValue ) );

		case SsInterpolationType.Hermite:
			return Hermite(
					time,
					System.Convert.ToSingle( startValue ),
					System.Convert.ToSingle( endValue ),
					curve.StartV, curve.EndV );

		case SsInterpolationType.Bezier:
			return Bezier(
					time,
					startTime,
					System.Convert.ToSingle( startValue ),
					endTime,
					System.Convert.ToSingle( endValue ),
					curve.StartT, curve.StartV,
					curve.EndT, curve.EndV );
		}

		// Any other curve type returns the start value unchanged.
		return System.Convert.ToSingle( startValue );
	}

	/** Sigmaの曲線データを使った補完(int用) */
	public static int Interpolate(
				SsCurveParams curve, float time,
				int startValue, int endValue, int startTime, int endTime )
	{
		// The float result is truncated to int.
		return (int)Interpolate(
						curve, time,
						(float)startValue, (float)endValue, startTime, endTime );
	}

	/** キー値を補完 */
	public static object InterpolateKeyValue(
			SsKeyFrameInterface prevKey, SsKeyFrameInterface nextKey, int time )
	{
		// Stepの場合は、最初のキーを代入
		if ( prevKey.Curve.IsNone )
		{
			// A step curve holds the previous key's value until the next key.
			return prevKey.ObjectValue;
		}

		// 補完率
		int t1 = prevKey.Time;
		int t2 = nextKey.Time;
		float rate = 0.0f;
		// Times 10 and 20 with time 15 give a rate of 0.5. Equal or reversed key times leave the
		// rate at 0.
		if ( t1 < t2 )
		{
			rate = (float)( time - t1 ) / (float)( t2 - t1 );
		}

		// 補間可能オブジェクトの場合
		SsInterpolatable interpolatable = prevKey.ObjectValue as SsInterpolatable;
		if ( interpolatable == null )
		{
			// Values pass through Convert.ToSingle, so int or bool keys come back as a boxed
			// float.
			return Interpolate<object>(
					prevKey.Curve, rate,
					prevKey.ObjectValue, nextKey.ObjectValue, t1, t2 );
		}

		// Interpolatable values compute their own blend from the same curve, rate and key times.
		return interpolatable.GetInterpolated(
					prevKey.Curve, rate,
					(SsInterpolatable)prevKey.ObjectValue,
					(SsInterpolatable)nextKey.ObjectValue, t1, t2 );
	}
}
