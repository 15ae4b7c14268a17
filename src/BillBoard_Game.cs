/*
 * Subclasses BillBoard; its GetMainCamera override returns the base implementation's camera.
 */
using UnityEngine;

public class BillBoard_Game : BillBoard
{
	public override Camera GetMainCamera()
	{
		return base.GetMainCamera();
	}

}
