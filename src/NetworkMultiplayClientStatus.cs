/*
 * Lists the same client message kinds as MultiplayClientStatus with their numbers 0 to 16 written
 * out, so reordering members keeps each value; GetStatus reads and writes one stored value.
 */
using UnityEngine;

public class NetworkMultiplayClientStatus : MultiplayStatusBase
{
		public enum Status : int
		{
				/// <summary>
				/// The range 0 to 16 stays clear of NetworkMultiplayServerStatus's 32 to 47, so a
				/// raw number belongs to one side only.
				/// </summary>
				ClientMatchData = 0,
				ClientGameStart = 1,
				ClientSyncBeginSend = 2,
				ClientSyncWaitSend = 3,
				ClientTouchData = 4,
				ClientTouchStatusChange = 5,
				ClientStop = 6,
				ClientMenchiBeamData = 7,
				ClientTankaBattleData = 8,
				ClientTankaTimeOver = 9,
				ClientMenchiBeamReceived = 10,
				ClientTankaBattleReceived = 11,
				ClientSyncContinueSend = 12,
				ClientSyncContinueWaitSend = 13,
				ClientTurnProc = 14,
				ClientEnemyAttack = 15,
				ClientEnemyAttackEnd = 16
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
