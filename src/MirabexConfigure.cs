/*
 * Build-wide constants for the resource prefixes, release flag and version. Label gives the
 * version with dots replaced by underscores, so "2.1.3" becomes "2_1_3".
 */
using UnityEngine;

public static class MirabexConfigure
{
	public const string ResourceCDNPrefix1 = "http://dummy/";
	public const string ResourceCDNPrefix2 = "http://dummy/";

	public const bool Release = true;
	public const string BuildTag = "jenkins-NX-KO-Client-v1-Android64-27";
	public const int Revision = 0;
	public const string Version = "2.1.3";
	public const string VersionCode = "213";
	public const string BuildId = "27";

	public static string Label
	{
		get
		{
			return Version.Replace('.', '_');
		}
	}
}
