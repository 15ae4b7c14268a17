/// <summary>
/// The result in a multiplay tanka data; MultiTankaController sends 0 for a failed tanka and 1 for
/// a passed one.
/// </summary>
public enum TankaJudge : int
{
	Fail	= 0,
}
