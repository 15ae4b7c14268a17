/// <summary>
/// The status of a multiplay continue data: the host sends 0 when the party gives up and 1 when it
/// continues, so a status below NEXT_RAID is a loss.
/// </summary>
public enum MultiplayAttackResultStatus : int
{
	NEXT_RAID	= 1,
}
