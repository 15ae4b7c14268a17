/// <summary>
/// フレンド情報
/// </summary>
using UnityEngine;
using static Mirabex.Data;

/// <summary>
/// One friend entry: the friend's player status, favorite and new flags, and a last-update
/// timestamp.
/// </summary>
public class Friend
{
	public Friend()
	{
		// The nested status object is created here so it is non-null on every new instance.
		this.FriendPlayerStatus = new FriendPlayerStatus();
	}

	//--------------------------------------------------
	public FriendPlayerStatus FriendPlayerStatus { get; set; }	// フレンドの情報
	public bool IsFavorite { get; set; }	// お気に入りか
	public bool IsNew { get; set; }	// 最終ログイン時間が更新した
	public long LastUpdateTime { get; set; }	// 最終ログイン時間（ロード時間）
}
