/*
 * Per-quest progress table keyed by QuestId. get returns the stored unit, or null for a quest that
 * has no entry in DataList, so callers must handle null.
 */
using System;
using System.Collections.Generic;
using static Mirabex.Data;

namespace User
{
	public class UserQuestProgress
	{
		public UserQuestProgress ()
		{
			DataList = new Dictionary<QuestId, UserQuestProgressUnit> ();
		}

		public Dictionary<QuestId, UserQuestProgressUnit> DataList { get; set; }
	
		public UserQuestProgressUnit get (QuestId id)
		{
			if (DataList.ContainsKey (id)) {
				return DataList [id];
			}
			return null;
		}

		public class UserQuestProgressUnit
		{
			public UserQuestProgressUnit ()
			{
			}
			
			public QuestId Id { get; set; }

			public QuestProgressType Progress { get; set; }

		}
	}
}
