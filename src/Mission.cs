using System;
using UnityEngine;

/// <summary>
/// ミッションの個々のデータ
/// </summary>
public class Mission {
	public Mission() {
	}

	/// <summary>
	/// ミッションID
	/// </summary>
	public MissionId Id {
		get; set;
	}

	/// <summary>
	/// ミッション名
	/// </summary>
	/// <value>The name of the mission.</value>
	public string MissionName
	{
		get; set;
	}

	/// <summary>
	/// ミッション詳細
	/// </summary>
	/// <value>The mission text.</value>
	public string MissionText
	{
		get; set;
	}

	/// <summary>
	/// ミッションタイプ
	/// ログイン or クエストクリア
	/// </summary>
	public MissionType Type {
		get; set;
	}

	/// <summary>
	/// クエストクリアのミッションの時参照するクエストID
	/// </summary>
	public string QuestId {
		get; set;
	}

	/// <summary>
	/// ミッションクリア達成報酬
	/// </summary>
	public Item Item {
		get; set;
	}

	/// <summary>
	/// ミッションのステータス
	/// 0:未開封 1:開封済 2:受け取り可能 3:受け取り不可
	/// </summary>
	public MissionStatus Status {
		get; set;
	}

	/// <summary>
	/// ミッションの種類
	/// </summary>
	public enum MissionType {
		Login = 1,
		Quest,
	}

	/// <summary>
	/// ミッションのステータスの種類
	/// </summary>
	public enum MissionStatus {
		New,
		Read,
		Unrecive,
		Recive,
	}
	
	/// <summary>
	/// Throws if Item is null; this applies to IsOrb and GetPartsParam too.
	/// </summary>
	public bool IsParts()
	{
		return ( this.Item.Type == "parts" );
	}

	/// <summary>
	/// パーツだった場合のパーツ情報
	/// </summary>
	public PartsParamUnit GetPartsParam()
	{
		if( IsParts() )
		{
			// ItemId is cast straight to a PartsId key for the parts table.
			return Mirabex.Data.Static.PartsParam.DataList[ (PartsId)this.Item.ItemId ];
		}
		else
		{
			return null;
		}
	}
	
	public bool IsOrb()
	{
		return ( this.Item.Type == "orb" );
	}
}
