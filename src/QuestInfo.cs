/*
 * Plain holder of a solo flag and a selected quest ID.
 */
using static Mirabex.Data;

public class QuestInfo
{
	public QuestInfo()
	{
	}

	public bool IsSoloQuest { get; set; }
	public int SelectQuestId{ get; set; }

}
