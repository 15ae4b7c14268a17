/// <summary>
/// Byte-sized matchmaking modes: FillRoom 0, SerialMatching 1, RandomMatching 2.
/// </summary>
public enum MatchmakingMode : byte
{
	FillRoom,
	SerialMatching,
	RandomMatching
}
