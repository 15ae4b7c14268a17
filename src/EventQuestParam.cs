/*
 * Event quest parameters. It adds nothing to QuestParam beyond its own type.
 */
using static Mirabex.Data;
using UnityEngine;


public class EventQuestParam : QuestParam
{
	public EventQuestParam()
	{
	}
}
