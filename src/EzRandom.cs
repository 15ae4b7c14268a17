/// <summary>
/// A small seeded generator, so a given seed always gives the same sequence.
/// </summary>
public class EzRandom
{
	private uint state = 1;

	public void SetSeed(int seed)
	{
		state = (uint)seed;
	}

	/// <summary>
	/// The next number, from 0 to int.MaxValue.
	/// </summary>
	public int Next()
	{
		// 線形合同法
		state = state * 1103515245u + 12345u;
		return (int)(state >> 1);
	}
}
