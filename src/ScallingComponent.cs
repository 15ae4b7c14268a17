/*
 * Plays a one-shot pulse on the object's x and y scale. Each frame adds 1 up to 6, then subtracts
 * 1 back down to 1, and then the component disables itself. OnEnable resets the state, so
 * re-enabling replays the pulse. It counts frames, not seconds, so a pulse takes ten frames:
 * 2,3,4,5,6,5,4,3,2,1.
 */
using UnityEngine;

public class ScallingComponent : MonoBehaviour
{
    const float MAX_SCALE = 6.0f;

    const float INITIAL_SCALE = 1.0f;

    const float SCALLING_FACTOR = 1.0f;

    bool scallingDone = false;

    bool incrementPhase = true;

    float x = INITIAL_SCALE , y = INITIAL_SCALE;

    void Update() {
        if (scallingDone == false)
        {
            if (incrementPhase)
            {
                x = x + SCALLING_FACTOR;
                y = y + SCALLING_FACTOR;

                // Exact equality holds because steps of 1 from 1 are exact in float.
                if (x == MAX_SCALE)
                {
                    incrementPhase = false;
                }
            }
            else
            {
                x = x - SCALLING_FACTOR;
                y = y - SCALLING_FACTOR;

                if (x == INITIAL_SCALE)
                {
                    scallingDone = true;
                }
            }

            this.gameObject.transform.localScale = new Vector3(x, y, INITIAL_SCALE);

            if (scallingDone)
            {
                this.enabled = false;
            }
        }
	}

    void OnEnable()
    {
        x = INITIAL_SCALE; y = INITIAL_SCALE;
        this.enabled = true;
        scallingDone = false;
        incrementPhase = true;
    }
}
