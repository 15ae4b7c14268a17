/*
 * Carries whether a serial code was accepted; it starts false.
 */
namespace Mirabex
{
	/// <summary>
	/// シリアルコード入力の結果
	/// </summary>
	public class SerialCodeResult
	{
		public SerialCodeResult()
		{
			IsSuccess = false;
		}

		public bool IsSuccess { get; set; }
	}
}
