// Stand-in for NGUI: Localization, looking keys up in the "Localization" text asset (lines of
// "KEY,Text"); a key it doesn't hold comes back as it is.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string> dict;

	public static string Get(string key)
	{
		if (dict == null)
		{
			dict = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Localization") as TextAsset;
			if (asset != null)
			{
				foreach (string line in asset.text.Split('\n'))
				{
					int comma = line.IndexOf(',');
					if (comma > 0) dict[line.Substring(0, comma)] = line.Substring(comma + 1).TrimEnd('\r');
				}
			}
		}
		string val;
		return key != null && dict.TryGetValue(key, out val) ? val : key;
	}
}
