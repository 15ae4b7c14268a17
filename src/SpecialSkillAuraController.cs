/*
 * Shows and hides a player's special-skill aura. The aura is a main effect attached to the player
 * plus up to five sub effects laid along a path that bounces off enemies. SetPlayer chooses the
 * player, the rarity row of the effect lists in Container, and the BounceController. Init resets
 * the sub-effect count to 1; each ShowAura call places that many sub effects and then raises the
 * count by one, up to 5. HideAura turns everything off at once and HideAuraMod does so after 0.5
 * s. Each numbered HideEffect coroutine hides one sub effect 0.7 s after it starts, and
 * StopHideEffect cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialSkillAuraController : MonoBehaviour {

    public class AuraStatus {
        private AuraState state;

        public AuraStatus() {
            state = AuraState.None;
        }

        public void ChangeStatus(AuraState state) {
            this.state = state;
        }

        public AuraState GetCurrentStatus() {
            return state;
        }
    }

    public enum AuraState {
        None,          // エフェクトを何も表示していない状態
        Show,          // メインエフェクトを表示した状態
        Divide,        // メインを表示した状態から反射地点でエフェクトを分割して再配置する状態
        Trail,         // 引き伸ばし挙動
    }

    /// <summary>
    /// Only HideAura writes this state, and it sets None.
    /// </summary>
    private AuraStatus aura;
	private GameObject player;
    private int count = 0;
    private int index = 0;
    private int rare = 0;
    private int loop = 0;
    /// <summary>
    /// The number of sub effects the next ShowAura places. It starts at 0, so ShowAura before Init
    /// places none. Init sets it to 1 and ShowAura caps it at 5, matching indices 0 to 4 of a
    /// SubAuraEffectList row.
    /// </summary>
    private int auraCount = 0;
    private float tempDistance = 0f;
    private float totalDistance = 0f;

    private Vector3 prevPlayerPosition;
    private List<Vector3> positionList;

    private BounceController bounce;

    private bool isFirst;

    void Awake() {
        aura = new AuraStatus();
    }

    // Use this for initialization
    void Start() {
    }

    /// <summary>
    /// HideEffectN hides sub effect N-1 of the current row 0.7 s after it starts. The separate
    /// names let StopHideEffect cancel one of them by name without affecting the others.
    /// </summary>
    private IEnumerator HideEffect1() {
        yield return new WaitForSeconds(0.7f);
        if (Container.SubAuraEffectList[rare][0].activeSelf) {
            Container.SubAuraEffectList[rare][0].SetActive(false);
        }
    }

    private IEnumerator HideEffect2() {
        yield return new WaitForSeconds(0.7f);
        if (Container.SubAuraEffectList[rare][1].activeSelf) {
            Container.SubAuraEffectList[rare][1].SetActive(false);
        }
    }

    private IEnumerator HideEffect3() {
        yield return new WaitForSeconds(0.7f);
        if (Container.SubAuraEffectList[rare][2].activeSelf) {
            Container.SubAuraEffectList[rare][2].SetActive(false);
        }
    }

    private IEnumerator HideEffect4() {
        yield return new WaitForSeconds(0.7f);
        if (Container.SubAuraEffectList[rare][3].activeSelf) {
            Container.SubAuraEffectList[rare][3].SetActive(false);
        }
    }

    private IEnumerator HideEffect5() {
        yield return new WaitForSeconds(0.7f);
        if (Container.SubAuraEffectList[rare][4].activeSelf) {
            Container.SubAuraEffectList[rare][4].SetActive(false);
        }
    }

    // オーラ表示演出を行う
    public void ShowAura(Vector3 position, Vector3 forward) {
        // Parenting the main effect to the player with zero local position and rotation makes it
        // follow the player.
        Container.MainAuraEffectList[rare].transform.parent = player.transform;
        Container.MainAuraEffectList[rare].transform.localPosition = Vector3.zero;
        Container.MainAuraEffectList[rare].transform.localRotation = Quaternion.identity;
        Container.MainAuraEffectList[rare].SetActive(true);

        // The aura path runs opposite to the direction the player faces.
        forward = -forward;

        // If the start point lies inside an enemy's square hit range, it is walked forward in 0.01
        // steps until it is outside, so the first reflection is not computed from inside an enemy.
        List<EnemyBean> list = MonsterModelManager.GetInstance().GetEnemyBeanList();
        foreach (EnemyBean bean in list) {
            if (PhysicsCalculator.GetInstance().InHitRange(HitRangeManager.GetInstance().MakeSquarePointList(bean.Position), new Vector3d(position))) {
                List<Vector3d> hitRangeList = HitRangeManager.GetInstance().MakeSquarePointList(bean.Position);
                Vector3d v = new Vector3d(position) + 0.01d * new Vector3d(forward);

                while (PhysicsCalculator.GetInstance().InHitRange(hitRangeList, v)) {
                    v += 0.01d * new Vector3d(forward);
                }
                position = (Vector3)v;
            }
        }

        BounceBean result = bounce.GetReflectionForAuraEffect(new Vector3d(position), new Vector3d(forward), list);

        for (int i = 0; i < auraCount; i++) {
            // Each segment is at most 100 * GameConst.Delta long. If InStopPosition reports that
            // the predicted reflection lies within the segment, the point moves to the
            // intersection, is nudged out of any enemy it sits in, and the direction and next
            // reflection are updated. Otherwise the point advances to the end of the segment.
            Vector3d stopPosition = new Vector3d(position) + new Vector3d(forward) * 100d * GameConst.Delta;
            bool isHit = bounce.InStopPosition(new Vector3d(position), stopPosition, result);

            if (isHit) {
                position = (Vector3)result.Intersection;
                foreach (EnemyBean bean in list) {
                    if (PhysicsCalculator.GetInstance().InHitRange(HitRangeManager.GetInstance().MakeSquarePointList(bean.Position), new Vector3d(position))) {
                        List<Vector3d> hitRangeList = HitRangeManager.GetInstance().MakeSquarePointList(bean.Position);
                        // The probe starts 0.01 ahead along forward and then steps back by 0.01
                        // along -forward until it is outside the hit range.
                        Vector3d v = new Vector3d(position) + 0.01d * new Vector3d(forward);
                        Vector3d test = new Vector3d(forward);
                        while (PhysicsCalculator.GetInstance().InHitRange(hitRangeList, v)) {
                            v += 0.01d * -test;
                        }
                        position = (Vector3)v;
                    }
                }
                forward = (Vector3)result.Refraction;
                result = bounce.GetReflectionForAuraEffect(new Vector3d(position), new Vector3d(forward), list);
            } else {
                // Dummy is turned only on segments without a hit. A sub effect placed at a
                // reflection therefore takes its rotation from the last non-hit segment, which may
                // come from an earlier call.
                Container.Dummy.transform.position = position;
                Container.Dummy.transform.LookAt((Vector3)stopPosition);
                position = (Vector3)stopPosition;
            }
            Container.SubAuraEffectList[rare][i].transform.position = position;
            Container.SubAuraEffectList[rare][i].transform.eulerAngles = Container.Dummy.transform.eulerAngles;
            // This turns the sub effect 180 degrees about its local y, away from the Dummy's
            // facing.
            Container.SubAuraEffectList[rare][i].transform.Rotate(new Vector3(0f, 180f, 0f));

            // Each later sub effect is 10 percent smaller: index 0 gets scale 1.0 and index 4 gets
            // 0.6.
            Container.SubAuraScalerList[rare][i].SetParticleScale(1f - i * 0.1f);
            Container.SubAuraEffectList[rare][i].SetActive(true);
        }
        // For example, calls after Init place 1, 2, 3, 4, 5, 5, and so on, sub effects.
        auraCount++;
        if (auraCount > 5) {
            auraCount = 5;
        }
    }

    /// <summary>
    /// Stops the pending timed hide for idx and hides that sub effect immediately. An idx outside 0
    /// to 4 does nothing.
    /// </summary>
    private void StopHideEffect(int idx) {
        switch (idx) {
            case 0:
                StopCoroutine("HideEffect1");
                if (Container.SubAuraEffectList[rare][0].activeSelf) {
                    Container.SubAuraEffectList[rare][0].SetActive(false);
                }
                break;

            case 1:
                StopCoroutine("HideEffect2");
                if (Container.SubAuraEffectList[rare][1].activeSelf) {
                    Container.SubAuraEffectList[rare][1].SetActive(false);
                }
                break;

            case 2:
                StopCoroutine("HideEffect3");
                if (Container.SubAuraEffectList[rare][2].activeSelf) {
                    Container.SubAuraEffectList[rare][2].SetActive(false);
                }
                break;

            case 3:
                StopCoroutine("HideEffect4");
                if (Container.SubAuraEffectList[rare][3].activeSelf) {
                    Container.SubAuraEffectList[rare][3].SetActive(false);
                }
                break;

            case 4:
                StopCoroutine("HideEffect5");
                if (Container.SubAuraEffectList[rare][4].activeSelf) {
                    Container.SubAuraEffectList[rare][4].SetActive(false);
                }
                break;
        }
    }

    private void StartHideEffect(int idx) {
        switch (idx) {
            case 0:
                StartCoroutine("HideEffect1");
                break;

            case 1:
                StartCoroutine("HideEffect2");
                break;

            case 2:
                StartCoroutine("HideEffect3");
                break;

            case 3:
                StartCoroutine("HideEffect4");
                break;

            case 4:
                StartCoroutine("HideEffect5");
                break;
        }
    }

    /// <summary>
    /// Maps idx 0 to 4 onto coroutines named HideEffectMod1 to HideEffectMod5, started by string.
    /// Any other value starts nothing.
    /// </summary>
    private void StartHideEffectMod(int idx) {
        switch (idx) {
            case 0:
                StartCoroutine("HideEffectMod1");
                break;

            case 1:
                StartCoroutine("HideEffectMod2");
                break;

            case 2:
                StartCoroutine("HideEffectMod3");
                break;

            case 3:
                StartCoroutine("HideEffectMod4");
                break;

            case 4:
                StartCoroutine("HideEffectMod5");
                break;
        }
    }

    // 特技オーラ終了演出を行う
    public void HideAura() {
        // Sets the state to None, hides the main effect, and hides all five sub effects at once
        // while cancelling their timed hides.
        aura.ChangeStatus(AuraState.None);
        Container.MainAuraEffectList[rare].SetActive(false);
        StopHideEffect(0);
        StopHideEffect(1);
        StopHideEffect(2);
        StopHideEffect(3);
        StopHideEffect(4);
    }

    // オーラの非表示（遅延版）
    public void HideAuraMod() {
        StartCoroutine(HideProc());
    }

    /// <summary>
    /// After 0.5 s, hides the main effect if it is still active, then stops and hides every sub
    /// effect. Unlike HideAura, it leaves the state unchanged.
    /// </summary>
    private IEnumerator HideProc() {
        yield return new WaitForSeconds(0.5f);
        if (Container.MainAuraEffectList[rare].activeSelf) {
            Container.MainAuraEffectList[rare].SetActive(false);
        }
        StopHideEffect(0);
        StopHideEffect(1);
        StopHideEffect(2);
        StopHideEffect(3);
        StopHideEffect(4);
    }

    /// <summary>
    /// player and rare are replaced on every call, but the BounceController is built only on the
    /// first. A later call with a different type keeps the first call's type.
    /// </summary>
    public void SetPlayer(GameObject player, AdvanceType type, int rare) {
        this.player = player;
        this.rare = rare;
        if (bounce == null) {
            bounce = new BounceController(type);
        }
    }

    public void Init() {
        auraCount = 1;
    }
}
