/// <summary>
/// Marks a boss's shield; it adds nothing to MonsterData.
/// </summary>
public interface ShieldData : MonsterData
{
}
