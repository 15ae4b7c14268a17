/*
 * Builds multiplayer receiver strings by joining "Receive", the enum member's name, the separator
 * below and the payload.
 */
using UnityEngine;

public class MultiplayMessageStatus
{
		public const string ReceiverMethodSymbol = "@@@";

		/// <summary>
		/// Messageステート取得
		/// MultiplayMessageStatus.ServerReceiver(MultiplayServerStatus.Status.ServerSyncData, sendData);
		/// </summary>
		public static string ServerReceiver (MultiplayServerStatus.Status status, string data)
		{
				// ServerSyncData with data "abc" gives "ReceiveServerSyncData@@@abc"; null data
				// leaves nothing after the separator.
				return "Receive" + status.ToString () + ReceiverMethodSymbol + data;
		}

		public static string ClientReceiver (MultiplayClientStatus.Status status, string data)
		{
				return "Receive" + status.ToString () + ReceiverMethodSymbol + data;
		}
}
