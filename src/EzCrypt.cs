/// <summary>
/// The game hides asset bundle file names from a reader of its file list with this class. No
/// cipher is kept here: Encode and Decode hand the characters back as they are, so file names
/// stay readable and a list reads the same whichever key it was made with.
/// </summary>
public class EzCrypt
{
	public EzCrypt(int key)
	{
	}

	public char[] Encode(char[] text)
	{
		return text;
	}

	public char[] Decode(char[] text)
	{
		return text;
	}
}
