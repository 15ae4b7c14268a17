// Stand-in for Photon Unity Networking: PhotonView, the component whose [RPC] methods the players of a room call on each other's copy of the same view.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	/// <summary>Which view an RPC is for: the same object on each client has the same number (0 unless the scene sets one).</summary>
	public int viewID;

	/// <summary>All runs the method here at once and on every other player; Others only on the others.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target == PhotonTargets.All, 0, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null) return;
		if (targetPlayer.isLocal) PhotonNetwork.SendRpc(this, methodName, true, -1, parameters);
		else PhotonNetwork.SendRpc(this, methodName, false, targetPlayer.ID, parameters);
	}
}
