/*
 * Stores one server-side multiplayer message kind: sixteen enum members numbered implicitly 0 to
 * 15, overlapping the client enum's 0 to 16, with GetStatus reading and writing the stored value.
 */
using UnityEngine;

public class MultiplayServerStatus : MultiplayStatusBase
{
		public enum Status : int
		{
				ServerStart,
				ServerUpdateFriend,
				ServerRequestUserData,
				ServerGameStart,
				ServerSyncData,
				ServerTouchData,
				ServerStartMove,
				ServerDeadFlagData,
				ServerMenchiBeamData,
				ServerTankaBattleData,
				ServerTankaTimeOver,
				ServerContinueData,
				ServerUpdateFriendBattle,
				ServerTurnProc,
				ServerEnemyAttack,
				ServerEnemyAttackEnd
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
