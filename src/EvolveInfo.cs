using UnityEngine;
using JsonFx.Json;

namespace Mirabex
{
/// <summary>
/// 統合結果
/// </summary>
public class EvolveInfo
{
	/// <summary>
	/// Result code and error text for an evolve request.
	/// </summary>
	public EvolveInfo()
	{
	}

	//--------------------------------------------------
	/// <summary>
	/// 統合結果
	/// </summary>
	public int Result{ get; set; }
	
	/// <summary>
	/// エラーメッセージ
	/// </summary>
	public string ErrorMessage{ get; set; }
}
}
