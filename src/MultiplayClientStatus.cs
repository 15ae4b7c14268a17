/*
 * Stores one client-side multiplayer message kind: the nested enum has seventeen members numbered
 * implicitly 0 to 16, and GetStatus both reads and writes the single stored value.
 */
using UnityEngine;

public class MultiplayClientStatus : MultiplayStatusBase
{
		public enum Status : int
		{
				ClientMatchData,
				ClientGameStart,
				ClientSyncBeginSend,
				ClientSyncWaitSend,
				ClientTouchData,
				ClientTouchStatusChange,
				ClientStop,
				ClientMenchiBeamData,
				ClientTankaBattleData,
				ClientTankaTimeOver,
				ClientMenchiBeamReceived,
				ClientTankaBattleReceived,
				ClientSyncContinueSend,
				ClientSyncContinueWaitSend,
				ClientTurnProc,
				ClientEnemyAttack,
				ClientEnemyAttackEnd
		}

		private Status MultiStatus;

		public Status GetStatus {
				get {
						return MultiStatus;
				}
				set {
						MultiStatus = value;
				}
		}
}
