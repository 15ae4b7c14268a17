// Stand-in for the double-precision vector library: Vector3d, a double 3D vector with Vector3's semantics, used by the bounce physics.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3d
	{
		public const double kEpsilon = 1E-05;
		public double x, y, z;

		public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
		public Vector3d(double x, double y) { this.x = x; this.y = y; z = 0.0; }
		public Vector3d(Vector3 v) { x = v.x; y = v.y; z = v.z; }

		public double this[int index]
		{
			get { switch (index) { case 0: return x; case 1: return y; case 2: return z; default: throw new IndexOutOfRangeException("Invalid Vector3d index!"); } }
			set { switch (index) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException("Invalid Vector3d index!"); } }
		}

		public static Vector3d zero { get { return new Vector3d(0.0, 0.0, 0.0); } }
		public static Vector3d one { get { return new Vector3d(1.0, 1.0, 1.0); } }
		public static Vector3d up { get { return new Vector3d(0.0, 1.0, 0.0); } }
		public static Vector3d down { get { return new Vector3d(0.0, -1.0, 0.0); } }
		public static Vector3d left { get { return new Vector3d(-1.0, 0.0, 0.0); } }
		public static Vector3d right { get { return new Vector3d(1.0, 0.0, 0.0); } }
		public static Vector3d forward { get { return new Vector3d(0.0, 0.0, 1.0); } }
		public static Vector3d back { get { return new Vector3d(0.0, 0.0, -1.0); } }

		public void Set(double newX, double newY, double newZ) { x = newX; y = newY; z = newZ; }
		public double magnitude { get { return Math.Sqrt(x * x + y * y + z * z); } }
		public double sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3d normalized { get { return Normalize(this); } }

		public static Vector3d Normalize(Vector3d value)
		{
			double mag = value.magnitude;
			return mag > kEpsilon ? value / mag : zero;
		}
		public static double SqrMagnitude(Vector3d a) { return a.sqrMagnitude; }
		public static Vector3d Cross(Vector3d a, Vector3d b) { return new Vector3d(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static double Distance(Vector3d a, Vector3d b) { return (a - b).magnitude; }

		public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3d operator -(Vector3d a) { return new Vector3d(-a.x, -a.y, -a.z); }
		public static Vector3d operator *(Vector3d a, double d) { return new Vector3d(a.x * d, a.y * d, a.z * d); }
		public static Vector3d operator *(double d, Vector3d a) { return new Vector3d(a.x * d, a.y * d, a.z * d); }
		public static Vector3d operator /(Vector3d a, double d) { return new Vector3d(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3d a, Vector3d b) { return (a - b).sqrMagnitude < 9.99999943962493E-11; }
		public static bool operator !=(Vector3d a, Vector3d b) { return !(a == b); }

		// Callers mix the two freely, so both ways are implicit; the mixed operators keep a + b unambiguous (and in double).
		public static implicit operator Vector3(Vector3d v) { return new Vector3((float)v.x, (float)v.y, (float)v.z); }
		public static implicit operator Vector3d(Vector3 v) { return new Vector3d(v.x, v.y, v.z); }
		public static Vector3d operator +(Vector3d a, Vector3 b) { return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3d operator +(Vector3 a, Vector3d b) { return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3d operator -(Vector3d a, Vector3 b) { return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3d operator -(Vector3 a, Vector3d b) { return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static explicit operator Vector2d(Vector3d v) { return new Vector2d(v.x, v.y); }
		public static explicit operator Vector3d(Vector2d v) { return new Vector3d(v.x, v.y, 0.0); }

		public override bool Equals(object other) { return other is Vector3d && Equals((Vector3d)other); }
		public bool Equals(Vector3d o) { return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return "(" + x.ToString(CultureInfo.InvariantCulture) + ", " + y.ToString(CultureInfo.InvariantCulture) + ", " + z.ToString(CultureInfo.InvariantCulture) + ")"; }
	}
}
