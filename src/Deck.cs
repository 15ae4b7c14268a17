/// <summary>
/// デッキ
/// </summary>
using static Mirabex.Data;

/// <summary>
/// A deck of three character slots. Each Deck*Character property resolves its slot through
/// UserCharacter.getSlotId on every read rather than caching the result.
/// </summary>
public class Deck
{
	public Deck()
	{
	}

	//--------------------------------------------------
	public DeckId DeckId{ get; set; }
	public int SlotId1{ get; set; }
	public int SlotId2{ get; set; }
	public int SlotId3{ get; set; }

	public Character DeckFirstCharacter{ 
		get {
			return UserCharacter.getSlotId(SlotId1);
		} 
	}

	public Character DeckSecondCharacter{ 
		get {
			return UserCharacter.getSlotId(SlotId2);
		} 
	}
	
	public Character DeckThirdCharacter{ 
		get {
			return UserCharacter.getSlotId(SlotId3);
		} 
	}

	/// <summary>
	/// デッキを無効にする
	/// </summary>
	public void resetDeck()
	{
		// Deck1 always keeps its slots. Only the other decks are emptied, by zeroing all three
		// slots.
		if (DeckId != DeckId.Deck1) {
			SlotId1 = 0;
			SlotId2 = 0;
			SlotId3 = 0;
		}
	}
}
