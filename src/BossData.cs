/// <summary>
/// Monster data that adds a settable Anger flag for a boss.
/// </summary>
public interface BossData : MonsterData
{
	bool Anger { get; set; }

}
