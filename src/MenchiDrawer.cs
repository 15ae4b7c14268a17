/*
 * Shows a staring duel between the attacking player and an enemy. It puts an eye effect on each, a
 * beam from each eye toward the other and two effects at the midpoint, plus a separate laser.
 * Start registers the drawer in Container.MenchiDrawer. Init lazily creates or reactivates the
 * objects. ShowMenchi picks the attacker for the current connection mode, and ShowMenchiInit lays
 * out and sizes the effects. ShowLaser attaches the laser to the player or the enemy, and the hide
 * methods deactivate the objects.
 */
using UnityEngine;

public class MenchiDrawer : MonoBehaviour {
    private Vector3 endPosition;
    private LineRenderer menchiRay;
    private GameObject myEye;
    private GameObject eneEye;
    private GameObject myBeam;
    private GameObject eneBeam;
    private GameObject centerEff1;
    private GameObject centerEff2;

    private GameObject laser;

	// Use this for initialization
	void Start () {
        Container.MenchiDrawer = this;
	}

    /// <summary>
    /// On first use, each object is created and parented under the battle screen; afterwards it is
    /// reactivated if hidden. The laser is created inactive and never reactivated here, because
    /// ShowLaser turns it on.
    /// </summary>
    private void Init() {
        if (myEye == null) {
            myEye = Toolbox.ObjectManager.CreateObject("e0130") as GameObject;
            myEye.transform.parent = Container.ScreenBattle.transform;
        } else if(!myEye.activeSelf) {
            myEye.SetActive(true);
        }

        if (eneEye == null) {
            eneEye = Toolbox.ObjectManager.CreateObject("e0130") as GameObject;
            eneEye.transform.parent = Container.ScreenBattle.transform;
        } else if (!eneEye.activeSelf) {
            eneEye.SetActive(true);
        }

        if (myBeam == null) {
            myBeam = Toolbox.ObjectManager.CreateObject("e0131a") as GameObject;
            myBeam.transform.parent = Container.ScreenBattle.transform;
        } else if (!myBeam.activeSelf) {
            myBeam.SetActive(true);
        }

        if (eneBeam == null) {
            eneBeam = Toolbox.ObjectManager.CreateObject("e0131b") as GameObject;
            eneBeam.transform.parent = Container.ScreenBattle.transform;
        } else if (!eneBeam.activeSelf) {
            eneBeam.SetActive(true);
        }

        if (centerEff1 == null) {
            centerEff1 = Toolbox.ObjectManager.CreateObject("e0132") as GameObject;
            centerEff1.transform.parent = Container.ScreenBattle.transform;
        } else if (!centerEff1.activeSelf) {
            centerEff1.SetActive(true);
        }

        if (centerEff2 == null) {
            centerEff2 = Toolbox.ObjectManager.CreateObject("e0133") as GameObject;
            centerEff2.transform.parent = Container.ScreenBattle.transform;
        } else if (!centerEff2.activeSelf) {
            centerEff2.SetActive(true);
        }

        if (laser == null) {
            laser = Toolbox.ObjectManager.CreateObject("e0134") as GameObject;
            laser.transform.parent = Container.ScreenBattle.transform;
            laser.SetActive(false);
        }
    }

    /// <summary>
    /// Null and already-inactive objects are skipped, so this can run before Init has created
    /// anything.
    /// </summary>
    private void SetInactiveMenchiObject(GameObject menchi) {
        if (menchi != null && menchi.activeSelf) {
            menchi.SetActive(false);
        }
    }

    private void ShowMenchi(MenchiBean bean) {
        // Photon play takes precedence over Bluetooth, and solo is the fallback.
        if (Toolbox.PhotonConnector.IsMultiplay) {
            ShowMenchiInit(bean, NetworkMultiTurnManager.GetInstance().GetAttackPlayer());
        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            ShowMenchiInit(bean, MultiTurnManager.GetInstance().GetAttackPlayer());
        } else {
            ShowMenchiInit(bean, TurnManager.GetInstance().GetAttackPlayer());
        }
    }

