/*
 * Singleton of 2D geometry helpers that work on the XZ plane of Vector3d and ignore y. A ray from
 * a position along a forward vector is tested against the four edges of the stage rectangle or of
 * an enemy's hit square, and each crossing is tagged with the edge it hit. The nearest or farthest
 * crossing, passed with its edge to GetReflectionVector, gives the bounced direction.
 * Point-in-square, circle and segment-circle tests cover the other hit checks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class PhysicsCalculator{
    private PhysicsCalculator(){
     }

     private static PhysicsCalculator instance = new PhysicsCalculator();

     public static PhysicsCalculator GetInstance(){
         return instance;
     }
     
     /// <summary>
     /// The ray's length is GameConst.RayLength times the length of forward.
     /// </summary>
     public Vector3d GetRayEndPosition(Vector3d position,Vector3d forward){
        return position + forward*GameConst.RayLength;
     }

     /// <summary>
     /// Mirrors across a horizontal edge by flipping z, so (0.6,0,0.8) becomes (0.6,0,-0.8); y
     /// becomes 0.
     /// </summary>
     public Vector3d GetXReflectionVector(Vector3d vector){
        Vector3d result = new Vector3d(vector.x , 0,-vector.z);

        return result;
     }

     /// <summary>
     /// Mirrors across a vertical edge by flipping x, so (0.6,0,0.8) becomes (-0.6,0,0.8); y
     /// becomes 0.
     /// </summary>
     public Vector3d GetZReflectionVector(Vector3d vector){
        Vector3d result = new Vector3d(-vector.x , 0,vector.z);

        return result;
     }

     /// <summary>
     /// Up and Bottom edges run along x, so they flip z; Left and Right flip x.
     /// </summary>
     public Vector3d GetReflectionVector(IntersectionDirection direction, Vector3d forward){
        if(direction == IntersectionDirection.Up || direction == IntersectionDirection.Bottom){
            return GetXReflectionVector(forward);
        }else
        {
            return GetZReflectionVector(forward);
        }
     }

     /// <summary>
     /// With StageRangeManager's corner order, Up runs rightTop to leftTop, Left runs leftTop to
     /// leftBottom, Bottom runs leftBottom to rightBottom, and Right runs rightBottom to rightTop.
     /// Results keep that order and hold at most four entries.
     /// </summary>
     public List<IntersectionBean> GetStageIntersectionList(Vector3d start ,Vector3d end){
        var stageList = StageRangeManager.GetInstance().GetStagePointList();
        var up = GetIntersection(start, end,stageList[3],stageList[0]);
        var left = GetIntersection(start, end,stageList[0],stageList[1]);
        var bottom = GetIntersection(start, end,stageList[1],stageList[2]);
        var right = GetIntersection(start, end,stageList[2],stageList[3]);

        List<IntersectionBean> ret =new List<IntersectionBean>();
        // Vector3d.zero doubles as the no-crossing value, so a crossing exactly at the origin is
        // also left out.
        if(!up.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(up, IntersectionDirection.Up));
        }
        if(!left.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(left, IntersectionDirection.Left));
        }
        if(!bottom.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(bottom, IntersectionDirection.Bottom));
        }
        if(!right.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(right, IntersectionDirection.Right));
        }

        return ret;
     }

    /// <summary>
    /// Runs the same edge tests against the square that HitRangeManager builds around position.
    /// </summary>
    public List<IntersectionBean> GetEnemyIntersectionList(Vector3d start ,Vector3d end, Vector3d position){
        var stageList = HitRangeManager.GetInstance().MakeSquarePointList(position);
        var up = GetIntersection(start, end,stageList[3],stageList[0]);
        var left = GetIntersection(start, end,stageList[0],stageList[1]);
        var bottom = GetIntersection(start, end,stageList[1],stageList[2]);
        var right = GetIntersection(start, end,stageList[2],stageList[3]);

        List<IntersectionBean> ret =new List<IntersectionBean>();
        if(!up.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(up, IntersectionDirection.Up));
        }
        if(!left.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(left, IntersectionDirection.Left));
        }
        if(!bottom.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(bottom, IntersectionDirection.Bottom));
        }
        if(!right.Equals(Vector3d.zero))
        {
            ret.Add(new IntersectionBean(right, IntersectionDirection.Right));
        }

        return ret;
     }

     // 現在座標から遠い方の交点
     public Vector3d GetFarthestIntersection(Vector3d position,List<Vector3d> intersectionList,ref int index){
         var range = Double.MinValue;
         Vector3d ret = Vector3d.zero;

         for (int i = 0; i < intersectionList.Count; i++) {
            var inter = intersectionList[i];
            var distance = Vector3d.Distance(position , inter);
            if(range < distance){
                range = distance;
                index = i;
                ret = inter;
            }
         }

         return ret;
     }

    /// <summary>
    /// Takes the bean's points, reuses the index overload and returns the bean at that index; an
    /// empty list returns null.
    /// </summary>
    public IntersectionBean GetFarthestIntersection(Vector3d position, List<IntersectionBean> intersectionList)
    {
        var vectorList = new List<Vector3d>(intersectionList.Count);
        foreach (var item in intersectionList)
        {
            vectorList.Add(item.Intersection);
        }

        var index = 0;
        // An empty list returns null.
        if (intersectionList.Count == 0)
        {
            return null;
        }
        GetFarthestIntersection(position , vectorList,ref index);
        return intersectionList[index];
    }

     // 現在座標から近い方の交点
     public Vector3d GetShortestIntersection(Vector3d position,List<Vector3d> intersectionList,ref int index){
         var range = Double.MaxValue;
         Vector3d ret = Vector3d.zero;

         for (int i = 0; i < intersectionList.Count; i++) {
            var inter = intersectionList[i];
            var distance = Vector3d.Distance(position , inter);
            if(range > distance){
                range = distance;
                index = i;
                ret = inter;
            }
         }

         return ret;
     }

    /// <summary>
    /// A null or empty list returns null; otherwise returns the bean whose point is nearest
    /// position.
    /// </summary>
    public IntersectionBean GetShortestIntersection(Vector3d position, List<IntersectionBean> intersectionList)
    {
        if (intersectionList == null || intersectionList.Count == 0)
        {
            return null;
        }
        var vectorList = new List<Vector3d>(intersectionList.Count);
        foreach (var item in intersectionList)
        {
            vectorList.Add(item.Intersection);
        }

        var index = 0;
        GetShortestIntersection(position, vectorList, ref index);
        return intersectionList[index];
    }

    /// <summary>
    /// Same as the overload above, reading each point through the nested IntersectionBean.
    /// </summary>
    public TemporaryIntersectionBean GetShortestIntersection(Vector3d position, List<TemporaryIntersectionBean> intersectionList)
    {
        if (intersectionList == null || intersectionList.Count == 0)
        {
            return null;
        }
        var vectorList = new List<Vector3d>(intersectionList.Count);
        foreach (var item in intersectionList)
        {
            vectorList.Add(item.IntersectionBean.Intersection);
        }

        var index = 0;
        GetShortestIntersection(position, vectorList, ref index);
        return intersectionList[index];
    }

     // 線分と円の交差
     public bool IsCircleCorss(Vector3d start, Vector3d end,Vector3d circle,double radius){
        Vector3d vector1 = new Vector3d(end.x - start.x , 0 , end.z - start.z);
        Vector3d vector2 = new Vector3d(circle.x - start.x , 0 , circle.z - start.z);

        double vectorDot = Dot(vector1 , vector2);

        // 線分の始点側から近い
        if(vectorDot < 0){
            double distance = Vector3d.Distance(start ,circle);
            return distance < radius ? true : false;
        }

        double vector1Dot = Dot(vector1 , vector1);
        // 終点側から近い
        if(vectorDot > vector1Dot){
            double distance = Vector3d.Distance(end , circle);
            var p2 = Mathd.Pow(distance ,2);
            if(p2 < Mathd.Pow(radius ,2)){
               return true;
            }else{
                return false;
            }
        }
        
        var vector2Dot = Dot(vector2 , vector2);

        // Example: start (0,0), end (4,0) and centre (2,1) give dot 8, |v1|² 16 and |v2|² 5, so 5
        // − 4 = 1, a hit for any radius above 1.
        if(vector2Dot - (vectorDot/vector1Dot) * vectorDot < Mathd.Pow(radius ,2)){
            return true;
        }

        return false;
     }

     // ベクトルの内積
     public double Dot(Vector3d vec1, Vector3d vec2){
        return vec1.x*vec2.x + vec1.z*vec2.z;
     }
     

     /// <summary>
     /// Returns the point where segments a–b and c–d cross, or Vector3d.zero when they do not.
     /// IsCross first rejects touching, collinear and non-overlapping segments. dc is the 2D cross
     /// product of the two directions and is zero for parallel lines. u1 is the fraction along a–b:
     /// a (0,0), b (2,2), c (0,2) and d (2,0) give dc 8, u1 0.5 and the point (1,0,1).
     /// </summary>
     public Vector3d GetIntersection(Vector3d a, Vector3d b, Vector3d c, Vector3d d)
	{
		if (!IsCross(a, b, c, d))
		{
            // 交点はなし
			return Vector3d.zero;
		}

		double a1 = b.x - a.x;
		double a2 = b.z - a.z;
		double a3 = d.x - c.x;
		double a4 = d.z - c.z;
		double dc = a3 * a2 - a1 * a4;

        if (dc == 0)
        {
            // 交点なし
            return Vector3d.zero;
        }
        
		double a5 = c.x - a.x;
		double a6 = c.z - a.z;
		double u1 = (a3 * a6 - a4 * a5) / dc;

		return new Vector3d(a.x + a1 * u1, 0, a.z + a2 * u1);
	}


     /// <summary>
     /// Each segment's endpoints must lie strictly on opposite sides of the other segment's line; a
     /// zero product, where an endpoint lies on the line, counts as no crossing.
     /// </summary>
     public bool IsCross(Vector3d a, Vector3d b, Vector3d c, Vector3d d)
	{
		double lineCheck1 = LineCheck(a, b, c);
		double lineCheck2 = LineCheck(a, b, d);
		double lineCheck3 = LineCheck(c, d, a);
		double lineCheck4 = LineCheck(c, d, b);

		if (lineCheck1 * lineCheck2 < 0 && lineCheck3 * lineCheck4 < 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Signed offset of c from the line through a and b: (slope·c.x + intercept) − c.z for a sloped
	/// line, and c.x − a.x for a vertical one. Only the sign matters, and it is compared only with
	/// another call for the same line. Example: a (0,0), b (2,2) and c (0,2) give −2.
	/// </summary>
	private double LineCheck(Vector3d a, Vector3d b, Vector3d c)
	{
        if (a.x == b.x)
        {
            return c.x - a.x;
        }
        else
        {
            return (((b.z - a.z) / (b.x - a.x)) * c.x + (a.z - ((b.z - a.z) / (b.x - a.x)) * a.x)) - c.z;
        }
	}

    /// <summary>
    /// Point-in-convex-polygon test in which v is twice the signed area of p, s1 and s2, and the
    /// last edge wraps back to the first point. A negative v on any edge means outside; zero counts
    /// as inside, so points on an edge hit. With HitRangeManager's corner order and corners at ±1,
    /// p at the origin gives v = 2 on the first edge. An empty list returns true.
    /// </summary>
    public bool InHitRange(List<Vector3d> vectors,Vector3d p){
        for (int i = 0, len = vectors.Count; i < len; i++) {
            Vector3d s1 = vectors[i];
            int op;
            if(i + 1 < len){
                op = i + 1;
            }else{
                op = 0;
            }
            Vector3d s2 = vectors[op];
            double v = 0;

            v = p.x * (s1.z - s2.z) + s1.x * (s2.z - p.z) + s2.x * (p.z - s1.z);
        
            if (v < 0) {
                return false;
            }
        }
        
        return true;
     }

     /// <summary>
     /// Exact equality on x or on z with any listed point is enough; an empty list gives false.
     /// </summary>
     public bool IsOnLine(Vector3d position,List<Vector3d> list){
        foreach (var item in list) {
            if(item.x == position.x || item.z == position.z){
                return true;
            }
        }

        return false;
     }

    /// <summary>
    /// Inclusive, so a point exactly radius away counts as inside.
    /// </summary>
    public bool InHitCircle(Vector3d position,Vector3d circle,double radius){
        var x = Mathd.Pow(circle.x-position.x,2);
        var z = Mathd.Pow(circle.z-position.z,2);

        var result = x+z;
        var p2 = Mathd.Pow(radius,2);

        return result<=p2;
    }


    /// <summary>
    /// 敵<->敵の当たり判定
    /// </summary>
    /// <returns><c>true</c>, if hit fellow circle was ined, <c>false</c> otherwise.</returns>
    /// <param name="circle1">Circle1.</param>
    /// <param name="radius1">Radius1.</param>
    /// <param name="circle2">Circle2.</param>
    /// <param name="radius2">Radius2.</param>
    public bool InHitFellowCircle(Vector3d circle1,double radius1,Vector3d circle2,double radius2){
        var x = circle1.x - circle2.x;
        var z = circle1.z - circle2.z;
        // Compares the squared distance strictly with the squared sum of radii: centres 3 apart
        // with radii 1 and 2 give 9 < 9, which is not a hit.
        return ((x * x) + (z * z) < (radius1 + radius2 ) * (radius1 + radius2));
    }

    /// <summary>
    /// Keeps x, cuts z to a third, drops y and normalizes: (0.6,0,0.8) becomes (0.6,0,0.267) and
    /// then about (0.914,0,0.406).
    /// </summary>
    public Vector3d GetFriendlyFireReflection(Vector3d forward){
		var f = forward / 3;
		f = new Vector3d(f.x * 3, 0, f.z);

		return f.normalized;
    }

	/// <summary>
	/// Integer Range(1,101) yields 1 to 100. 1–40 give 0 (40%), 41–55 give 0.4 and 56–70 give −0.4
	/// (15% each), 71–80 give 0.6 and 81–90 give −0.6 (10% each), and 91–95 give 0.8 and 96–100
	/// give −0.8 (5% each).
	/// </summary>
	private double GetRandomForward() {
		int random = UnityEngine.Random.Range(1,101);// 1 ～ 100まで

		if(random >= 41 && random <= 55 ){
			return 0.4;
		}

		if(random >= 56 && random <= 70 ){
			return -0.4;
		}

		if(random >= 71 && random <= 80 ){
			return 0.6;
		}

		if(random >= 81 && random <= 90 ){
			return -0.6;
		}

		if(random >= 91 && random <= 95 ){
			return 0.8;
		}

		if(random >= 96 && random <= 100 ){
			return -0.8;
		}

		return 0;
	}

	// 円と線分の交点
	public Vector3d ClosestIntersection(Vector3d circlePosition,float radius,Vector3d lineStart,Vector3d lineEnd) {
		Vector3d i1, i2;
		int result = FindLineCircleIntersections(circlePosition.x, circlePosition.z, radius, lineStart, lineEnd, out i1, out  i2);

		if(result == 1)
		{
			return i1;
		}
		else if(result == 2)
		{
			double d1 = Vector3d.Distance(i1 , lineStart);
			double d2 = Vector3d.Distance(i2 , lineStart);
			if(d1 < d2)
			{
				return i1;
			}
			else
			{
				return i2;
			}
		}else{
			return Vector3d.zero;
		}
	}


}
