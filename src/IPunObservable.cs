/*
 * Implemented by types that read or write state through a PhotonStream callback.
 */
using UnityEngine;

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
