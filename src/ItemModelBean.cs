using UnityEngine;

/// <summary>
/// アイテム用の3Dモデルを取得するためのデータ構造.
/// </summary>
public class ItemModelBean {
	/** アイテムデータ.*/
	private BasicItemData data;

	/** アイテムのGameObject.*/
	private GameObject obj;

	/** マップ座標.*/
	private Vector3d position;

	/** インデックス番号.*/
	private int index;

	/** 新規の場合はtrue、エディットの場合はfalse.*/
	private bool isNew;

	/// <summary>
	/// isNew is true for a newly placed item and false when an existing one is being edited.
	/// </summary>
	public ItemModelBean(BasicItemData data, 
		GameObject obj, Vector3d position, int index, bool isNew) {
		this.data = data;
		this.obj = obj;
		this.position = position;
		this.index = index;
		this.isNew = isNew;
	}

	/// <summary>
	/// アイテムデータ.
	/// </summary>
	public BasicItemData ItemData { get { return data; } set { data = value; } }

	/// <summary>
	/// アイテムのGameObject.
	/// </summary>
	public GameObject Item { get { return obj; } set { obj = value; } }

	/// <summary>
	/// マップ座標.
	/// </summary>
	/// <value>マップ座標.</value>
	public Vector3d Position { get { return position; } set { position = value; } }

	/// <summary>
	/// インデックス番号.
	/// </summary>
	/// <value>The index.</value>
	public int Index { get { return index; } set { index = value; } }

	/// <summary>
	/// 新規の場合はtrue、エディットの場合はfalse.
	/// </summary>
	/// <value><c>true</c> if is new; otherwise, <c>false</c>.</value>
	public bool IsNew { get { return isNew; } set { isNew = value; } }
}