    private void ShowMenchiInit(MenchiBean bean, GameObject attack) {

        this.Init();

        // The eyes are reparented to the two characters, then the local offset (0, 0.46, 0.2) sets
        // their final place, so it follows each character's rotation and scale; it replaces the
        // world position set just before.
        myEye.transform.parent = attack.transform;
        eneEye.transform.parent = bean.Enemy.transform;
        myEye.transform.position = attack.transform.position;
        myEye.transform.localPosition = new Vector3(0.0f, 0.46f, 0.2f);
        eneEye.transform.position = bean.Enemy.transform.position;
        eneEye.transform.localPosition = new Vector3(0.0f, 0.46f, 0.2f);
        // The beams copy the eye positions only after the eyes are placed, and each beam and eye
        // turns toward the opposite eye.
        myBeam.transform.position = myEye.transform.position;
        myBeam.transform.LookAt(eneEye.transform);
        myEye.transform.LookAt(eneEye.transform);
        eneBeam.transform.position = eneEye.transform.position;
        eneBeam.transform.LookAt(myEye.transform);
        eneEye.transform.LookAt(myEye.transform);


        // Particle size follows each character's x scale: a scale of 1.5 gives 1.2. Every child of
        // an eye is expected to carry a ParticleSystem.
        float myEyeStartSize = attack.transform.localScale.x * 0.8f;
        float eneEyeStartSize = bean.Enemy.transform.localScale.x * 0.8f;

        foreach ( Transform child in myEye.transform) {
            ParticleSystem system = child.GetComponent<ParticleSystem>();
            system.startSize = myEyeStartSize;
        }

        foreach (Transform child in eneEye.transform) {
            ParticleSystem system = child.GetComponent<ParticleSystem>();
            system.startSize = eneEyeStartSize;
        }


        // The height is the midpoint of the two eye heights whichever is lower: 0.5 and 1.3 give
        // 0.5 + 0.4 = 0.9.
        float height = 0.0f;
        if (myEye.transform.position.y < eneEye.transform.position.y) {
            float sa = eneEye.transform.position.y - myEye.transform.position.y;
            height = myEye.transform.position.y + sa / 2.0f;
        } else {
            float sa = myEye.transform.position.y - eneEye.transform.position.y;
            height = eneEye.transform.position.y + sa / 2.0f;
        }

        Vector3 center = (myEye.transform.position + eneEye.transform.position) / 2;
        centerEff1.transform.position = new Vector3(center.x, height, center.z);
        centerEff2.transform.position = new Vector3(center.x, height, center.z);

        // Each angle lies between a character's facing, passed through this drawer's
        // TransformDirection, and the direction from its eye to the midpoint, in the range 0 to
        // 180 degrees.
        Vector3 playerDir = this.transform.TransformDirection(attack.transform.forward);
        Vector3 myPos = (centerEff1.transform.position - myEye.transform.position);
        Vector3 enemyDir = this.transform.TransformDirection(bean.Enemy.transform.forward);
        Vector3 enePos = (centerEff1.transform.position - eneEye.transform.position);

        float myAngle = Vector3.Angle(playerDir, myPos);
        float eneAngle = Vector3.Angle(enemyDir, enePos);

        // When the attacker is smaller on x, its beam tilts by 90 minus its angle and the enemy's
        // beam by 90 plus; an equal or larger scale swaps the signs. The y and z angles from
        // LookAt are kept.
        if (attack.transform.localScale.x < bean.Enemy.transform.localScale.x) {
            myBeam.transform.eulerAngles = new Vector3(
                (90.0f - myAngle),
                myBeam.transform.eulerAngles.y,
                myBeam.transform.eulerAngles.z
            );
            eneBeam.transform.eulerAngles = new Vector3(
                (90.0f + eneAngle),
                eneBeam.transform.eulerAngles.y,
                eneBeam.transform.eulerAngles.z
            );
        } else {
            myBeam.transform.eulerAngles = new Vector3(
                (90.0f + myAngle),
                myBeam.transform.eulerAngles.y,
                myBeam.transform.eulerAngles.z
            );
            eneBeam.transform.eulerAngles = new Vector3(
                (90.0f - eneAngle),
                eneBeam.transform.eulerAngles.y,
                eneBeam.transform.eulerAngles.z
            );
        }

        float distMy = Vector3.Distance(myEye.transform.position, center);
        float distEne = Vector3.Distance(eneEye.transform.position, center);

        // The width is twice the eye-to-midpoint distance capped at 2, and the length is 4.6 times
        // it: a distance of 0.6 gives width 1.2 and length 2.76, while 1.5 gives width 2.
        float w = (distMy * 2.0f) > 2.0f ? 2.0f : distMy * 2.0f;
        float wn = (distEne * 2.0f) > 2.0f ? 2.0f : distEne * 2.0f;

        myBeam.transform.localScale = new Vector3(
            w,
            distMy * 4.6f,
            1.0f
        );
        eneBeam.transform.localScale = new Vector3(
            wn,
            distEne * 4.6f,
            1.0f
        );

        // Rotate keeps those lengths but forces width 1.5 and replaces the tilt and LookAt with
        // fixed angles, turning the two beams opposite ways about z.
        if (bean.Rotate) {
            myBeam.transform.localScale = new Vector3(
                1.5f,
                distMy * 4.6f,
                1.0f
            );
            eneBeam.transform.localScale = new Vector3(
                1.5f,
                distEne * 4.6f,
                1.0f
            );
            Vector3 myVec = new Vector3(0.0f, 90.0f, -90.0f);
            Vector3 eneVec = new Vector3(0.0f, 90.0f, 90);
            myBeam.transform.eulerAngles = myVec;
            eneBeam.transform.eulerAngles = eneVec;
        }
    }
    
    /// <summary>
    /// Needs the laser that Init creates. When TankaManager reports success, it sits on the player,
    /// otherwise on the enemy, at the same local offset with no local rotation; the sound plays on
    /// every call.
    /// </summary>
    private void ShowLaser( MenchiDrawerBean bean) {
        if (!laser.activeSelf) {
            laser.SetActive(true);
        }
        if (TankaManager.GetInstance().IsSuccessTanka()) {
            laser.transform.parent = bean.Player.transform;
            laser.transform.localPosition = new Vector3(0.0f, 0.42f, 0.2f);
            laser.transform.localRotation = Quaternion.identity;
        } else {
            laser.transform.parent = bean.Enemy.transform;
            laser.transform.localPosition = new Vector3(0.0f, 0.42f, 0.2f);
            laser.transform.localRotation = Quaternion.identity;
        }
        BattleAudioManager.Play(BattleAudioManager.BattleSE.TankaAppear);
    }

    private void HideLaser() {
        if (laser.activeSelf) {
            laser.SetActive(false);
        }
    }

    /// <summary>
    /// The laser is left alone here; HideLaser handles it.
    /// </summary>
    private void HideMenchi() {
        SetInactiveMenchiObject(myEye);
        SetInactiveMenchiObject(eneEye);
        SetInactiveMenchiObject(myBeam);
        SetInactiveMenchiObject(eneBeam);
        SetInactiveMenchiObject(centerEff1);
        SetInactiveMenchiObject(centerEff2);
    }


}
