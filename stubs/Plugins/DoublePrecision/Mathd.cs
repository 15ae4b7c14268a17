// Stand-in for the double-precision vector library: Mathd, Mathf's twin in double precision.
using System;

namespace UnityEngine
{
	public static class Mathd
	{
		public const double PI = Math.PI;
		public const double Rad2Deg = 180.0 / Math.PI;

		public static double Sin(double d) { return Math.Sin(d); }
		public static double Cos(double d) { return Math.Cos(d); }
		public static double Sqrt(double d) { return Math.Sqrt(d); }
		public static double Pow(double d, double p) { return Math.Pow(d, p); }
		public static double Ceil(double d) { return Math.Ceiling(d); }
		public static double Clamp(double value, double min, double max) { return value < min ? min : value > max ? max : value; }
		public static double Clamp01(double value) { return value < 0.0 ? 0.0 : value > 1.0 ? 1.0 : value; }
		public static double Lerp(double from, double to, double t) { return from + (to - from) * Clamp01(t); }
	}
}
