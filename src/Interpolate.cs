/*
 * Each curve clamps t, derives a weight from it and returns from + (to - from) times that weight.
 * The double, Vector3 and Vector3d overloads share one formula, and the Vector3 ones cast the
 * weight to float. BSpline instead weights three points.
 */
using UnityEngine;
using System;

// 補間カーブ. t は 0 で開始値、1 で終了値 (範囲外は丸める).
public static class Interpolate
{
	static double Clamp01(double t)
	{
		return t < 0 ? 0 : (t > 1 ? 1 : t);
	}

	public static double Lerp(double from, double to, double t)
	{
		return from + (to - from) * Clamp01(t);
	}

	// 減速カーブ: 1 - (1 - t)^power. 速く出て終点でゆっくり止まる.
	public static double QuadraticCurveInv(double from, double to, double t, double power)
	{
		// With power 2 and t 0.5 the weight is 1 - 0.25 = 0.75, so the value is already three
		// quarters of the way.
		return from + (to - from) * (1 - Math.Pow(1 - Clamp01(t), power));
	}

	public static Vector3 QuadraticCurveInv(Vector3 from, Vector3 to, float t, float power)
	{
		return from + (to - from) * (float)(1 - Math.Pow(1 - Clamp01(t), power));
	}

	public static Vector3d QuadraticCurveInv(Vector3d from, Vector3d to, double t, double power)
	{
		return from + (to - from) * (1 - Math.Pow(1 - Clamp01(t), power));
	}

	// 正弦カーブ: sin(t * π/2) で減速しながら終点へ.
	public static Vector3 SineCurve(Vector3 from, Vector3 to, float t)
	{
		// At t 0.5 the weight is sin(π/4), about 0.707.
		return from + (to - from) * (float)Math.Sin(Clamp01(t) * Math.PI / 2);
	}

	// 3点を制御点とする2次のスプライン: (1-t)^2 p0 + 2(1-t)t p1 + t^2 p2.
	public static float BSpline(float p0, float p1, float p2, float t)
	{
		float u = (float)Clamp01(t);
		// At t 0.5 this gives 0.25 p0 + 0.5 p1 + 0.25 p2. The curve meets p0 at t 0 and p2 at t 1,
		// but it does not pass through p1 unless all three are equal.
		return (1 - u) * (1 - u) * p0 + 2 * (1 - u) * u * p1 + u * u * p2;
	}
}
