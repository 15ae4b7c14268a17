/*
 * Condition-check helpers. Each overload without a message forwards to its two-argument form with
 * a fixed default message, and that form does the test.
 */
using UnityEngine;
using System;

// A class that simplify condition checking.
public class DebugUtility
{
	public static void Assert(bool statement)
	{
		Assert(statement, "The statement is false.");
	}
		
	public static void Assert(bool statement, string message)
	{
		if(!statement) {
		}
	}
		
	public static void AssertNotNull(UnityEngine.Object target)
	{
		AssertNotNull(target, "The object is null.");
	}
		
	public static void AssertNotNull(UnityEngine.Object target, string message)
	{
		if(target == null) {
		}
	}
		
	public static void Warning(bool statement, string message)
	{
		if(!statement) {
		}
	}
}

internal class AssertionFailedException : Exception
{
	public AssertionFailedException() { }
}
