/*
 * Collects debug messages into a rolling buffer of the latest 30 lines, each with a severity
 * prefix, which GetLogText returns as one string; most methods also forward the message to the
 * Unity console. Each logging method checks LogEnable and a minimum LogLevel, then cuts the text
 * to logLimit characters and hands it to AddLogText. LogLevel 1 keeps only errors, 2 adds warnings
 * and 3 adds plain logs. WriteLine and FatalError skip both checks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;			// AddLog.


/////////////////////////////////////////////////////////////////
/// class Console
///
/// ログ出力場
/////////////////////////////////////////////////////////////////
public static class Console {
	// UnityConsoleのログ上限
	private const int logLimit = 15384;
	/// <summary>
	/// Shared by every logging call. AddLogText creates it on first use, and Initialize replaces
	/// it, which discards all earlier lines.
	/// </summary>
	private static System.Collections.Generic.List<string> logTextList;

	#region property methods
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static void LogCurrentMethod()
	{
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static void LogCurrentMethodStack()
	{
		StackTrace st = new StackTrace();
	}

	static bool logEnable = true;
	public static bool LogEnable {
		get { return logEnable; }
		set { logEnable = value; }
	}

	public static bool BattleTestMode {
		get; set;
	}

	private static void AddLogText(string str)
	{
		if (logTextList == null) {
			logTextList = new System.Collections.Generic.List<string>();
		}
		logTextList.Add(str);
		// システム予約で1フレーム30個のログが溜まるので30行以上出すには溜める必要がある.
		// ついでに1ケタError出たりとかもあるのでただの表示用増やすのやめとく
		if (30 < logTextList.Count) {
			logTextList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Joins the buffered lines oldest first, each followed by a newline, so lines a and b give a,
	/// newline, b, newline; both branches produce the same shape. An empty buffer gives an empty
	/// string.
	/// </summary>
	public static string GetLogText()
	{
		string text = string.Empty;
		foreach (string s in logTextList) {
			if (string.IsNullOrEmpty(text) == false) {
				text += s + "\n";
			} else {
				text = s + "\n";
			}
		}
		return text;
	}

	/// ログの記録を開始する準備を行います
	/// @param  若いほど、重要度の高いログのみが記録されます。
	/// @param  0     記録しない
	/// @param  1     エラー
	///
	static int logLevel = 1;
	public static int LogLevel {
		get { return logLevel; }
		set { logLevel = value; }
	}

	public static void Initialize()
	{
		logTextList = new System.Collections.Generic.List<string>();
	}

	/// <summary>
	/// Without MIRABEX_DEBUG defined, the compiler removes calls to these methods, including
	/// evaluation of their arguments.
	/// </summary>
	[Conditional("MIRABEX_DEBUG")]
	public static void Log(object message)
	{
		if (logEnable == false)			return;
		// Plain logs need LogLevel 3 or more, so with the default of 1 they are dropped.
		if (Console.LogLevel < 3)			return;

		string str = message.ToString();
		if( str.Length > logLimit ) {
			// Remove(logLimit) keeps only the first logLimit characters.
			str = str.Remove( logLimit ); 
		}

		AddLogText("[FFFFFF]" + str);
	}
	[Conditional("MIRABEX_DEBUG")]
	public static void Log2(object message)
	{
		if (logEnable == false)			return;
		if (Console.LogLevel < 3)			return;

		string str = message.ToString();
		if (str.Length > logLimit) {
			str = str.Remove(logLimit);
		}

		AddLogText("[F0F0F0]" + str);
		// Unlike Log(object), this overload also writes to the Unity console.
		UnityEngine.Debug.Log(str);
	}

	[Conditional("MIRABEX_DEBUG")]
	public static void Log(object message, UnityEngine.Object context)
	{
		if (logEnable == false)			return;
		if (Console.LogLevel < 3)			return;

		string str = message.ToString();
		if (str.Length > logLimit) {
			str = str.Remove(logLimit);
		}

		AddLogText("[FFFFFF]" + message);
	}
	#endregion

	#region method
	[Conditional("MIRABEX_DEBUG")]
	public static void WriteLine(string format, params object[] args)
	{
		string message = format;
		// Only literal {0}, {1}… tokens are replaced, each occurrence by the argument's
		// ToString(). Format specifiers such as {0:N2} are left as they are. For example, "hp
		// {0}/{1}" with 5 and 10 gives "hp 5/10".
		for(int i = 0; i < args.Length; i ++) {
			message = message.Replace("{" + i.ToString() + "}", args[i].ToString() );
		}
		
		// WriteLine ignores LogEnable and LogLevel; BattleTestMode is its only off switch, and it
		// is checked after the substitution.
		if (BattleTestMode) {
			return;
		}

		string str = message.ToString();
		if( str.Length > logLimit ) {
			str = str.Remove( logLimit ); 
		}

		AddLogText("[FFFFFF]" + str);
		UnityEngine.Debug.Log(str);
	}

	[Conditional("MIRABEX_DEBUG")]
	public static void Write(string format, params object[] args)
	{
		
	}

	[Conditional("MIRABEX_DEBUG")]
	public static void LogWarning(object message)
	{
		if (logEnable == false)				return;
		// Warnings pass at LogLevel 2 or higher.
		if (Console.LogLevel < 2)			return;

		string str = message.ToString();
		if( str.Length > logLimit ) {
			str = str.Remove( logLimit ); 
		}

		AddLogText("[FFFF00]" + str);
		UnityEngine.Debug.LogWarning(str);
	}

	[Conditional("MIRABEX_DEBUG")]
	public static void LogWarning(object message, UnityEngine.Object context)
	{
		if (logEnable == false)				return;
		if (Console.LogLevel < 2)			return;

		string str = message.ToString();
		if( str.Length > logLimit ) {
			str = str.Remove( logLimit ); 
		}

		AddLogText("[FFFF00]" + str);
		UnityEngine.Debug.LogWarning(str, context);
	}

	[Conditional("MIRABEX_DEBUG")]
	public static void LogError(object message)
	{
		if (logEnable == false) return;
		// Errors pass at any LogLevel of 1 or more; a level of 0 silences them too.
		if (Console.LogLevel < 1)			return;

		string str = message.ToString();
		if( str.Length > logLimit ) {
			str = str.Remove( logLimit ); 
		}

		AddLogText("[FF0000]" + str);
		UnityEngine.Debug.LogError(str);
	}
	[Conditional("MIRABEX_DEBUG")]
	public static void LogError(object message, UnityEngine.Object context)
	{
		if (logEnable == false)				return;
		if (Console.LogLevel < 1)			return;

		string str = message.ToString();
		if( str.Length > logLimit ) {
			str = str.Remove( logLimit ); 
		}

		AddLogText("[FF0000]" + str);
		UnityEngine.Debug.LogError(str, context);
	}
	
	// 開発ビルドでも処理を持続して欲しいので
	[Conditional("MIRABEX_DEBUG")]
	public static void FatalError(string message)
	{
		// There is no LogEnable or LogLevel check here, so fatal errors are buffered and logged
		// whenever MIRABEX_DEBUG is defined.
		string str = message.ToString();
		if (str.Length > logLimit) {
			str = str.Remove(logLimit); 
		}
		AddLogText("[FF0000]" + str);
		UnityEngine.Debug.LogError(str);
	}
	#endregion
}
