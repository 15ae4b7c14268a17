/// <summary>
/// 売却価格の一行。RarityId が 0 の行はキャラ指定
/// </summary>
public class SellRateParamUnit
{
	public SellRateParamUnit()
	{
	}

	public int id { get; set; }
	public RarityId RarityId { get; set; }
	public string CharaId { get; set; }
	public int Money { get; set; }
}
