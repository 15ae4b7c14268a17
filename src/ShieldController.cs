/*
 * Moves a shield object through a drop-in, a short wobble, damage handling and a lift-out. Update
 * reads the state held in ShieldStatus every frame. ShowInMove lowers the shield until y reaches
 * 0, then wobbles it and, after 0.35 s, tells each player body to avoid it. ShowOutMove raises the
 * shield until y reaches 10, then it goes Idle pinned at y = 10. Damage subtracts from the hit
 * points in the ShieldData given by SetParameter. At 0 or below it destroys the shield; at half
 * health it requests a model change; otherwise it restarts the wobble.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShieldController : MonoBehaviour {

    public enum ShieldState {
        Idle,           // 待機
        ShowInMove,     // 出現移動中
        ShowInEnd,      // 出現完了
        ShowOutMove,    // 消失移動中
        ShowOutEnd,     // 消失完了
        Shake,          // 揺らぎ
    }

    public class ShieldStatus {
        private ShieldState state;
        public ShieldStatus() {
            state = ShieldState.Idle;
        }

        public void ChangeStatus(ShieldState state) {
            this.state = state;
        }

        public ShieldState GetCurrentStatus() {
            return state;
        }
    }

    private ShieldStatus status;
    private ShieldData myParameter;
    private bool isChangedModel;

    private double x = 0f;      // 変位
    private double y = 0f;      // 出力

    private double aerialScale = 0.05;		// 振幅
    private double aerialSpan = 0.1;		// 周期

	void Awake () {
        status = new ShieldStatus();
	}

    void Start() {
    }

	// Update is called once per frame
	void Update () {

        ShieldState currentState = status.GetCurrentStatus();

        switch (currentState) {
            case ShieldState.Idle:
                break;
            case ShieldState.ShowInMove:
                // Vector3d.down * 20 * 0.05 moves the shield 1 unit per frame. The y <= 0 check
                // stops the descent on the first frame at or below the ground, and
                // ShakeEffectAndAvoid later snaps y back to exactly 0.
                Vector3d v = new Vector3d(transform.position) + Vector3d.down * 20d * 0.05;
                transform.position = (Vector3)v;
                if (transform.position.y <= 0f) {
                    status.ChangeStatus(ShieldState.Shake);
                    StartCoroutine(ShakeEffectAndAvoid());
                }
                break;
            case ShieldState.ShowInEnd:
                break;
            case ShieldState.ShowOutMove:
                Vector3d up = new Vector3d(transform.position) + Vector3d.up * 20d * 0.05;
                transform.position = (Vector3)up;
                // The rise is 1 unit per frame, the same as the descent, and it stops on the first
                // frame at or above 10.
                if (transform.position.y >= 10f) {
                    status.ChangeStatus(ShieldState.ShowOutEnd);
                }
                break;
            // ShowOutEnd lasts a single frame. It returns to Idle and clamps y to 10, which
            // removes any overshoot from the last step up.
            case ShieldState.ShowOutEnd:
                status.ChangeStatus(ShieldState.Idle);
                transform.position = new Vector3(transform.position.x, 10f,
                    transform.position.z);
                break;
            case ShieldState.Shake:
                // The phase grows by 0.21991151 / 0.1 = 2.1991151 per frame and is wrapped below
                // 6.283186. y is set outright to sin(phase) * 0.05, so the shield bobs within
                // ±0.05 of the ground.
                x += (0.21991151) / aerialSpan;
                x = x % 6.283186;
                y = Mathd.Sin(x) * aerialScale;
                transform.position = new Vector3(transform.position.x, (float)y, transform.position.z);
                break;
        }

	}

    /// <summary>
    /// Only the drop-in starts this coroutine. After 0.35 s it ends the wobble, grounds the shield
    /// and sends AvoidShield to the Body of every player model in the list.
    /// </summary>
    private IEnumerator ShakeEffectAndAvoid() {
        yield return new WaitForSeconds(0.35f);
        status.ChangeStatus(ShieldState.Idle);
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);

        List<CharacterModelBean> playerList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in playerList) {
            bean.Body.SendMessage("AvoidShield");
        }
    }

    private IEnumerator ShakeEffect() {
        yield return new WaitForSeconds(0.35f);
        status.ChangeStatus(ShieldState.Idle);
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
    }

    private void Damage(int damage) {
        BattleAudioManager.Play(BattleAudioManager.BattleSE.ShieldDamage);
        // The attacker's data comes from the network turn manager, the local multiplayer one or
        // the single-player one, checked in that order. Every AbilityIds entry equal to 3
        // multiplies the damage by 100, and an AbilityId of 3 multiplies it once more, so the
        // factors compound. For example, damage 5 with AbilityIds {3} and AbilityId 3 becomes 5 *
        // 100 * 100 = 50000.
        BasicCharacterData data = null;
        if (Toolbox.PhotonConnector.IsMultiplay) {
            data = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
            if (data.AbilityIds != null) {
                foreach (int i in data.AbilityIds) {
                    if (i == 3) {
                        damage *= 100;
                    }
                }
            }

            if (data.AbilityId == 3) {
                damage *= 100;
            }

        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            data = MultiTurnManager.GetInstance().GetAttackPlayerData();
            if (data.AbilityIds != null) {
                foreach (int i in data.AbilityIds) {
                    if (i == 3) {
                        damage *= 100;
                    }
                }
            }

            if (data.AbilityId == 3) {
                damage *= 100;
            }
        } else {
            data = TurnManager.GetInstance().GetAttackPlayerData();
            if (data.AbilityIds != null) {
                foreach (int i in data.AbilityIds) {
                    if (i == 3) {
                        damage *= 100;
                    }
                }
            }

            if (data.AbilityId == 3) {
                damage *= 100;
            }
        }

        myParameter.CurrentHp -= damage;

        // At 0 HP or below the shield is unregistered, recorded as broken in either multiplayer
        // mode and destroyed. The method then returns before any model change or wobble.
        if (myParameter.CurrentHp <= 0) {
            ShieldManager.GetInstance().Remove(gameObject.name);
            if (Toolbox.PhotonConnector.IsMultiplay) {
                MultiPlayManager.GetInstance().AddBrokenShield(this.gameObject.name, this.transform.position, this.transform.eulerAngles);
            } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                MultiPlayManager.GetInstance().AddBrokenShield(this.gameObject.name, this.transform.position, this.transform.eulerAngles);
            }
            Destroy(this.gameObject);
            return;
        }

        // MaxHp / 2 uses integer division, so MaxHp 7 gives 3. The model change is requested on
        // every surviving hit at or below that mark until SetChangeModelFlag(true) sets
        // isChangedModel.
        if (!isChangedModel) {
            if (myParameter.CurrentHp <= (myParameter.MaxHp / 2)) {
                ShieldManager.GetInstance().ChangeModel(gameObject.name);
            }
        }
        DoShake();
    }

    /// <summary>
    /// MountDamage and DamageWithoutEffect both go through Damage, so both play the damage sound
    /// and wobble the shield.
    /// </summary>
    private void MountDamage(SendDamageBean damageBean) {
        Damage(damageBean.Damage);
    }

    private void DamageWithoutEffect(SendDamageBean damageBean) {
        Damage(damageBean.Damage);
    }

    private void ChangeStateToMountWait() {
        // 未定
    }

    private void ChangeStateToMountReversal() {
        // 未定
    }

    /// <summary>
    /// ShakeEffect is started by string name so that StopCoroutine("ShakeEffect") can cancel the
    /// pending end. A hit during a wobble therefore restarts the 0.35 s timer.
    /// </summary>
    private void DoShake() {
        if (status.GetCurrentStatus() == ShieldState.Shake) {
            StopCoroutine("ShakeEffect");
            StartCoroutine("ShakeEffect");
        } else {
            status.ChangeStatus(ShieldState.Shake);
            StartCoroutine("ShakeEffect");
        }
    }

    private void StartShake() {
        status.ChangeStatus(ShieldState.Shake);
        StartCoroutine("ShakeEffect");
    }

    private void StartShowIn() {
        status.ChangeStatus(ShieldState.ShowInMove);
    }

    private void StartShowOut() {
        status.ChangeStatus(ShieldState.ShowOutMove);
    }

    /// <summary>
    /// Damage and GetCurrentHp both read myParameter, so this must be called before either of them.
    /// </summary>
    public void SetParameter(ShieldData data) {
        myParameter = data;
    }

    public int GetCurrentHp() {
        return myParameter.CurrentHp;
    }

    public void SetChangeModelFlag(bool flag) {
        this.isChangedModel = flag;
    }
}
