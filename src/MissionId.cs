/// <summary>
/// ミッションのID
/// </summary>
public enum MissionId : int
{
}
