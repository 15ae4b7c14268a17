using System.Collections.Generic;

/// <summary>
/// サーバーから来るシステムパラメータ (systemparam)。id と文字列の値の組
/// </summary>
public class ServerSystemParam
{
	/// <summary>
	/// 名前がそのまま id になるもの
	/// </summary>
	public enum Type
	{
		characterbox_max,			// キャラボックスの上限
		google_play_url,			// ストアのページ
		invite_off_version,			// このリビジョンから招待を出さない
		offer_off_version,			// このリビジョンから提供企業誘導を出さない
		push_off_version,			// このリビジョンからPush通知を出さない
		multi_lobby_search_range,	// マルチロビーの検索範囲
	}

	public ServerSystemParam()
	{
		DataList = new Dictionary<string, string>();
	}

	//--------------------------------------------------
	public Dictionary<string, string> DataList { get; set; }

	/// <summary>
	/// Throws KeyNotFoundException when the server did not send the id.
	/// </summary>
	public string getParam(string key)
	{
		return DataList[key];
	}

	public string getParam(Type key)
	{
		return getParam(key.ToString());
	}

	/// <summary>
	/// The id must be present and hold an integer.
	/// </summary>
	public int getInt(Type key)
	{
		return int.Parse(getParam(key));
	}

	/// <summary>
	/// An id the server did not send gives default_param.
	/// </summary>
	public int getInt(string key, int default_param)
	{
		string param;
		if (!DataList.TryGetValue(key, out param)) {
			return default_param;
		}
		return int.Parse(param);
	}
}
