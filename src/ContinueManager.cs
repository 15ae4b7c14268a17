/*
 * Stores why the party was wiped out and, when Revive is called, restores the party according to
 * that cause. Each handled cause refills HP through a message to HpManager, adds each member's
 * SpecialTurn to its Turn, refreshes the turn UI of the relevant turn manager and puts member
 * bodies back into waiting. ShowRevive then displays the revive prefab and, after 1.5 seconds,
 * runs a cause-specific step that resumes the battle flow. The cause is kept until SetCause
 * changes it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ContinueManager : MonoBehaviour {

	/// <summary>
	/// None and Poison have no case in Revive, so reviving with either does nothing.
	/// </summary>
	public enum AnnihilationCause{
		None,
		EnemyAttack,
		DamageWall,
		FailedTanka,
		Poison,
	}

	private AnnihilationCause cause;

	private ContinueManager(){}

	private static ContinueManager instance = null;

	private void Awake()
	{
		if(instance==null){
			instance = this;
		}else{
			UnityEngine.Object.Destroy(this);
		}
	}


	public static ContinueManager GetInstance()
	{
		return instance;
	}

	public AnnihilationCause GetCause()
	{
		return cause;
	}


	public void SetCause(AnnihilationCause cause)
	{
		this.cause = cause;
	}

	public void Revive()
	{
		switch(cause){
		case AnnihilationCause.EnemyAttack:
			// PlusHp receives int.MaxValue as the amount.
			HpManager.GetInstance().SendMessage("PlusHp",int.MaxValue);//Hp
			List<CharacterModelBean> members = UserModelManager.GetInstance().GetPlayerModelList();
			foreach(CharacterModelBean member in members){
				BasicCharacterData data = member.CharacterData;//Turn
				data.Turn = data.Turn + data.SpecialTurn;
			}
			// Photon is tested before Bluetooth, so when both report multiplay the network manager
			// is used.
			if(Toolbox.PhotonConnector.IsMultiplay){
				NetworkMultiTurnManager.GetInstance().ShowSpecialTurn();//SpecialTurn
				// After an enemy attack, the attack-player icon and Kiai gauge are switched off in
				// all three modes. The damage-wall case turns them on in single play.
				NetworkMultiTurnManager.GetInstance().LightAttackPlayerIcon(false);
				NetworkMultiTurnManager.GetInstance().ShowKiaiGauge(false);
			}else if(Toolbox.BlueToothConnector.IsMultiplay){
				MultiTurnManager.GetInstance().ShowSpecialTurn();//SpecialTurn
				MultiTurnManager.GetInstance().LightAttackPlayerIcon(false);
				MultiTurnManager.GetInstance().ShowKiaiGauge(false);
			}
			else{
				TurnManager.GetInstance().ShowSpecialTurn();//SpecialTurn
				TurnManager.GetInstance().LightAttackPlayerIcon(false);
				TurnManager.GetInstance().ShowKiaiGauge(false);
			}
			foreach(CharacterModelBean member in members){
				member.Body.SendMessage("ChangeStateToWaitTurn");//Model
			}
			// The follow-up is passed as a delegate and runs only after ShowRevive's delay.
			StartCoroutine(ShowRevive(ReviveProcEnemyAttack));
			break;
		case AnnihilationCause.DamageWall:
			HpManager.GetInstance().SendMessage("PlusHp",int.MaxValue);//Hp
			List<CharacterModelBean> members2 = UserModelManager.GetInstance().GetPlayerModelList();
			foreach(CharacterModelBean member in members2){
				BasicCharacterData data = member.CharacterData;//Turn
				data.Turn = data.Turn + data.SpecialTurn;
			}
			if(Toolbox.PhotonConnector.IsMultiplay){
				NetworkMultiTurnManager.GetInstance().ShowSpecialTurn();//SpecialTurn
				NetworkMultiTurnManager.GetInstance().LightAttackPlayerIcon(false);
				NetworkMultiTurnManager.GetInstance().ShowKiaiGauge(false);
			}else if(Toolbox.BlueToothConnector.IsMultiplay){
				MultiTurnManager.GetInstance().ShowSpecialTurn();//SpecialTurn
				MultiTurnManager.GetInstance().LightAttackPlayerIcon(false);
				MultiTurnManager.GetInstance().ShowKiaiGauge(false);
			}else{
				TurnManager.GetInstance().ShowSpecialTurn();//SpecialTurn
				TurnManager.GetInstance().LightAttackPlayerIcon(true);
				TurnManager.GetInstance().ShowKiaiGauge(true);
			}
			foreach(CharacterModelBean member in members2){
				member.Body.SendMessage("ChangeStateToWaitTurn");//Model
			}
			StartCoroutine(ShowRevive(ReviveProcDamageWall));
			break;
		case AnnihilationCause.FailedTanka:
			HpManager.GetInstance().SendMessage("PlusHp",int.MaxValue);
			List<CharacterModelBean> members3 = UserModelManager.GetInstance().GetPlayerModelList();
			foreach(CharacterModelBean member in members3){
				BasicCharacterData data = member.CharacterData;//Turn
				data.Turn = data.Turn + data.SpecialTurn;
			}
			// This case always goes through TurnManager, whatever the multiplay flags say.
			TurnManager.GetInstance().ShowSpecialTurn();//SpecialTurn
			TurnManager.GetInstance().LightAttackPlayerIcon(true);
			TurnManager.GetInstance().ShowKiaiGauge(true);
			GameObject obj = TurnManager.GetInstance().GetAttackPlayer();
			foreach(CharacterModelBean member in members3){
				// Bodies are matched by GameObject name, so the attack player, and any body
				// sharing its name, keeps its current state.
				if(!(obj.name).Equals(member.Body.name))
					member.Body.SendMessage("ChangeStateToWaitTurn");//Model
			}

			StartCoroutine(ShowRevive(ReviveProcFailedTanka));
			break;

		}
	}

	/// <summary>
	/// In multiplay the turn object is told to start a turn; in single play the enemy attack
	/// controller is told to finish instead.
	/// </summary>
	private void ReviveProcEnemyAttack()
	{
		if(Toolbox.PhotonConnector.IsMultiplay){
			Container.Turn.SendMessage("ChangeStateToTurn");
		}else if(Toolbox.BlueToothConnector.IsMultiplay){
			Container.Turn.SendMessage("ChangeStateToTurn");
		}else{

			Container.EnemyAttackController.SendMessage("ChangeStateToFinish");
		}
	}

	private void ReviveProcDamageWall()
	{
		Container.Turn.SendMessage("ChangeStateToTurnWait");
	}

	private void ReviveProcFailedTanka()
	{
		// The attack player is looked up again after the delay, so it is whoever TurnManager
		// reports at that moment.
		GameObject obj = TurnManager.GetInstance().GetAttackPlayer();
		obj.SendMessage("ReviveFromFailedTanka");//PlayerBody
	}

	private IEnumerator ShowRevive(Action func)
	{
		// The prefab is shown only when a battle screen exists, but the wait and the callback run
		// either way.
		if(ScreenBattle.Instance){
			ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleRevive);
		}
		yield return new WaitForSeconds (1.5f);

		func();

	}
}
