// Stand-in for the touch and gesture input plug-in's event data: a pinch.
public class PinchInfo
{
	/// <summary>Change in finger distance since the last event; positive when the fingers spread.</summary>
	public float magnitude;

	public PinchInfo(float magnitude)
	{
		this.magnitude = magnitude;
	}
}
