/*
 * Singleton holding the stage as a 4 by 6.5 rectangle on XZ centred on the origin. Its corners are
 * stored as left-top, left-bottom, right-bottom and right-top, which PhysicsCalculator indexes to
 * build the stage edges.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageRangeManager
{
    private List<Vector3d> stageList;
    private double verticalLine = 6.5;
    private double horizontalLine = 4;

    private StageRangeManager()
    {

        // Corners come out as (-2,0,3.25), (-2,0,-3.25), (2,0,-3.25) and (2,0,3.25).
        stageList = new List<Vector3d>();
        // 左上
        Vector3d leftTop = new Vector3d(-(horizontalLine/2), 0, verticalLine/2);
        // 左下
        Vector3d leftBottom = new Vector3d(leftTop.x, 0, leftTop.z-verticalLine);

        // 右下
        Vector3d rightBottom = new Vector3d(leftBottom.x + horizontalLine, 0, leftBottom.z);
        // 右上
        Vector3d rightTop = new Vector3d(rightBottom.x, 0,rightBottom.z + verticalLine);


        stageList.Add(leftTop);
        stageList.Add(leftBottom);
        stageList.Add(rightBottom);
        stageList.Add(rightTop);
    }

    private static StageRangeManager instance = new StageRangeManager();


    public double VerticalLine
    {
        get { return verticalLine; }
    }

    public double HorizontalLine
    {
        get { return horizontalLine; }
    }

    public static StageRangeManager GetInstance()
    {
        return instance;
    }

    public List<Vector3d> GetStagePointList()
    {
        // Returns the stored list itself, so a caller's change moves the stage for every user.
        return stageList;
    }

    public static Vector3 ClampPosInStageRange(Vector3 position)
    {
        List<Vector3d> positions = instance.GetStagePointList();
        Vector3 result = new Vector3(0, 0, 0);
        // Corners 0 and 2 bound x to [-2, 2] and z to [-3.25, 3.25], and y becomes 0; (5,1,-4)
        // becomes (2,0,-3.25).
        result.x = Mathf.Clamp(position.x, (float)positions[0].x, (float)positions[2].x);
        result.y = 0;
        result.z = Mathf.Clamp(position.z, (float)positions[2].z, (float)positions[0].z);

        return result;
    }
}
