/// <summary>
/// Own is 0 and All is 1, per the member comments.
/// </summary>
public enum ItemEffectiveRange : int
{
	Own	= 0,	//自分
	All	= 1,	//全体
}
