/// <summary>
/// オーブの商品一つ
/// </summary>
public class ProductInfo
{
	public ProductInfo()
	{
	}

	public int Id { get; set; }
	public string Name { get; set; }

	// 無償・有償オーブの数
	public int Num_f { get; set; }
	public int Num_p { get; set; }

	public int Price { get; set; }

	/// <summary>
	/// ストアの商品 id
	/// </summary>
	public string ProductId { get; set; }

	public int ResultsPointId { get; set; }
}
