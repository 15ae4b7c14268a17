/*========================================================================
	フレンド申請　検索
========================================================================*/
using System.Security.Cryptography;

/// <summary>
/// Result of a friend-request search; the members take the values 0 to 3 in the order declared.
/// </summary>
public enum nSearchFriendStatu
{
	myself,		// 自分自身
	not_exist,	// 存在しない
	is_friend,	// すでに友だち
	success
}
