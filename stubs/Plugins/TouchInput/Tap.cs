// Stand-in for the touch and gesture input plug-in's event data: a tap and how many taps in a row.
using UnityEngine;

public class Tap
{
	public int count;
	public Vector2 pos;

	public Tap(int count, Vector2 pos)
	{
		this.count = count;
		this.pos = pos;
	}
}
