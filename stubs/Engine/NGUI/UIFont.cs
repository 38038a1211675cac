// Stand-in for NGUI's UIFont (not the real library): a font's size and its printed-size measure; no glyphs or art.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	/// <summary>The line height in pixels. No glyphs are known: each character counts as half of it wide.</summary>
	[SerializeField] int mSize = 16;

	/// <summary>The size in pixels that text takes when printed with this font.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return PrintedSize(text, encoding, mSize);
	}

	/// <summary>Width of the longest line times half the size, by the number of lines times the size.</summary>
	internal static Vector2 PrintedSize(string text, bool encoding, int size)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = NGUITools.StripSymbols(text);
		string[] lines = text.Split('\n');
		int longest = 0;
		for (int i = 0; i < lines.Length; ++i) longest = Mathf.Max(longest, lines[i].Length);
		return new Vector2(longest * size * 0.5f, lines.Length * size);
	}

	internal int size { get { return mSize; } }
}
