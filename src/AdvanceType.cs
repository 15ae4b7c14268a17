/// <summary>
/// Values start at 1, and 0 is not a defined member.
/// </summary>
public enum AdvanceType
{
	Reflect		= 1,	// 反射する
	Pierce		= 2,	// 貫通する
	Thrust		= 3		// 突き出る
}
