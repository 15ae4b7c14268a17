/*
 * Loads the _Network scene additively if no _Network object exists, then destroys itself once no
 * level is loading.
 */
using UnityEngine;


public class NetworkSeed : MonoBehaviour {

  public void Awake() {

    if (GameObject.Find("_Network") == null)
    {
      Application.LoadLevelAdditive("_Network");
    }

  }

  public void Update() {
    if (!Application.isLoadingLevel) {
      Destroy(this.gameObject);
    }
  }
}
