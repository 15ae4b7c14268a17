using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads comma separated text row by row. A field in double quotes may hold separators and line
/// breaks, and "" inside it stands for one quote. Empty lines are skipped, and with a white space
/// separator (as in the asset profiles) a run of it separates once.
/// </summary>
public class CSVReader
{
	[Flags]
	public enum Options
	{
		None = 0,
		/// <summary>Rows come out ordered by their text (ordinal) instead of in file order.</summary>
		Sort = 1,
	}

	public static readonly char[] DefaultSeparator = { ',' };

	public static IEnumerable<string[]> Parser(string text)
	{
		return Parser(text, DefaultSeparator, Options.None);
	}

	public static IEnumerable<string[]> Parser(string text, char[] separator, Options options)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool wasQuoted = false;
		text = text ?? string.Empty;

		for (int i = 0; i <= text.Length; ++i) {
			char c = (i < text.Length) ? text[i] : '\n';
			if (quoted) {
				if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') {
					field.Append('"');
					++i;
				} else if (c == '"') {
					quoted = false;
				} else if (i < text.Length) {
					field.Append(c);
				} else {
					// An unclosed quote ends with the text.
					quoted = false;
					--i;
				}
			} else if (c == '"' && field.Length == 0 && !wasQuoted) {
				quoted = true;
				wasQuoted = true;
			} else if (Array.IndexOf(separator, c) >= 0) {
				// A run of white space separators counts as one.
				if (char.IsWhiteSpace(c) && field.Length == 0 && !wasQuoted) {
					continue;
				}
				row.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
				field.Length = 0;
				wasQuoted = false;
			} else if (c == '\n' || c == '\r') {
				bool trailingSpace = i > 0 && char.IsWhiteSpace(text[i - 1]) && Array.IndexOf(separator, text[i - 1]) >= 0;
				if (field.Length > 0 || wasQuoted || (row.Count > 0 && !trailingSpace)) {
					row.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
				}
				// A line holding only white space counts as empty.
				if (row.Count > 1 || (row.Count == 1 && (row[0].Length > 0 || wasQuoted))) {
					rows.Add(row);
				}
				row = new List<string>();
				field.Length = 0;
				wasQuoted = false;
			} else {
				field.Append(c);
			}
		}

		List<string[]> result = rows.ConvertAll(r => r.ToArray());
		if ((options & Options.Sort) != 0) {
			result.Sort((a, b) => string.CompareOrdinal(string.Join("\n", a), string.Join("\n", b)));
		}
		return result;
	}
}
