/*
 * Registers this component as Toolbox.StopWatch on Start, so other managers can call its ShowLog
 * marks.
 */
using UnityEngine;

public class GarbezaStopWatch : MonoBehaviour 
{
	public long beforeMilliseconds;

	public long Milliseconds
	{
		get{return (long)0;}
	}
	public int Seconds
	{
		get{return 0;}
	}



	public void Start()
	{
		Toolbox.StopWatch   = this;
	}

	public void Stop()
	{}

	public void ShowLog( string text )
	{}
}
