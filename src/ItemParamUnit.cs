using System;


/// <summary>
/// 個々のアイテムのパラメータ
/// </summary>
[Serializable]
public class ItemParamUnit {
	public ItemParamUnit() {
	}
	
	/// <summary>
	/// アイテムID
	/// </summary>
	public int Id {
		get; set;
	}

	/// <summary>
	/// レート
	/// ガチャのみ
	/// </summary>
	public int Rate {
		get; set;
	}
}
