using UnityEngine;

public class AttachBillBoardY : MonoBehaviour {

	// Use this for initialization
	void Start () {
		AttachScript.Attach (gameObject , "BillBoard_Game" , "_Bill_" , "BillBoardY_Game" , "_BillY_");
	}
}
