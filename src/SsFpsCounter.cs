/*
 * Counts frames in Update, and each time more than half a second of real time has passed it stores
 * frames divided by elapsed time in fps. OnGUI shows that value with two decimals.
 */
using UnityEngine;

public class SsFpsCounter : MonoBehaviour
{
	private double lastInterval;
	private int frames = 0;
	private float fps;
	private float updateInterval = 0.5f;

	public void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}

	public void OnGUI()
	{
		GUILayout.Label( "" + fps.ToString("f2") );
	}

	public void Update()
	{
		frames++;
		float timeNow = Time.realtimeSinceStartup;
		if( timeNow > lastInterval + updateInterval )
		{
			// For example, 30 frames over 0.52 s gives about 57.69.
			fps = (float)( frames / ( timeNow - lastInterval ) );
			frames = 0;
			lastInterval = timeNow;
		}
	}
}
