// Stand-in for the touch and gesture input plug-in's event data: a two-finger rotation.
public class RotateInfo
{
	/// <summary>Degrees turned since the last event.</summary>
	public float magnitude;

	public RotateInfo(float magnitude)
	{
		this.magnitude = magnitude;
	}
}
