// Stand-in for the touch and gesture input plug-in's event data: a press held to charge, with its finger count and how full the charge got.
public class ChargedInfo
{
	public int fingerCount;
	/// <summary>How far the charge got, 0 to 1; 1 is a full charge.</summary>
	public float percent;

	public ChargedInfo(int fingerCount, float percent)
	{
		this.fingerCount = fingerCount;
		this.percent = percent;
	}
}
