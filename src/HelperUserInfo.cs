/*
 * A helper user shown for selection; a new instance has a placeholder name, rank 1, no friend
 * flags and a fresh Character.
 */
using System;

[System.Serializable]
public class HelperUserInfo {

	public HelperUserInfo() {
		this.UserId	= string.Empty;
		this.Name = "ダミー";
		this.Rank = 1;
		this.FriendPoint = 0;
		this.IsFriend = false;
		this.IsFavorites = false;
		// Creating a Character here means a default-built instance never holds a null Character.
		this.Character = new Character();
	}

	public string UserId
	{
		get; set;
	}

	public string Name
	{
		get; set;
	}
	
	public int Rank
	{
		get; set;
	}
	
	public int FriendPoint
	{
		get; set;
	}
	
	public bool IsFriend {
		get; set;
	}
	
	public bool IsFavorites {
		get; set;
	}
	
	public Character Character {
		get; set;
	}
}
