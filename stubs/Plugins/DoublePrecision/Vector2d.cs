// Stand-in for the double-precision vector library: Vector2d, a double 2D vector with Vector2's semantics (touch pull lengths and angles).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2d
	{
		public const double kEpsilon = 1E-05;
		public double x, y;

		public Vector2d(double x, double y) { this.x = x; this.y = y; }
		public Vector2d(Vector2 v) { x = v.x; y = v.y; }

		public static Vector2d zero { get { return new Vector2d(0.0, 0.0); } }
		public static Vector2d one { get { return new Vector2d(1.0, 1.0); } }
		public static Vector2d up { get { return new Vector2d(0.0, 1.0); } }
		public static Vector2d right { get { return new Vector2d(1.0, 0.0); } }

		public double magnitude { get { return Math.Sqrt(x * x + y * y); } }
		public double sqrMagnitude { get { return x * x + y * y; } }
		public Vector2d normalized { get { double m = magnitude; return m > kEpsilon ? this / m : zero; } }

		public static double Dot(Vector2d a, Vector2d b) { return a.x * b.x + a.y * b.y; }
		public static double Distance(Vector2d a, Vector2d b) { return (a - b).magnitude; }
		// Unsigned angle in degrees, 0..180.
		public static double Angle(Vector2d from, Vector2d to)
		{
			double denom = Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (denom < 1E-15) return 0.0;
			return Math.Acos(Mathd.Clamp(Dot(from, to) / denom, -1.0, 1.0)) * Mathd.Rad2Deg;
		}

		public static Vector2d operator +(Vector2d a, Vector2d b) { return new Vector2d(a.x + b.x, a.y + b.y); }
		public static Vector2d operator -(Vector2d a, Vector2d b) { return new Vector2d(a.x - b.x, a.y - b.y); }
		public static Vector2d operator -(Vector2d a) { return new Vector2d(-a.x, -a.y); }
		public static Vector2d operator *(Vector2d a, double d) { return new Vector2d(a.x * d, a.y * d); }
		public static Vector2d operator *(double d, Vector2d a) { return new Vector2d(a.x * d, a.y * d); }
		public static Vector2d operator /(Vector2d a, double d) { return new Vector2d(a.x / d, a.y / d); }
		public static bool operator ==(Vector2d a, Vector2d b) { return (a - b).sqrMagnitude < 9.99999943962493E-11; }
		public static bool operator !=(Vector2d a, Vector2d b) { return !(a == b); }

		public static explicit operator Vector2(Vector2d v) { return new Vector2((float)v.x, (float)v.y); }
		public static explicit operator Vector2d(Vector2 v) { return new Vector2d(v.x, v.y); }

		public override bool Equals(object other) { return other is Vector2d && x.Equals(((Vector2d)other).x) && y.Equals(((Vector2d)other).y); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return "(" + x.ToString(CultureInfo.InvariantCulture) + ", " + y.ToString(CultureInfo.InvariantCulture) + ")"; }
	}
}
