/// <summary>
/// Values start at 1; 0 is not a defined member.
/// </summary>
public enum ReflectType
{
	Reflect	= 1,	/// 跳ね返る
	Through	= 2	/// 通過する
}
