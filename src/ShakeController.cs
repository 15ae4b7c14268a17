/*
 * Jiggles this object sideways for a fixed number of frames and then puts it back. StartShake or
 * StartLongShake saves the resting x, switches to Shake and starts a coroutine that counts frames.
 * While the state is Shake, Update adds a sine offset to x every frame and pins y to 0. When the
 * count runs out, the coroutine returns to Idle and snaps the position back. If a shake is
 * requested again during a shake, the pending stop coroutine is cancelled by name and a fresh
 * count begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShakeController : MonoBehaviour {

    public enum ShakeState {
        Idle,           // 待機
        Shake,          // 揺れ
    }

    public class ShakeStatus {
        private ShakeState state;
        public ShakeStatus() {
            state = ShakeState.Idle;
        }

        public void ChangeStatus(ShakeState state) {
            this.state = state;
        }

        public ShakeState GetCurrentStatus() {
            return state;
        }
    }

    private ShakeStatus status;

    /// <summary>
    /// Phase of the sine wave. It is never reset, so each new shake picks up at the phase where the
    /// last one stopped.
    /// </summary>
    private double x = 0f;      // 変位
    private double y = 0f;      // 出力

    private double aerialScale = 0.05;		// 振幅
    private double aerialSpan = 0.1;		// 周期

    private int longShakeFrame = 7;
    private float tempX;

	// Use this for initialization
	void Start () {
        status = new ShakeStatus();
	}

	void Update () {
        ShakeState currentState = status.GetCurrentStatus();

        switch (currentState) {
            case ShakeState.Idle:
                break;
            case ShakeState.Shake:
                // Each frame the phase grows by 0.295309742 / 0.1 = 2.95309742 and is then wrapped
                // below 6.283186. The offset is sin(phase) * 0.05, so it stays within ±0.05.
                this.x += (0.295309742) / aerialSpan;
                this.x = x % 6.283186;
                this.y = Mathd.Sin(x) * aerialScale;
                // The offset is added to the current x, not to a fixed base, so offsets pile up
                // from frame to frame. y is forced to 0.
                transform.position = new Vector3(transform.position.x + (float)y, 0f, transform.position.z);
                break;
        }
	}

    /// <summary>
    /// yield return 0 resumes on the next frame, so the shake ends 7 frames after it starts.
    /// </summary>
    private IEnumerator StopShakeProc() {
        int count = 0;
        while (true) {
            if (count >= 7) {
                break;
            }
            yield return 0;
            count++;
        }

        status.ChangeStatus(ShakeState.Idle);
        gameObject.transform.position = (Vector3)MonsterModelManager.GetInstance().GetEnemyBean(gameObject.name).Position;
    }

    /// <summary>
    /// longShakeFrame is read again on every pass, so calling SetLongShakeFrame mid-shake changes
    /// the running count. With 0 or less, the loop exits before the first yield and the shake ends
    /// inside the StartCoroutine call.
    /// </summary>
    private IEnumerator StopLongShakeProc() {
        int count = 0;
        while (true) {
            if (count >= longShakeFrame) {
                break;
            }
            yield return 0;
            count++;
        }

        status.ChangeStatus(ShakeState.Idle);
        // Long shake restores to the x saved when a shake last started from rest, not to the enemy
        // record.
        transform.position = new Vector3(tempX, 0f, transform.position.z);
    }

    private void StartShake() {
        // Saved only from rest so a long shake returns to the undisplaced position.
        if (status.GetCurrentStatus() == ShakeState.Idle) {
            tempX = transform.position.x;
        }

        // The stop coroutine is started by string name, which lets StopCoroutine(string) cancel
        // it, so a repeat shake gets a full new 7-frame count.
        if (status.GetCurrentStatus() == ShakeState.Shake) {
            StopCoroutine("StopShakeProc");
            status.ChangeStatus(ShakeState.Idle);
        }

        status.ChangeStatus(ShakeState.Shake);
        StartCoroutine("StopShakeProc");
    }

    public void SetLongShakeFrame(int frame) {
        this.longShakeFrame = frame;
    }

    private void StartLongShake() {
        if (status.GetCurrentStatus() == ShakeState.Idle) {
            tempX = transform.position.x;
        }

        if (status.GetCurrentStatus() == ShakeState.Shake) {
            StopCoroutine("StopLongShakeProc");
            status.ChangeStatus(ShakeState.Idle);
        }

        status.ChangeStatus(ShakeState.Shake);
        StartCoroutine("StopLongShakeProc");
    }
}
