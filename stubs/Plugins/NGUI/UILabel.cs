// Stand-in for NGUI: UILabel, a text widget; it lays its text out in its rectangle as NGUI does
// (wrap, clamp, shrink or resize), measuring half-width characters at half the font size and
// others at the full size, markup tags taking no room. Nothing draws.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	static readonly Regex markup = new Regex(@"\G\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?su[bp])\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] int mSpacingX = 0;
	public UIFont bitmapFont;
	public Font trueTypeFont;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Color effectColor = Color.black;
	string mProcessed;

	// NGUI draws a label with its font's material; fonts are art, a blank placeholder here, and so is their material.
	public new Material material { get { return base.material ?? (base.material = new Material((Shader)null) { name = "Font Material" }); } set { base.material = value; } }
	public string text { get { return mText; } set { mText = value ?? ""; ProcessText(); } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; ProcessText(); } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; ProcessText(); } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; ProcessText(); } }
	public bool multiLine { get { return mMaxLineCount != 1; } set { maxLineCount = value ? 0 : 1; } }
	public int spacingX { get { return mSpacingX; } set { mSpacingX = value; ProcessText(); } }

	// The text as it fits the label: wrap line breaks added, lines past the rectangle dropped.
	public string processedText { get { if (mProcessed == null) ProcessText(); return mProcessed; } }

	protected override void OnResize() { ProcessText(); }

	public override void MakePixelPerfect() { ProcessText(); }

	float CharWidth(char c, int size)
	{
		bool half = c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F);
		return (half ? size * 0.5f : size) + mSpacingX;
	}

	// Breaks the text into lines no wider than maxWidth (explicit line breaks always kept).
	List<string> Wrap(int size, float maxWidth, out float widest)
	{
		var lines = new List<string>();
		var line = new StringBuilder();
		float w = 0f;
		widest = 0f;
		for (int i = 0; i < mText.Length; i++)
		{
			char c = mText[i];
			if (c == '\n')
			{
				lines.Add(line.ToString()); line.Length = 0; w = 0f;
				continue;
			}
			Match m = c == '[' ? markup.Match(mText, i) : null;
			if (m != null && m.Success)
			{
				line.Append(m.Value);
				i += m.Length - 1;
				continue;
			}
			float cw = CharWidth(c, size);
			if (w + cw > maxWidth && w > 0f)
			{
				lines.Add(line.ToString()); line.Length = 0; w = 0f;
			}
			line.Append(c);
			w += cw;
			if (w > widest) widest = w;
		}
		lines.Add(line.ToString());
		return lines;
	}

	void ProcessText()
	{
		int size = Mathf.Max(1, mFontSize);
		bool free = mOverflow == Overflow.ResizeFreely;
		float widest;
		List<string> lines = Wrap(size, free ? float.MaxValue : mWidth, out widest);
		if (mOverflow == Overflow.ShrinkContent)
		{
			while (size > 1 && (lines.Count * size > mHeight || widest > mWidth || (mMaxLineCount > 0 && lines.Count > mMaxLineCount)))
			{
				size--;
				lines = Wrap(size, mWidth, out widest);
			}
		}
		int limit = mMaxLineCount > 0 ? mMaxLineCount : int.MaxValue;
		if (mOverflow == Overflow.ClampContent || mOverflow == Overflow.ShrinkContent) limit = Mathf.Min(limit, mHeight / size);
		if (lines.Count > limit) lines.RemoveRange(limit, lines.Count - limit);
		mProcessed = string.Join("\n", lines.ToArray());

		if (free) mWidth = Mathf.Max(2, Mathf.CeilToInt(widest));
		if (free || mOverflow == Overflow.ResizeHeight) mHeight = Mathf.Max(2, lines.Count * size);
	}
}
