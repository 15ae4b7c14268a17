/// <summary>
/// Player status as an int, changeable, with a check for stopping.
/// </summary>
public interface PlayerStatus
{
	int GetCurrentStatus();
	void ChangeStatus(int state);
	bool IsEnabledStop();
}
