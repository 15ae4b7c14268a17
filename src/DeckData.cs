/*
 * Stores several decks as a list of character lists. GetDeck and SetDeck index existing slots
 * only, so an index outside the list throws.
 */
using System.Collections.Generic;
public class DeckData
{
	private List<List<BasicCharacterData>> deckList;
	
	public DeckData()
	{
		this.deckList = new List<List<BasicCharacterData>>();
	}
	
	public DeckData(List<List<BasicCharacterData>> deckList)
	{
		this.deckList = deckList;
	}
	
	public List<BasicCharacterData> GetDeck (int index)
	{
		return this.deckList [index];
	}
	
	public void SetDeck (int index, List<BasicCharacterData> list)
	{
		this.deckList [index] = list;
	}
	
}
