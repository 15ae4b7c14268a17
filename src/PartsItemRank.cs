/// <summary>
/// Ranks 1 to 6; Max, value 7, is one past the last.
/// </summary>
public enum PartsItemRank : int
{
	Rank1	= 1,
	Rank2	= 2,
	Rank3	= 3,
	Rank4	= 4,
	Rank5	= 5,
	Rank6	= 6,
	Max		= 7,
}
