/*
 * Runs the battle special-skill sequence as a state machine that Update polls each frame.
 * ChangeStateToShowName, or the Cutin path through WaitCutin, stores the menchi bean and enters
 * ShowName. On that frame the controller plays the sound and voice, hides the menchi, and shows
 * the tanka result and any global status text; it then waits 2 s in ShowNameWait before moving to
 * HitBackReady. HitBackReady applies the skill's item effect, restores the menchi objects and
 * chains HitBack, WhiteOut and RemoveWhiteOut into a white fade in and out. The attacker's data is
 * read from the network, local multiplayer or single-player turn manager, checked in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;
using UnityEngine;

public class SpecialSkillController : MonoBehaviour {

    private SpecialSkillStatus specStatus;
    private MenchiDrawerBean menchiBean;

    private GameObject aura;
    private GameObject lHandAura;
    private GameObject rHandAura;
    private Action func;
    private static Action abg;

    /// <summary>
    /// Maps the skill types that have global status text. Any skill type missing from this map
    /// shows no text in the ShowName step.
    /// </summary>
    private Dictionary<SkillType, GlobalStatusType> globalStatusDic = new Dictionary<SkillType, GlobalStatusType>();

    private void Awake() {
        globalStatusDic.Add(SkillType.AttackUp, GlobalStatusType.AttackUp);
        globalStatusDic.Add(SkillType.EnemyDelay, GlobalStatusType.EnemyDelay);
        globalStatusDic.Add(SkillType.SpeedUp, GlobalStatusType.SpeedUp);
        globalStatusDic.Add(SkillType.Shield, GlobalStatusType.Shield);
        globalStatusDic.Add(SkillType.Heal, GlobalStatusType.HpUp);
    }

	// Use this for initialization
	void Start () {

        specStatus = new SpecialSkillStatus();
        Container.SpecialSkillController = this;
    }
	
	// Update is called once per frame
	void Update () {

        SpecialSkillState currentState = specStatus.GetCurrentStatus();

        switch (currentState) {
            case SpecialSkillState.Idle:
                break;
            // ShowName moves to ShowNameWait inside its own case, so its sound, voice and text run
            // on one frame only. WaitShowName then switches to HitBackReady after 2 s.
            case SpecialSkillState.ShowName:

                BattleAudioManager.Play(BattleAudioManager.BattleSE.SpecialAttack);

                Container.BattleMapColor.OnEnd();

                specStatus.ChangeStatus(SpecialSkillState.ShowNameWait);
                Container.MenchiDrawer.SendMessage("HideMenchi");

                if (ScreenBattle.Instance) {
                    ScreenBattle.Instance.ShowTankaKekka (Container.TankaController.GetTankaWord());
                }

                BasicCharacterData cData;

                if (Toolbox.PhotonConnector.IsMultiplay) {
                    cData = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
                } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                    cData = MultiTurnManager.GetInstance().GetAttackPlayerData();
                } else {
                    cData = TurnManager.GetInstance().GetAttackPlayerData();
                }

                // VoiceType is padded to two digits, so 7 gives BattleCh07_V_02. A VoiceType of 0
                // or below plays no voice.
                if (cData.VoiceType > 0) {
                    Toolbox.AudioManager.PlayVoice("BattleCh" + string.Format("{0:d2}", cData.VoiceType) + "_V_02", false);
                }

                if (globalStatusDic.ContainsKey (cData.SkillType)) {
                    Container.GlobalStatusController.ShowGlobalStatusText (globalStatusDic [cData.SkillType]);
                }
                        
                StartCoroutine(WaitShowName(2f));
                break;
            case SpecialSkillState.ShowNameWait:
                break;
            // End sends TankaFinish and reactivates any menchi object that was hidden. menchiBean
            // must already have been set by ChangeStateToShowName or ChangeStateToCutin, because
            // only its Enemy and Player fields are null-checked.
            case SpecialSkillState.End:
                specStatus.ChangeStatus(SpecialSkillState.Idle);
                if (ScreenBattle.Instance) {
                    ScreenBattle.Instance.HideTankaKekka();
                }
                if (menchiBean.Enemy != null && !menchiBean.Enemy.activeSelf)
                    menchiBean.Enemy.SetActive(true);
                if (menchiBean.Player != null && !menchiBean.Player.activeSelf)
                    menchiBean.Player.SetActive(true);
                Container.TankaController.SendMessage("TankaFinish");
                break;
            // HitBackReady moves to HitBack immediately, so the item effect and the fade chain
            // start only once. No case leaves HitBack, so the controller stays there until another
            // call changes the state.
            case SpecialSkillState.HitBackReady:
                specStatus.ChangeStatus(SpecialSkillState.HitBack);

                BasicCharacterData data;

                if (Toolbox.PhotonConnector.IsMultiplay) {
                    data = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
                } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                    data = MultiTurnManager.GetInstance().GetAttackPlayerData();
                } else {
                    data = TurnManager.GetInstance().GetAttackPlayerData();
                }

                // Only AttackUp, SpeedUp and Shield have an item effect here. Every other skill
                // type skips this step.
                if (data.SkillType == SkillType.AttackUp) {
                    ItemManager.GetInstance().UseAttackUpEffect();
                } else if (data.SkillType == SkillType.SpeedUp) {
                    ItemManager.GetInstance().UseSpeedUpEffect();
                } else if (data.SkillType == SkillType.Shield) {
                    ItemManager.GetInstance().UseShieldEffect();
                }

                if (ScreenBattle.Instance) {
                    ScreenBattle.Instance.HideTankaKekka();
                }
                // Null checks here, as in the End case, let this path run when menchi objects are
                // gone.
                if (menchiBean.Enemy != null && !menchiBean.Enemy.activeSelf)
                    menchiBean.Enemy.SetActive(true);
                if (menchiBean.Player != null && !menchiBean.Player.activeSelf)
                    menchiBean.Player.SetActive(true);
                StartCoroutine(HitBack(0f));
                break;
            case SpecialSkillState.HitBack:
                break;
        }
	}
        

    private IEnumerator HitBack(float sec) {

        yield return new WaitForSeconds(sec);
        StartCoroutine(WhiteOut());
    }

    private IEnumerator WhiteOut() {
        // The callback is kept in func and passed to the 0.5 s white fade below.
        func = new System.Action(this.RemoveWhiteOut);
        yield return new WaitForSeconds(0f);
        MirabexUIUtility.MirabexFadeEffect(true, 0.5f, Color.white, func);
    }

    private void RemoveWhiteOut() {
        // The 0.3 s fade back from white is started, and TankaFinish and SetMainPosition are sent
        // right after it starts, without waiting for the fade. The lambda given to the fade looks
        // up the attacker's skill name.
        MirabexUIUtility.MirabexFadeEffect(false, 0.3f, Color.white, () => {
            string abilityName = string.Empty;

            if (Toolbox.PhotonConnector.IsMultiplay) {
                BasicCharacterData playerData = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
                abilityName = Static.CharacterParamList.List[(CharaId)playerData.Id].SkillName;
            } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                BasicCharacterData playerData = MultiTurnManager.GetInstance().GetAttackPlayerData();
                abilityName = Static.CharacterParamList.List[(CharaId)playerData.Id].SkillName;
            } else {
                BasicCharacterData playerData = TurnManager.GetInstance().GetAttackPlayerData();
                abilityName = Static.CharacterParamList.List[(CharaId)playerData.Id].SkillName;
            }
            if (TutorialManager.GetInstance().IsTutorialQuest() && TutorialManager.GetInstance().IsTutorialQuest() && TutorialManager.GetInstance().StepSpecialSkill) {
            }
        });
        Container.TankaController.SendMessage("TankaFinish");
        Container.MenchiController.SendMessage("SetMainPosition");
    }

    private void AddSpecialAuraEffect() {
        GameObject player = null;
        BasicCharacterData player_data = null;
        SpecialSkillAuraController aura_ctrl = null;

        if (Toolbox.PhotonConnector.IsMultiplay) {
            player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
            NetworkMultiPlayerController playerController = UserDataManager.GetInstance().GetNtMultiControllerDictionary()[player.name];
            player_data = UserModelManager.GetInstance().GetCharacterModelBean(player.name).CharacterData;
            aura_ctrl = playerController.GetAuraController();
        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            player = MultiTurnManager.GetInstance().GetAttackPlayer();
            MultiPlayerController playerController = UserDataManager.GetInstance().GetMultiControllerDictionary()[player.name];
            player_data = UserModelManager.GetInstance().GetCharacterModelBean(player.name).CharacterData;
            aura_ctrl = playerController.GetAuraController();
        } else {
            player = TurnManager.GetInstance().GetAttackPlayer();
            PlayerController playerController = UserDataManager.GetInstance().GetControllerDictionary()[player.name];
            player_data = UserModelManager.GetInstance().GetCharacterModelBean(player.name).CharacterData;
            aura_ctrl = playerController.GetAuraController();
        }
        // Lock maps to Reflect. Every other skill type is cast to AdvanceType by its numeric
        // value, so the values of the two enums must line up for the cast to pick the intended
        // type.
        AdvanceType type = AdvanceType.Pierce;
        if (player_data.SkillType == SkillType.Lock) {
            type = AdvanceType.Reflect;
        } else {
            int tmp = (int)player_data.SkillType;
            type = (AdvanceType)tmp;
        }
        // Attribute starts at 1 while rare indexes the effect lists from 0, so Attribute 1 selects
        // row 0.
        aura_ctrl.SetPlayer(player, type, player_data.Attribute - 1);
        aura_ctrl.ShowAura(player.transform.position, player.transform.forward);
    }

    private void HideSpecialAuraEffect() {
        // Finds the attacker's aura controller the same way as AddSpecialAuraEffect and asks it
        // for the 0.5 s delayed hide.
        SpecialSkillAuraController aura_ctrl = null;

        if (Toolbox.PhotonConnector.IsMultiplay) {
            GameObject player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
            NetworkMultiPlayerController playerController = UserDataManager.GetInstance().GetNtMultiControllerDictionary()[player.name];
            aura_ctrl = playerController.GetAuraController();
        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            GameObject player = MultiTurnManager.GetInstance().GetAttackPlayer();
            MultiPlayerController playerController = UserDataManager.GetInstance().GetMultiControllerDictionary()[player.name];
            aura_ctrl = playerController.GetAuraController();
        } else {
            GameObject player = TurnManager.GetInstance().GetAttackPlayer();
            PlayerController playerController = UserDataManager.GetInstance().GetControllerDictionary()[player.name];
            aura_ctrl = playerController.GetAuraController();
        }

        aura_ctrl.HideAuraMod();
    }

    private void ChangeStateToShowName(MenchiDrawerBean bean) {
        menchiBean = bean;
        specStatus.ChangeStatus(SpecialSkillState.ShowName);
    }

    /// <summary>
    /// Update has no case for Cutin, so nothing happens in this state until WaitCutin moves it to
    /// ShowName.
    /// </summary>
    private void ChangeStateToCutin(MenchiDrawerBean bean) {
        menchiBean = bean;
        specStatus.ChangeStatus(SpecialSkillState.Cutin);
    }

    private IEnumerator WaitShowName(float sec) {

        yield return new WaitForSeconds(sec);
        specStatus.ChangeStatus(SpecialSkillState.HitBackReady);
    }

    private IEnumerator WaitCutin(float sec) {
        // Falls back to the single-player data and replaces it in either multiplayer mode. This
        // plays the _V_01 voice, and the ShowName step that follows plays _V_02. D2 and d2 format
        // an int the same way.
        yield return new WaitForSeconds(sec);
        BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemUse);
        specStatus.ChangeStatus(SpecialSkillState.ShowName);

        BasicCharacterData data = TurnManager.GetInstance().GetAttackPlayerData();

        if (Toolbox.PhotonConnector.IsMultiplay) {
            data = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            data = MultiTurnManager.GetInstance().GetAttackPlayerData();
        }

        if (data.VoiceType > 0) {
            Toolbox.AudioManager.PlayVoice("BattleCh" + string.Format("{0:D2}", data.VoiceType) + "_V_01", false);
        }
    }
}
