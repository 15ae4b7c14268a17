/// <summary>
/// Whose aim a multiplay touch data carries: the host's is Local, a client's is Remote.
/// </summary>
public enum MultiLocalRemote : int
{
	Local	= 0,	// マスタ
	Remote	= 1,	// クライアント
}
