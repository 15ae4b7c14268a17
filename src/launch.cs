using UnityEngine;

public class launch : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Called once, on the first frame this component is active.
        Partytrack.start(1, "sample");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
