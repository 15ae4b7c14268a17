/// <summary>
/// Names used by the screens.
/// </summary>
public class Define
{
	/// <summary>
	/// Names of bundles and of their assets; the name of a member is the name itself.
	/// </summary>
	public enum KPartsBundleName
	{
		Bgm02,
		MirabexCardAtlasTexture,
	}
}
