using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The game's texts: after the start (the download merged into the pre-installed texts) each text key that src/ and the
/// views read is there. The keys are read from src/ and Resources/ as they stand: a key-shaped literal given to a call
/// that reads a text (SystemText.Get, SetChildTextId, the message boxes' …FromID, a SystemID or buttonText) or to a
/// variable that such a call reads; a prefix or format that builds a key at run time needs one key of its shape; a
/// view's GarbezaUIText SystemID.
/// </summary>
[Collection("Game")]
public class TextsTest
{
	static readonly Regex Literal = new Regex("\"((?:[^\"\\\\\\n]|\\\\.)*)\""), Key = new Regex(@"^[a-z][A-Za-z0-9]*(_[A-Za-z0-9]+)+$");
	static readonly Regex Format = new Regex(@"^[a-z]\w*(\{\d(:D\d)?\}\w*)+$");
	static readonly Regex Reader = new Regex(@"SystemText\.Get\s*\(|SetChildTextId\s*\(|FromID\s*\(|SystemID\s*=|buttonText\s*=|SetSlideMenuTextId\s*\(|ErrorMessageBoxSystemID\s*\(|CreatePopup\s*\(|ShowMessage\w*\s*\(");

	[Fact]
	public void TheTextsAfterTheStartHoldEveryKeyThatSrcAndTheViewsRead()
	{
		var keys = new HashSet<string>();
		var shapes = new HashSet<string>();
		var read = new HashSet<string>();
		var files = new List<string[]>();
		foreach (string file in Directory.GetFiles(Path.Combine(GameRun.Repository(), "src"), "*.cs", SearchOption.AllDirectories))
		{
			// Comments out; a masked copy (literals blanked) for finding calls and their ends.
			string text = Regex.Replace(File.ReadAllText(file), "\"(?:[^\"\\\\\\n]|\\\\.)*\"|'(?:[^'\\\\\\n]|\\\\.)'|//[^\\n]*|/\\*.*?\\*/",
				m => m.Value[0] == '/' ? " " : m.Value, RegexOptions.Singleline);
			files.Add(new[] { text, Literal.Replace(text, m => "\"" + new string(' ', m.Length - 2) + "\"") });
		}
		foreach (var f in files)
			foreach (Match m in Reader.Matches(f[1]))
			{
				int end = End(f[1], m.Index);
				Take(f[0], m.Index, end, keys, shapes);
				foreach (Match v in Regex.Matches(f[1].Substring(m.Index, end - m.Index), @"[(,]\s*([A-Za-z_]\w*)\s*[)\[]|Format\s*\(\s*([A-Za-z_]\w*)\s*,"))
					read.Add(v.Groups[1].Success ? v.Groups[1].Value : v.Groups[2].Value);
			}
		// What a variable read by those calls is given: name = "…", name = new …{ "…", … }, name.Add(…, "…").
		foreach (var f in files)
			foreach (Match m in Regex.Matches(f[1], @"\b([A-Za-z_]\w*)\s*(=\s*(?="")|=\s*new[^(;]*\{|\.Add\s*\()"))
				if (read.Contains(m.Groups[1].Value))
				{
					int start = m.Value.EndsWith("(") ? m.Index + m.Length - 1 : m.Index + m.Length;
					Take(f[0], m.Index, End(f[1], start), keys, shapes);
				}
		foreach (string view in Directory.GetFiles(Path.Combine(GameRun.Repository(), "Resources"), "*.view", SearchOption.AllDirectories))
			foreach (Match m in Regex.Matches(File.ReadAllText(view), "(?i)systemID=\"?([A-Za-z]\\w*)"))
				if (m.Groups[1].Value.ToLower() != "default") keys.Add(m.Groups[1].Value);

		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.ToHome));
			var texts = (Dictionary<string, string>)run.Ask(() => new Dictionary<string, string>(Toolbox.SystemText.SystemText));
			var missing = keys.Where(k => !texts.ContainsKey(k)).Concat(shapes.Where(s => !texts.Keys.Any(k => Regex.IsMatch(k, s)))).ToList();
			Assert.True(missing.Count == 0, "no text for " + string.Join(" ", missing));
		}
	}

	/// <summary>Where the call opened at i closes (its ')'), or the statement's ';'.</summary>
	static int End(string masked, int i)
	{
		for (int depth = 0; i < masked.Length; i++)
		{
			char c = masked[i];
			if (c == '(' || c == '{') depth++;
			else if ((c == ')' || c == '}') && --depth <= 0 && c == ')') return i + 1;
			else if (c == ';' && depth <= 0) return i;
		}
		return i;
	}

	/// <summary>The key-shaped literals between a and b; one joined to a value by + or holding {0} is a shape (a pattern).</summary>
	static void Take(string text, int a, int b, HashSet<string> keys, HashSet<string> shapes)
	{
		foreach (Match m in Literal.Matches(text.Substring(a, b - a)))
		{
			string value = m.Groups[1].Value, before = text.Substring(a, m.Index).TrimEnd(), after = text.Substring(a + m.Index + m.Length, b - a - m.Index - m.Length).TrimStart();
			if (after.StartsWith("+") && Key.IsMatch(value + "0")) shapes.Add("^" + Regex.Escape(value));
			else if (Key.IsMatch(value) && !before.EndsWith("+")) keys.Add(value);
			else if (Format.IsMatch(value)) shapes.Add("^" + Regex.Replace(value, @"\{\d(:D\d)?\}", @"\d+") + "$");
		}
	}
}
