/*
 * Packs a player's title data into one string and parses it back. The layout is a four-digit icon,
 * the event flag, a four-digit quest count, then the name. Names longer than eight characters are
 * cut to seven characters plus "…".
 */
using UnityEngine;

public class MirabexBluetoothTitleData
{
	// アイコン番号
	private int iconNum;
	// クエストコンテニュー数
	private int questNum;
	// イベントフラグ
	private int eventFlag;
	// プレイヤーの名前
	private string playerName;
	// ペアのPeerID
	private string peerID;

	public MirabexBluetoothTitleData(int icon, int evFlag, int quest, string player)
	{
		Create(icon, evFlag, quest, player);
	}

	public MirabexBluetoothTitleData(string dataString, string peer)
	{
		Deserialize(dataString);
		peerID = peer;
	}

	public MirabexBluetoothTitleData()
	{
		Clear();
	}

	public int IconNum
	{
		get
		{
			return iconNum;
		}
	}

	public int QuestNum
	{
		get
		{
			return questNum;
		}
	}

	public int EventFlag
	{
		get
		{
			return eventFlag;
		}
	}

	public string PlayerName
	{
		get
		{
			return playerName;
		}
	}

	public string PeerID
	{
		get
		{
			return peerID;
		}
	}

	public void Clear()
	{
		iconNum = 0;
		questNum = 0;
		eventFlag = 0;
		playerName = string.Empty;
		peerID = string.Empty;
	}

	public string GetDataString()
	{
		// 8文字を超えたら「…」を付けて表示
		string rename = "";
		if(playerName.Length <= 8)
			rename = playerName;
		else
			rename = playerName.Substring(0, 7) + "…";

		// For example, icon 12, flag 1, quest 5 and name "PlayerOne" give "001210005PlayerO…".
		return iconNum.ToString("0000") + eventFlag.ToString() + questNum.ToString("0000") + rename;
	}

	public string Create(int icon, int evFlag, int quest, string player)
	{
		iconNum = icon;
		eventFlag = evFlag;
		questNum = quest;
		playerName = player;

		return GetDataString();
	}

	/// <summary>
	/// Reads fixed offsets, so a round trip needs a one-digit flag and an icon and quest below
	/// 10000; input that is too short or not numeric throws.
	/// </summary>
	public MirabexBluetoothTitleData Deserialize(string data)
	{
		iconNum = int.Parse(data.Substring(0, 4));
		eventFlag = int.Parse(data.Substring(4, 1));
		questNum = int.Parse(data.Substring(5, 4));
		playerName = data.Substring(9, data.Length - 9);

		return this;
	}
}
