// Stand-in for the Noah ad-offer SDK (NoahUnity.Noah): no ad network here, so Connect fails and no offer or banner is shown.
namespace NoahUnity
{
	public class Noah
	{
		public enum Orientation { Portrait, Landscape }

		public enum BannerEffect { NONE, FADEIN }

		public enum BannerSize { TEXT_NORMAL_TEXT_ONLY }

		static Noah instance;

		public static Noah Instance
		{
			get { return instance ?? (instance = new Noah()); }
		}

		public bool DebugMode;
		public string Guid;

		public void SetDebugMode(bool flag)
		{
			DebugMode = flag;
		}

		/// <summary>There is no ad server to reach, so the connection is refused.</summary>
		public bool Connect(string consumerKey, string secretKey, string actionId)
		{
			return false;
		}

		public void Commit(string actionId)
		{
		}

		public void SetGUID(string guid)
		{
			Guid = guid;
		}

		public bool GetOfferFlag()
		{
			return false;
		}

		public void Offer(string guid, Orientation orientation)
		{
		}

		public void SetBannerEffect(BannerEffect effect)
		{
		}

		public void ShowBannerView(BannerSize size, float x, float y)
		{
		}

		public void CloseBanner()
		{
		}

		public void Suspend()
		{
		}

		public void Resume()
		{
		}
	}
}
