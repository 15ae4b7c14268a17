/*
 * Subclasses BillBoardY; its GetMainCamera override returns the base implementation's camera.
 */
using UnityEngine;

public class BillBoardY_Game : BillBoardY
{
	public override Camera GetMainCamera()
	{
		return base.GetMainCamera();
	}

}
