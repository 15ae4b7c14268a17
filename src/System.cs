/// <summary>
/// Turns a PlatformType into a one-letter code by its integer value, and GetPlatform always returns
/// android.
/// </summary>
public static class PlatformTypeExtension {
    public static string ToStringShort(this PlatformType type) {
        string[] str =  {"i" , "a", "p" };
        return (str[(int)type]);
    }
}

public class SystemSetting {

    public static PlatformType GetPlatform()
	{
        return(PlatformType.android);
	}
}
