/// 再生方向
public enum SsAnimePlayDirection
{
	/// <summary>
	/// Forward is 0; the round-trip modes alternate direction.
	/// </summary>
	Forward = 0,				///< 正方向
	Reverse,					///< 逆方向
	RoundTrip,					///< 往復(→←→)
	ReverseRoundTrip			///< 逆往復(←→←)
};
