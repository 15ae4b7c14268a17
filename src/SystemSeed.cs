/*
 * Loads the _System scene additively on Awake unless an object named _System exists, then destroys
 * itself on the first Update with no level loading.
 */
using UnityEngine;

public class SystemSeed : MonoBehaviour {
    public void Awake() {
        Log("SystemSeed.Awake() start.");
        if (GameObject.Find("_System") == null) {
          	Application.LoadLevelAdditive("_System");
        }
        Log("SystemSeed.Awake() end.");
    }
    public void Update() {
        if (Application.isLoadingLevel == false) {
            Log("SystemSeed: Destroy ...");
			Destroy(gameObject);
            Log("SystemSeed: Destroy done.");
        }
    }
    private void Log(string o) {
    }
}
