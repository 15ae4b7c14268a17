// Stand-in for the touch and gesture input plug-in's event data: a drag, its movement since the last event and its finger count.
using UnityEngine;

public class DragInfo
{
	public Vector2 pos;
	public Vector2 delta;
	public int fingerCount;

	public DragInfo(Vector2 pos, Vector2 delta, int fingerCount)
	{
		this.pos = pos;
		this.delta = delta;
		this.fingerCount = fingerCount;
	}
}
