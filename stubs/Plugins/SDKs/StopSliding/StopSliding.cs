// Stand-in for the StopSliding device plug-in (turns off the phone's screen-edge slide gestures): there is no device here, so Stop only counts its calls.
public static class StopSliding
{
	public static int StopCount;

	public static void Stop()
	{
		StopCount++;
	}
}
