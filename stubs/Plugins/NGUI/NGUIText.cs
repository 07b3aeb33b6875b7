// Stand-in for NGUI's NGUIText text helpers (NGUI replacement for running the game outside Unity); glyph sizes are estimated, nothing is rendered.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
	public const float GlyphWidthRatio = 0.5f;

	static readonly Regex mSymbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[biusc]|/?sub|/?sup|url=[^\]]*|/url)\]", RegexOptions.Compiled);

	public static string StripSymbols(string text)
	{
		return string.IsNullOrEmpty(text) ? text : mSymbols.Replace(text, "");
	}

	public static float EstimateLineWidth(string line, int fontSize, int spacingX)
	{
		if (string.IsNullOrEmpty(line))
		{
			return 0f;
		}
		return line.Length * fontSize * GlyphWidthRatio + (line.Length - 1) * spacingX;
	}

	public static Vector2 EstimateSize(string text, int fontSize, int spacingX, int spacingY)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		string[] lines = text.Split('\n');
		float w = 0f;
		for (int i = 0; i < lines.Length; ++i)
		{
			w = Mathf.Max(w, EstimateLineWidth(lines[i], fontSize, spacingX));
		}
		return new Vector2(w, lines.Length * fontSize + (lines.Length - 1) * spacingY);
	}
}
