/// <summary>
/// Marks an ordinary enemy; it adds nothing to MonsterData.
/// </summary>
public interface MinnowData : MonsterData
{
}
