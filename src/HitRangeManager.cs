/*
 * Singleton that builds an enemy hit square, 1.13 by 1.13 on the XZ plane, centred on a given
 * position; PhysicsCalculator reads its corners by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class HitRangeManager
{
    private HitRangeManager(){
    }

    private static HitRangeManager instance =new HitRangeManager();

    public static HitRangeManager GetInstance(){
        return instance;
    }

    /// <summary>
    /// Corners come as left-top, left-bottom, right-bottom, right-top, with y forced to 0. A base
    /// of (0,y,0) gives (-0.565,0,0.565), (-0.565,0,-0.565), (0.565,0,-0.565) and (0.565,0,0.565).
    /// </summary>
    public List<Vector3d> MakeSquarePointList(Vector3d basePosition){
        Vector3d leftTop = new Vector3d(basePosition.x - horizontalLine/2, 0, basePosition.z + verticalLine/2);
        Vector3d leftBottom = new Vector3d(leftTop.x, 0, leftTop.z - verticalLine);

        Vector3d rightBottom = new Vector3d(leftBottom.x + horizontalLine, 0, leftBottom.z);
        Vector3d rightTop = new Vector3d(rightBottom.x, 0, rightBottom.z + verticalLine);
        
        List<Vector3d> resultList =new List<Vector3d>();
        resultList.Add(leftTop);
        resultList.Add(leftBottom);
        resultList.Add(rightBottom);
        resultList.Add(rightTop);

        return resultList;
    }

    private double verticalLine = 1.13;
    private double horizontalLine = 1.13;
}
