/// <summary>
/// お知らせで渡す個々のアイテム
/// </summary>
public class Item : BaseItem {

	public Item() {
	}
	
	/// <summary>
	/// アイテムの種類
	/// </summary>
	public string Type
	{
		get; set;
	}
	
	/// <summary>
	/// アイテムID
	/// </summary>
	public int ItemId
	{
		get; set;
	}
	
	/// <summary>
	/// アイテム名(メッセージウィンドウ出力専用)
	/// </summary>
	public string ItemName
	{
		get; set;
	}
	
	/// <summary>
	/// アイテム数
	/// </summary>
	public int ItemNum
	{
		get; set;
	}
}
