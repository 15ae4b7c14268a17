/// <summary>
/// ボス撃破時に分散して落ちるアイテム
/// </summary>
public class SpreadDropItemInfo
{
	public SpreadDropItemInfo()
	{
		DropItemType = DropItemType.non;
	}

	public DropItemType DropItemType { get; set; }

	/// <summary>
	/// money: amount, parts: PartsId, character: CharaId
	/// </summary>
	public int DropItemParam { get; set; }
}
