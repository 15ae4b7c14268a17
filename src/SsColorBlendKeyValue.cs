/*
 * Blends a four-color key between two keys. Each channel of each vertex color is interpolated on
 * its own with the same curve, rate and key times, giving a new value and leaving start and end
 * unchanged.
 */
using UnityEngine;

/// <summary>
/// カラーブレンドキーの値. Colors holds one color per vertex (4), white when nothing is blended.
/// </summary>
[System.Serializable]
public class SsColorBlendKeyValue : SsInterpolatable
{
	public Color[] Colors = new Color[] { Color.white, Color.white, Color.white, Color.white };

	public SsInterpolatable GetInterpolated( SsCurveParams curve, float rate, SsInterpolatable start, SsInterpolatable end, int startTime, int endTime )
	{
		// Both keys must be color blend values; any other SsInterpolatable makes the cast throw
		// InvalidCastException.
		SsColorBlendKeyValue s = (SsColorBlendKeyValue)start;
		SsColorBlendKeyValue e = (SsColorBlendKeyValue)end;
		SsColorBlendKeyValue v = new SsColorBlendKeyValue();
		// The loop length comes from the new value's four colors, so both start and end must hold
		// at least four.
		for( int i = 0 ; i < v.Colors.Length ; i++ )
		{
			Color a = s.Colors[i];
			Color b = e.Colors[i];
			v.Colors[i] = new Color(
				SsInterpolation.Interpolate( curve, rate, a.r, b.r, startTime, endTime ),
				SsInterpolation.Interpolate( curve, rate, a.g, b.g, startTime, endTime ),
				SsInterpolation.Interpolate( curve, rate, a.b, b.b, startTime, endTime ),
				SsInterpolation.Interpolate( curve, rate, a.a, b.a, startTime, endTime ) );
		}
		return v;
	}
}
