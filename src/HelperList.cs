using System;

namespace Mirabex
{
/// <summary>
/// 助っ人キャラ一覧
/// </summary>
[System.Serializable]
public class HelperList {
	
	public enum SortType {
		None,
	}	
	public HelperList() {
		Reset();
	}

	/// <summary>
	/// Unitリスト
	/// </summary>
	public HelperUserInfo[] HelperUserInfoList {
		get; set;
	}

	public void Reset() {
		HelperUserInfoList		= null;
	}
	
	/// <summary>
	/// ソートしたリストを取得
	/// </summary>
	/// <param name="type">Type.</param>
	public HelperUserInfo[] getList( SortType type ) {
		// Only None is defined, and it returns the stored array as-is; any other value gives null.
		switch( type ) {
		case SortType.None:
			return HelperUserInfoList;
		}
		return null;
	}
}
}
