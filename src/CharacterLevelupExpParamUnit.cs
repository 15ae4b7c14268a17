/// <summary>
/// One row of the experience table: level, rarity, the experience needed for the next level, and
/// the cumulative total.
/// </summary>
public class CharacterLevelupExpParamUnit
{
	public CharacterLevelupExpParamUnit()
	{
	}

	//--------------------------------------------------
	public int Level{ get; set; }
	public RarityId RarityId{ get; set; }
	public int NextExp{ get; set; }
	public int TotalExp{ get; set; }
}
