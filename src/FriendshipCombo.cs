/// <summary>
/// Plain record of one friendship combo: id, name, type, level, damage, description text, sprite
/// name and a parameter string. All values are settable and it has no logic.
/// </summary>
public class FriendshipCombo
{
	public FriendshipCombo()
	{
	}

	//--------------------------------------------------
	public int FriendshipComboId{ get; set; }

	public string FriendshipComboName{ get; set; }

	public int FriendshipComboType{ get; set; }

	public int FriendshipComboLevel{ get; set; }

	public int FriendshipComboDamage{ get; set; }

	public string FrienshipComboInfo{ get; set; }

	public string FrienshipComboSpriteName{ get; set; }

	public string FriendshipComboParams{ get; set; }
}
