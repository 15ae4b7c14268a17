/*
 * Starts with five characters in slots 1 to 5, each with a matching character id and identical
 * stats. getSlotId scans the array and returns the first character in that slot, or null.
 */
namespace User
{
	public class UserCharacter
	{
		public UserCharacter ()
		{
			CharacterList = null;

			Character[] characterList = new Character[5];
			
			for (int i=0; i<5; i++) {
				Character chara = new Character ();

				chara.SlotId = (i + 1);
				chara.CharaId = i + 1;
				chara.HitPoint = 1000;
				chara.AttackPoint = 2000;
				chara.SpeedPoint = 3000;
				chara.LuckPoint = 1;
				chara.Level = 1;

				characterList [i] = chara;
			}
			
			CharacterList = characterList;
		}
		
		public Character[] CharacterList { get; set; }
		
		public Character getSlotId (int slotId)
		{
			foreach(Character chara in CharacterList)
			{
				if (chara.SlotId == slotId)
				{
					return chara;
				}
			}
			return null;
		}
	}
}
