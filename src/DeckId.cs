/// <summary>
/// Deck numbers 1 to 5; Max, value 6, is one past the last.
/// </summary>
public enum DeckId
{
	Deck1	= 1,
	Deck2	= 2,
	Deck3	= 3,
	Deck4	= 4,
	Deck5	= 5,
	Max		= 6,
}
