using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Small helpers for development.
/// </summary>
public static class Utilitys
{
	public static class Console
	{
		/// <summary>
		/// Logs the type and name of the method that calls it.
		/// </summary>
		public static void LogCurrentMethod()
		{
			System.Reflection.MethodBase method = new StackFrame(1).GetMethod();
			Debug.Log(method.DeclaringType.Name + "." + method.Name);
		}
	}
}
