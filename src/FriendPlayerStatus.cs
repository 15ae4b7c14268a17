/*
 * Holds a friend's ID, name, rank and character, and turns the time since their last update into a
 * relative label.
 */
using System;

public class FriendPlayerStatus
{
	public FriendPlayerStatus()
	{
		this.Character = new Character();
	}

	public string UserID{ get; set; }
	public string UserName{ get; set; }
	public DateTime updateDate{get;set;}
	public int Rank{get;set;}
	public Character Character{ get; set; }

	public string GetLastLoginTimeStr()
	{
		// Only the largest nonzero unit is shown; under a minute, or an update time in the future,
		// falls through to the zero-minute label.
		TimeSpan t = DateTime.Now - this.updateDate;

		if (0 < t.Days) {
			return t.Days + "日前";
		} else if (0 < t.Hours) {
			return t.Hours + "時間前";
		} else if (0 < t.Minutes) {
			return t.Minutes + "分前";
		}
		return "0分前";
	}
}
