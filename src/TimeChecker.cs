using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Measures the time from its creation to Stop and logs it under its name.
/// </summary>
public class TimeChecker
{
	private string name;
	private Stopwatch stopwatch;

	public TimeChecker(string name)
	{
		this.name = name;
		stopwatch = Stopwatch.StartNew();
	}

	public void Stop()
	{
		stopwatch.Stop();
		Debug.Log(string.Format("{0} : {1:F3} sec", name, stopwatch.Elapsed.TotalSeconds));
	}
}
