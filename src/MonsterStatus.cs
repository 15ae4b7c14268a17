/// <summary>
/// Status as an int, changeable, with checks for thrust, damage and stopping.
/// </summary>
public interface MonsterStatus
{
	int GetCurrentStatus();
	void ChangeStatus(int state);
	bool IsAvailableThrust();	// 突き進むことができるか
	bool IsAvailableDamage();	// ダメージを受けることができるか
	bool IsEnabledStop();		// 止まることができるか
}
