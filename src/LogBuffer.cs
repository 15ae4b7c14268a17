using System.Collections.Generic;

/// <summary>
/// Keeps the last lines of a log, up to its capacity; older lines fall out first.
/// </summary>
public class LogBuffer
{
	private int capacity;
	private Queue<string> lines = new Queue<string>();

	public LogBuffer(int capacity)
	{
		this.capacity = capacity;
	}

	public void Add(string text)
	{
		lines.Enqueue(text);
		while (lines.Count > capacity) {
			lines.Dequeue();
		}
	}

	public void Reset()
	{
		lines.Clear();
	}
}
