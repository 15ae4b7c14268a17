namespace Mirabex
{
	/// <summary>
	/// ショップの商品一覧 (shopparam)
	/// </summary>
	public class DataShopInfo
	{
		public DataShopInfo()
		{
			ProductInfoList = null;
		}

		public ProductInfo[] ProductInfoList { get; set; }

		/// <summary>
		/// ショップ id の商品、無ければ null
		/// </summary>
		public ProductInfo Get(int id)
		{
			if (ProductInfoList != null) {
				foreach (ProductInfo info in ProductInfoList) {
					if (info.Id == id) {
						return info;
					}
				}
			}
			return null;
		}
	}
}
