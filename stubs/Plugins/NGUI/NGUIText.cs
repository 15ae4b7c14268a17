// Stand-in for NGUI: NGUIText, the text layout helper; here only its alignment enum.
public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center }
}
