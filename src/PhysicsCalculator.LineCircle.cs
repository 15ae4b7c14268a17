/*
 * Solves |point1 + t·d − center|² = r² in the XZ plane as a quadratic in t, keeping roots with t
 * in 0..1.
 */
using UnityEngine;
using System;

public partial class PhysicsCalculator{

	// 円 (中心 cx,cz) と線分 point1-point2 の XZ 平面上の交点. 戻り値は交点の数 (0,1,2).
	// 交点の y は線分上の位置から求める. 見つからない交点は Vector3d.zero.
	private int FindLineCircleIntersections(double cx, double cz, float radius, Vector3d point1, Vector3d point2, out Vector3d intersection1, out Vector3d intersection2)
	{
		intersection1 = Vector3d.zero;
		intersection2 = Vector3d.zero;
		Vector3d d = point2 - point1;
		double a = d.x * d.x + d.z * d.z;
		double b = 2 * (d.x * (point1.x - cx) + d.z * (point1.z - cz));
		double c = (point1.x - cx) * (point1.x - cx) + (point1.z - cz) * (point1.z - cz) - (double)radius * radius;
		double det = b * b - 4 * a * c;
		// A near-zero a means the segment has almost no XZ length; a negative discriminant means
		// the line misses.
		if(a <= 1e-7 || det < 0) {
			return 0;
		}
		double sq = Math.Sqrt(det);
		int count = 0;
		// A zero root gives one tangent point; otherwise roots come in rising t, so intersection1
		// is the one nearer point1.
		foreach(double t in (sq == 0) ? new double[]{ -b / (2 * a) } : new double[]{ (-b - sq) / (2 * a), (-b + sq) / (2 * a) }) {
			if(t < 0 || t > 1) {
				continue;
			}
			if(count == 0) {
				intersection1 = point1 + d * t;
			} else {
				intersection2 = point1 + d * t;
			}
			count++;
		}
		return count;
	}
}
