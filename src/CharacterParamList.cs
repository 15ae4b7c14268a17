/// <summary>
/// キャラクター パラメータ
/// </summary>
using System.Collections.Generic;


/// <summary>
/// The master character table, keyed by CharaId.
/// </summary>
public class CharacterParamList
{
	public CharacterParamList()
	{
		//ダミーデータを先に入れておく。ダミーデータなキャラはMstの方で定義されなかったらそのキャラは存在してないキャラになる
		List = new Dictionary<CharaId, CharacterParam>();
		// Placeholders are seeded for ids 1 to 3 only. A later Add for these ids throws on the
		// duplicate key, while assigning through the indexer replaces them.
		List.Add((CharaId)1, new CharacterParam((CharaId)1));
		List.Add((CharaId)2, new CharacterParam((CharaId)2));
		List.Add((CharaId)3, new CharacterParam((CharaId)3));

	}

	//--------------------------------------------------
	public Dictionary<CharaId, CharacterParam> List{ get; set; }
}
