namespace User
{
	public class UserDeck
	{
		public UserDeck ()
		{
			Deck[] deckList = new Deck[5];
			// Builds slots 0 to 4 from DeckId.Deck1 onward, indexed by deckId-1 as the server's list is.
			for (DeckId deckId=DeckId.Deck1; (int)deckId<6; deckId++) {
				Deck deck = new Deck ();
				deck.DeckId = deckId;

				if (deckId == DeckId.Deck1) {
					deck.SlotId1 = 1;
					deck.SlotId2 = 2;
					deck.SlotId3 = 3;
				} else {
					deck.SlotId1 = 0;
					deck.SlotId2 = 0;
					deck.SlotId3 = 0;
				}
				deckList [(int)deckId - 1] = deck;
			}

			DeckList = deckList;
		}
		public Deck[] DeckList { get; set; }
		
		public Deck get (DeckId deckId)
		{
			// Only decks 1 to 5 are looked up; any other id gives null.
			if (1 <= (int)deckId && (int)deckId < 6) {
				foreach(Deck deck in DeckList) {
					if (deck.DeckId == deckId) {
						return deck;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Indexes by deckId-1, the same index the constructor and the server's list use for the decks.
		/// </summary>
		public void set (DeckId deckId, int slotId_1, int slotId_2, int slotId_3)
		{
			DeckList [(int)deckId - 1].SlotId1 = slotId_1;
			DeckList [(int)deckId - 1].SlotId2 = slotId_2;
			DeckList [(int)deckId - 1].SlotId3 = slotId_3;
		}
	}
}
