/// <summary>
/// エネミー パラメータ（雑魚）
/// </summary>
using System.Collections.Generic;

/// <summary>
/// Map of regular enemy settings keyed by EnemyId. The constructor creates it empty.
/// </summary>
public class EnemyParamList
{
	public EnemyParamList()
	{
		List = new Dictionary<EnemyId, EnemyParam>();
	}

	//--------------------------------------------------
	public Dictionary<EnemyId, EnemyParam> List{ get; set; }
}
