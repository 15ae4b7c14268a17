/// <summary>
/// 起動時情報. startup_info writes its values straight into UserStatus and
/// DataVersionInformation, so this holder keeps nothing of its own.
/// </summary>
public class DataStartupInfo
{
	public DataStartupInfo()
	{
	}
}
