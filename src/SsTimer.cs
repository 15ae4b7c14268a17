/*
 * Static stopwatch on real time since startup: StartTimer records one shared start, then EndTimer
 * logs and ElapsedTime returns milliseconds since it.
 */
using UnityEngine;

public class SsTimer
{
	static float	_startTime;

	public	SsTimer()
	{}

	public	static void	StartTimer()
	{
        _startTime = Time.realtimeSinceStartup;
	}

	public	static void	EndTimer(string label)
	{
		float	t = (Time.realtimeSinceStartup - _startTime) * 1000;
		Debug.Log(label + ": " + t.ToString("F4") + "msec");
	}

	public	static float	ElapsedTime()
	{
		float	t = (Time.realtimeSinceStartup - _startTime) * 1000;

		return t;
	}
}
