/*
 * Lists server message kinds with explicit numbers 32 to 47, a range disjoint from the network
 * client enum's 0 to 16; GetStatus reads and writes the one stored value.
 */
using UnityEngine;

public class NetworkMultiplayServerStatus : MultiplayStatusBase
{
		public enum Status : int
		{
				ServerStart = 32,
				ServerUpdateFriend = 33,
				ServerRequestUserData = 34,
				ServerGameStart = 35,
				ServerSyncData = 36,
				ServerTouchData = 37,
				ServerStartMove = 38,
				ServerDeadFlagData = 39,
				ServerMenchiBeamData = 40,
				ServerTankaBattleData = 41,
				ServerTankaTimeOver = 42,
				ServerContinueData = 43,
				ServerUpdateFriendBattle = 44,
				ServerTurnProc = 45,
				ServerEnemyAttack = 46,
				ServerEnemyAttackEnd = 47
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
