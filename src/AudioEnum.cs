/// <summary>
/// Music names; the name of a member is the name of its track.
/// </summary>
public enum AudioEnum
{
	Bgm05,
}
