/*
 * Exception that can carry a URL beside its message; ConnectBase opens that URL when a request
 * fails.
 */
using System;

public class MirabexNetworkException : Exception
{
    public string Url { get; private set; }

	public MirabexNetworkException() { }
	public MirabexNetworkException(string message) : base(message) { }
	public MirabexNetworkException(string message, string url) : base(message) { Url = url; }
	public MirabexNetworkException(string message, Exception inner) : base(message) { }
}
