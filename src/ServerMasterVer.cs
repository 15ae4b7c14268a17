/*
 * Keeps one version number per master table name; the table starts empty, so a name the server
 * never sent has no entry.
 */
using System.Collections.Generic;

/// <summary>
/// サーバーのマスターバージョン (servermasterver)。表の名前ごとの版で、ログイン時にそのまま送り返す
/// </summary>
public class ServerMasterVer
{
	public ServerMasterVer()
	{
		DataList = new Dictionary<string, int>();
	}

	//--------------------------------------------------
	public Dictionary<string, int> DataList { get; set; }
}
