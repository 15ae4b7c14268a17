/// <summary>
/// Rarity ids 1 to 6, N through SRp; Max, value 7, follows them.
/// </summary>
public enum RarityId : int
{
	N		= 1,
	Np		= 2,
	R		= 3,
	Rp		= 4,
	SR		= 5,
	SRp		= 6,
	Max		= 7,
}
