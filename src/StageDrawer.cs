/*
 * Registers itself in Container.StageDrawer and, only when draw is true at Start, outlines the
 * stage with a thin red line through its corner points; draw starts false.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageDrawer : MonoBehaviour {

    List<Vector3d> stagePointList;      // ステージの4つの角

    private LineRenderer lineRenderer;

    private bool draw = false;

	// Use this for initialization
	void Start () {

        if (draw) {
            stagePointList = StageRangeManager.GetInstance().GetStagePointList();

            lineRenderer = base.gameObject.AddComponent<LineRenderer>();
            lineRenderer.material.color = Color.red;
            lineRenderer.SetWidth(0.05f, 0.05f);

            // Five vertices close the outline by returning to the first corner, so the list must
            // hold at least four points.
            lineRenderer.SetVertexCount(5);

            lineRenderer.SetPosition(0, (Vector3)stagePointList[0]);
            lineRenderer.SetPosition(1, (Vector3)stagePointList[1]);
            lineRenderer.SetPosition(2, (Vector3)stagePointList[2]);
            lineRenderer.SetPosition(3, (Vector3)stagePointList[3]);
            lineRenderer.SetPosition(4, (Vector3)stagePointList[0]);
        }

        Container.StageDrawer = this;
	}
}
