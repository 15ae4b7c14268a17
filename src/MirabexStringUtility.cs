/*
 * Removes eight-character spans that open with '[' and close with ']' from text. Every copy of a
 * span is replaced, and the method recurses on the shorter string.
 */
using UnityEngine;

public class MirabexStringUtility : MonoBehaviour
{
    /// <summary>
	/// テキストデータのタグ外切りを行う
	/// </summary>
	public static string Hyphenation(string data)
	{
		string result = data;
		
		for (int i = 0; i < data.Length; i++) {
			char special = data[i];
			if (IsSpecial (special)) {
				// A '[' closer than eight characters to the end, or one whose eighth character is
				// not ']', stops the whole scan. For example, "[ff0000]Hi[-]" returns "Hi[-]".
				if (i + 8 > data.Length) {
					break;
				}
				string remove = data.Substring (i, 8);
				for (int j = 0; j < remove.Length - 1; j++) {
					special = remove[j];
					if (!IsNumOrChar (special)) {
						break;
					}
				}
				if (!IsSpecialEnd (remove [remove.Length - 1])) {
					break;
				}
				result = Hyphenation (data.Replace (remove, ""));
			}
		}
		return result;
	}
	
	public static bool IsSpecial(char c)
	{
		return '[' == c;
	}
	
	public static bool IsSpecialEnd(char c)
	{
		return ']' == c;
	}
	
	public static bool IsNumOrChar(char c)
	{
		return  ('A' <= c && 'F' >= c) ||
            ('a' <= c && 'f' >= c) ||
            ('0' <= c && '9' >= c);
    }
}
