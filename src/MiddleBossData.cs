/// <summary>
/// Marks a sub-boss; it adds nothing to MonsterData.
/// </summary>
public interface MiddleBossData : MonsterData
{
}
