/// <summary>
/// Direction values 0 to 5: none, four sides clockwise from Top, then Random.
/// </summary>
public enum DamageWallDir : int
{
	none		= 0,	//─
	Top			= 1,	//↑
	Right		= 2,	//→
	Bottom		= 3,	//↓
	Left		= 4,	//←
	Random		= 5		//ランダム
}
