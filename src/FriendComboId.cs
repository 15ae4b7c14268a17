/// <summary>
/// 絆コンボのID (characterparam の friendship_combo)
/// </summary>
public enum FriendComboId : int
{
}
