/*
 * Owns a fixed pool of four warp points. Awake seeds a WarpPointMap and creates the pool hidden.
 * CreateWarpPoints takes a map cell for each point and shows it, and RemoveWarpPoints hides them
 * and gives the cells back. Each point's ID equals its index in warpList, which lets a touched
 * point's ID map back to its object and a random other point be picked as the jump target.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarpPointManager : MonoBehaviour
{
    public bool IsActive { get; private set; }

    private int remainTurns = 0;

    private List<GameObject> warpList = new List<GameObject>();
    private int maxWarpPoints = 4;
    private WarpPointMap map = new WarpPointMap();

    void Awake()
    {
        // The seed is the current tick count cast to int, so it differs between runs.
        this.map.Init((int)System.DateTime.Now.Ticks);
        this.InitWarpPoints();
    }

    // オブジェクトのインスタンスを作る
    public void InitWarpPoints()
    {
        // If the WarpPoint resource is missing the pool stays empty, so touches find nothing and
        // creation places nothing.
        var obj = Resources.Load("WarpPoint");
        if (obj == null)
        {
            Debug.Log("WarpPoint is not found!");
            return;
        }

        for (var i = 0; i < this.maxWarpPoints; ++i)
        {
            var newObj = Object.Instantiate(obj) as GameObject;
            newObj.name = "WarpPoint" + i.ToString();
            Debug.Log(newObj.name);
            // Points go under this object's grandparent, so this object needs two levels of
            // parents.
            newObj.transform.SetParent(this.transform.parent.parent);
            var warpComonent = newObj.GetComponent<WarpPoint>();
            // Setting ID to the loop index keeps ID and list position in step, which
            // GetWarpPointById relies on.
            warpComonent.ID = i;
            warpComonent.PositionID = 0;
            newObj.SetActive(false);
            this.warpList.Add(newObj);
            this.IsActive = false;
        }
    }

    public void CreateWarpPoints()
    {
        foreach (var obj in this.warpList)
        {
            var warpComponent = obj.GetComponent<WarpPoint>();
            // The map position's y becomes world z, and world y is 0.
            warpComponent.PositionID = this.map.GetFreeCell(true);
            var position = this.map.GetPosition(warpComponent.PositionID);
            obj.transform.position = new Vector3(position.x, 0, position.y);
            obj.SetActive(true);
        }
        this.IsActive = true;
    }

    public void RemoveWarpPoints()
    {
        this.IsActive = false;
        foreach (var obj in this.warpList)
        {
            obj.SetActive(false);
            this.map.ReleaseCell(obj.GetComponent<WarpPoint>().PositionID);
        }
    }

    private WarpPoint GetWarpPointById(int id)
    {
        // Also catches the −1 returned when nothing is touched, so GetTouchedPoint then returns
        // null.
        if (id < 0 || id >= this.warpList.Count)
        {
            return null;
        }
        return this.warpList[id].GetComponent<WarpPoint>();
    }

    // 自分が通過済み以外のパス上座標に入っていた
    private int GetTouchedPointId(Vector3 charaPos)
    {
        foreach (var obj in this.warpList)
        {
            var warpComponent = obj.GetComponent<WarpPoint>();
            // The first point in list order that contains the position wins.
            if (warpComponent.IsInside(charaPos))
            {
                return warpComponent.ID;
            }
        }
        return -1;
    }

    public WarpPoint GetTouchedPoint(Vector3 charaPosition)
    {
        return this.GetWarpPointById(this.GetTouchedPointId(charaPosition));
    }

    // ジャンプ先の点を返す
    private int GetNextPointId(int currentId)
    {
        var next = -1;
        // Redraws until the result differs from currentId, so each of the other points is equally
        // likely. With only one point and currentId equal to its ID the loop never ends, so at
        // least two points are needed.
        do
        {
            next = Random.Range(0, this.warpList.Count);
        } while (next == currentId);
        return next;
    }

    public WarpPoint GetNextPoint(int currentId)
    {
        return this.GetWarpPointById(this.GetNextPointId(currentId));
    }
}
