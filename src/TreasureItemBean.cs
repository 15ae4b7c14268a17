using UnityEngine;

/// <summary>
/// 宝箱からもらえるアイテム情報を保持する.
/// </summary>
public class TreasureItemBean {
	/** アイテムタイプ.*/
	private DropItemType itemType;

	/** アイテムパラメータ.*/
	private int itemParam;

	/// <summary>
	/// How param is read depends on the drop item type.
	/// </summary>
	public TreasureItemBean(DropItemType type, int param) {
		itemType = type;
		itemParam = param;
	}

	/// <summary>
	/// アイテムタイプ.
	/// </summary>
	public DropItemType DropItemType { get { return itemType; } set { itemType = value; } }

	/// <summary>
	/// アイテムパラメータ.
	/// </summary>
	public int DropItemParam { get { return itemParam; } set { itemParam = value; } }
}
