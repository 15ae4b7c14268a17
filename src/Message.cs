using UnityEngine;

/// <summary>
/// メッセージ
/// </summary>
public class Message {
	public Message() {
	}
	/// <summary>
	/// メッセージのID
	/// </summary>
	public int MessageId {
		get; set;
	}
	/// <summary>
	/// タイトル
	/// </summary>
	public string MessageTitle {
		get; set;
	}
	/// <summary>
	/// メッセージ本文
	/// </summary>
	public string MessageText {
		get; set;
	}
	/// <summary>
	/// アイテムを受けられないメッセージ
	/// </summary>
	public bool IsProtect {
		get; set;
	}
}
