/// <summary>
/// The memory in use by managed allocations, for the debug display.
/// </summary>
public static class AllocMem
{
	public static string Text { get; private set; }

	public static void CalcMemory()
	{
		Text = string.Format("Alloc(MB) :{0:F3}", System.GC.GetTotalMemory(false) / 1024.0f / 1024.0f);
	}
}
