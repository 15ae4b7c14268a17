// Stand-in for the touch and gesture input plug-in's event data: a swipe and its direction.
public class SwipeInfo
{
	/// <summary>Direction in degrees, counter-clockwise from the screen's right; 270 is straight down.</summary>
	public float angle;

	public SwipeInfo(float angle)
	{
		this.angle = angle;
	}
}
