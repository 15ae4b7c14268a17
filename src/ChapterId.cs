/// <summary>
/// 章のID (questchapterparam / eventquestchapterparam の id)
/// </summary>
public enum ChapterId : int
{
}
