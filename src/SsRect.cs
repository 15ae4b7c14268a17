/// <summary>
/// 整数矩形 (ピクセル). Right and Bottom are exclusive, so Width is Right - Left.
/// </summary>
[System.Serializable]
public class SsRect
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;

	public int Width
	{
		get { return Right - Left; }
	}

	public int Height
	{
		get { return Bottom - Top; }
	}
}
