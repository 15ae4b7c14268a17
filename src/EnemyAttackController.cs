/*
 * Runs the enemy attack phase as a state machine stepped in Update. Begin hides the turn UI and
 * shows a cut-in; a 1.2 s wait restores the UI and moves to AttackReady. AttackOrder then orders
 * each attacking enemy in turn and waits until all monsters are idle, after which Finish hands
 * control back to the turn object. Photon multiplay, Bluetooth multiplay and single play each use
 * their own turn and play managers, checked in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 *  敵達の順次攻撃を司るコントローラー。
 * */

public class EnemyAttackController : MonoBehaviour {

	/**
	 *  状態が入っている。
	 * */
	EnemyAttackStatus status;



	// Use this for initialization
	void Start () {
		status = new EnemyAttackStatus();
		
		Container.EnemyAttackController = this;
	}
	
	// Update is called once per frame
	void Update () {
		EnemyAttackState state = status.GetCurrentStatus();
		
		switch (state) {
		case EnemyAttackState.Idle:
			break;
		case EnemyAttackState.Begin:		// 開始
			
			// The state leaves Begin before the work below so the next Update does not repeat it.
			// ShowTelop then waits until WaitTelop sets AttackReady.
			status.ChangeStatus(EnemyAttackState.ShowTelop);

			if (Toolbox.PhotonConnector.IsMultiplay) {
				NetworkMultiTurnManager.GetInstance ().ExtinguishAttackPlayerIcon (null);
			} else if (Toolbox.BlueToothConnector.IsMultiplay) {
				MultiTurnManager.GetInstance ().ExtinguishAttackPlayerIcon (null);
			} else {
				TurnManager.GetInstance ().ExtinguishAttackPlayerIcon (null);
			}
			EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
			EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);

			if (Toolbox.PhotonConnector.IsMultiplay) {
				NetworkMultiPlayManager.GetInstance().SetPlayerNumber(false);
			} else if (Toolbox.BlueToothConnector.IsMultiplay) {
				MultiPlayManager.GetInstance().SetPlayerNumber(false);
			}

			if (ScreenBattle.Instance) {
				ScreenBattle.Instance.ShowEnemyAttackTurnCutIn ();
			}
			StartCoroutine(WaitTelop(1.2f));

			break;
		case EnemyAttackState.ShowTelop:	// テロップ表示
			// テロップ表示
			break;
		case EnemyAttackState.AttackReady:
			// Switching to Attack first ensures only one AttackOrder coroutine is started.
			status.ChangeStatus (EnemyAttackState.Attack);
            StartCoroutine(AttackOrder(GameConst.EnemyAttackSpan));
			break;
		case EnemyAttackState.Attack:
			break;
		case EnemyAttackState.FinishReady:	// 終了の準備
			
			break;
		case EnemyAttackState.Finish:		// 終了
			
			// The state returns to Idle before the messages, so this step runs once per
			// StartEnemyAttack.
			status.ChangeStatus(EnemyAttackState.Idle);
			
			HpManager.GetInstance().SendMessage("DecisionHp");
			
			Container.Turn.SendMessage("FinishEnemyAttack");
			break;
		}
	}

	/**
	 * スタートシグナルを受けた時に呼ばれるメソッド
	 */
	private void StartEnemyAttack() {
		status.ChangeStatus(EnemyAttackState.Begin);
	}

	/**
	 * 敵の攻撃の終了を受け取ったときに呼ばれるメソッド
	 */
	private void ChangeStateToFinish() {
		status.ChangeStatus(EnemyAttackState.Finish);
	}
	
	IEnumerator AttackOrder (float wait) {
		
		var attackList = new List<string> ();
		if (Toolbox.PhotonConnector.IsMultiplay) {
			attackList = NetworkMultiTurnManager.GetInstance().GetAttackEnemyNameList();
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			attackList = MultiTurnManager.GetInstance().GetAttackEnemyNameList();
		} else {
			attackList = TurnManager.GetInstance().GetAttackEnemyNameList();
		}
		
		foreach (string name in attackList) {
			// 敵のboll要素を取得
			var bean = MonsterModelManager.GetInstance().GetEnemyModelBean(name);
			
			// Names with no model bean are skipped without spending the attack interval.
			if (bean == null) {
				continue;
			}
			
			// 敵のボールに攻撃指令を渡す
			bean.Body.SendMessage("AttackOrder");
			
			// 指定の攻撃の間隔
			yield return new WaitForSeconds(wait);
		}
		
		// 敵が終わったかどうかをチェックしてから返す
		while(true) {
			yield return new WaitForSeconds(0.1f);
			// Checked every 0.1 s until every monster is idle; then another 0.5 s passes before
			// the outcome is set.
			if (MonsterDataManager.GetInstance().IsAllMonsterIdle()) {
				break;
			}
		}

		yield return new WaitForSeconds(0.5f);
		if (Toolbox.PhotonConnector.IsMultiplay) {
			status.ChangeStatus(EnemyAttackState.Finish);
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			status.ChangeStatus(EnemyAttackState.Finish);
		} else if (HpManager.GetInstance().IsDead()) {
			status.ChangeStatus(EnemyAttackState.Idle);
			Container.Turn.SendMessage("Annihilation", ContinueManager.AnnihilationCause.EnemyAttack);
		} else {
			status.ChangeStatus(EnemyAttackState.Finish);
		}
	}

	IEnumerator WaitTelop (float wait) {
		yield return new WaitForSeconds(wait);
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
		if (Toolbox.PhotonConnector.IsMultiplay) {
			NetworkMultiPlayManager.GetInstance().SetPlayerNumber(true);
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			MultiPlayManager.GetInstance().SetPlayerNumber(true);
		}
		// This is the only place in the class that moves ShowTelop on to AttackReady.
		status.ChangeStatus (EnemyAttackState.AttackReady);
	}
}
