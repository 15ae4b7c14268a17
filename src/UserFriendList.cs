/// <summary>
/// フレンドリスト
/// </summary>
using UnityEngine;
using static Mirabex.Data;

namespace Mirabex
{
/// <summary>
/// Result holder for friend list operations: a status code plus the friend and received arrays.
/// </summary>
public class UserFriendList
{
	public UserFriendList()
	{
		// A new instance has status None and both arrays null, so readers must check for null
		// before enumerating.
		Status = FriendListStatus.None;
		FriendList = null;
		ReciveList = null;
	}

    //--------------------------------------------------
    public enum FriendListStatus
    {
		/// <summary>
		/// This is the default value before any operation result has been stored.
		/// </summary>
		None,
		Success,			//正常に終了
		Error_over_friend,	//自分のフレンド数が最大を超えている時のエラー
		Error_already_friend,//既に登録されている
		Error_not_friend,	//フレンドじゃない奴をフレンド解消指定してきた
		Error_already_send,	//既に解消リクエストを出していた
		Error_no_request,	//フレンド解消リクエストをキャンセルしようとしたが、リクエストしていない
		Error_lock,			//ロック中
		Error_over_partner_friend, //相手のフレンド数が最大へ到達した時のエラー
    }

	public FriendListStatus Status { get; set; }
	public Friend[] FriendList { get; set; }
	public Friend[] ReciveList { get; set; }
}
}
