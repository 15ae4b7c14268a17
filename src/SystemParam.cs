/// <summary>
/// クライアント側のシステム設定。サーバーの振り分け先は redirectServer ブロックで入る
/// </summary>
public class SystemParam
{
	public SystemParam()
	{
		// Built from the version code, for example "213" gives 213.
		ClientRevision = int.Parse(MirabexConfigure.VersionCode);
		ApplicationServer = string.Empty;
		ResourceServer = string.Empty;
	}

	//--------------------------------------------------
	public int ClientRevision { get; set; }			// クライアントのリビジョン
	public string ApplicationServer { get; set; }	// redirectServer の app
	public string ResourceServer { get; set; }		// redirectServer の resource
}
