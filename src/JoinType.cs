/// <summary>
/// Internal join modes numbered 0 to 3, starting at CreateGame.
/// </summary>
internal enum JoinType
{
	CreateGame,
	JoinGame,
	JoinRandomGame,
	JoinOrCreateOnDemand
}
