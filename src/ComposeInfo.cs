using UnityEngine;
using JsonFx.Json;
using static Mirabex.Data;

namespace Mirabex
{
/// <summary>
/// 統合結果
/// </summary>
public class ComposeInfo
{
	/// <summary>
	/// SourceCharacter is never null after construction.
	/// </summary>
	public ComposeInfo()
	{
		SourceCharacter = new Character();
	}

	//--------------------------------------------------
	/// <summary>
	/// 統合結果
	/// </summary>
	public int Result{ get; set; }

	/// <summary>
	/// レベルアップしたか
	/// </summary>
	public int IsLevelup{ get; set; }

	/// <summary>
	/// そのキャラの最大レベルか
	/// </summary>
	public int IsMaxLevel{ get; set; }

	/// <summary>
	/// 成功を失敗したか
	/// </summary>
	public int IsSuccess{ get; set; }
	
	/// <summary>
	/// 生命力最大か
	/// </summary>
	public int IsBonusMaxHp{ get; set; }
	
	/// <summary>
	/// 攻撃力最大か
	/// </summary>
	public int IsBonusMaxAtk{ get; set; }
	
	/// <summary>
	/// 移動量最大か
	/// </summary>
	public int IsBonusMaxSpeed{ get; set; }	

	public int IsBonusMaxLuck{ get; set; }	

	/// <summary>
	/// エラーメッセージ
	/// </summary>
	public string ErrorMessage{ get; set; }

	/// <summary>
	/// 素材キャラ
	/// </summary>
	public Character SourceCharacter{ get; set; }
}
}
