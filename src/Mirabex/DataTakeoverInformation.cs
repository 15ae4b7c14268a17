using System;

namespace Mirabex
{
	/// <summary>
	/// 引き継ぎコードの発行と入力の結果
	/// </summary>
	public class DataTakeoverInformation
	{
		/// <summary>
		/// takeover_check and takeover_decide send the number; takeover_issue sets ok or error, and ok
		/// is success under another name, as the issue screen checks for success.
		/// </summary>
		public enum ResultType
		{
			error = 0,
			success = 1,
			timeout = 2,
			ok = success,
		}

		public DataTakeoverInformation()
		{
			Code = string.Empty;
			Resut = ResultType.error;
		}

		/// <summary>
		/// 発行した引き継ぎコードと有効期限
		/// </summary>
		public string Code { get; set; }
		public DateTime LimitDate { get; set; }

		public ResultType Resut { get; set; }

		/// <summary>
		/// 引き継ぎ元のプレイヤー名とランク
		/// </summary>
		public string Name { get; set; }
		public int Rank { get; set; }
	}
}
