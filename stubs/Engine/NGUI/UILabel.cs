// Stand-in for NGUI's UILabel (not the real library): keeps its text, font and style, measures text by its font; no drawing.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	public delegate void OnTextChanged();

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	/// <summary>Whether [rrggbb], [-] and [url=...] tags in the text are markup.</summary>
	[SerializeField] bool mEncoding = true;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] bool mPassword = false;

	/// <summary>Called after the text changed.</summary>
	public OnTextChanged TextChangedDelegate;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText == v) return;
			mText = v;
			MarkAsChanged();
			if (TextChangedDelegate != null) TextChangedDelegate();
		}
	}

	public UIFont font
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; MarkAsChanged(); } }
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); MarkAsChanged(); } }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { if (mEffectStyle != value) { mEffectStyle = value; MarkAsChanged(); } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (mEffectColor != value) { mEffectColor = value; MarkAsChanged(); } }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { if (mEffectDistance != value) { mEffectDistance = value; MarkAsChanged(); } }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { if (mOverflow != value) { mOverflow = value; MarkAsChanged(); } }
	}

	/// <summary>Whether the text is shown as asterisks.</summary>
	public bool password
	{
		get { return mPassword; }
		set { if (mPassword != value) { mPassword = value; MarkAsChanged(); } }
	}

	int lineSize { get { return mFont != null ? mFont.size : 16; } }

	/// <summary>The size in pixels that this text takes with the label's font.</summary>
	public Vector2 CalculatePrintedSize(string text)
	{
		return UIFont.PrintedSize(text, mEncoding, lineSize);
	}

	/// <summary>The link ([url=...]...[/url]) that holds the character at this index of the text, or null.</summary>
	public string GetUrlAtCharacterIndex(int characterIndex)
	{
		if (characterIndex < 0 || characterIndex >= mText.Length) return null;
		int start = mText.LastIndexOf("[url=", Mathf.Min(characterIndex + 4, mText.Length - 1), System.StringComparison.Ordinal);
		if (start == -1) return null;
		int close = mText.IndexOf(']', start);
		if (close == -1) return null;
		int end = mText.IndexOf("[/url]", close, System.StringComparison.Ordinal);
		if (end != -1 && characterIndex > end) return null;
		return mText.Substring(start + 5, close - start - 5);
	}

	/// <summary>The link under this world position, by the label's pivot and its font's line size.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		int index = GetCharacterIndexAtPosition(worldPos, true);
		return index < 0 ? null : GetUrlAtCharacterIndex(index);
	}

	/// <summary>The index in the text of the character printed under this world position, or -1.</summary>
	public int GetCharacterIndexAtPosition(Vector3 worldPos, bool precise)
	{
		if (string.IsNullOrEmpty(mText)) return -1;
		Vector3 local = transform.InverseTransformPoint(worldPos);
		Vector2 size = CalculatePrintedSize(mText);
		// The printed block's top-left corner, placed by the pivot around the label's origin.
		float left = 0f, top = 0f;
		if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) left = -size.x * 0.5f;
		else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) left = -size.x;
		if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) top = size.y * 0.5f;
		else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) top = size.y;
		int line = Mathf.FloorToInt((top - local.y) / lineSize);
		int column = Mathf.FloorToInt((local.x - left) / (lineSize * 0.5f));
		if (line < 0 || column < 0) return -1;

		// Walks the text as printed (tags skipped) to the character at that line and column.
		int printedLine = 0, printedColumn = 0;
		for (int i = 0; i < mText.Length; ++i)
		{
			if (mEncoding)
			{
				int skip = NGUITools.ParseSymbol(mText, i);
				if (skip > 0) { i += skip - 1; continue; }
			}
			char c = mText[i];
			if (c == '\n') { ++printedLine; printedColumn = 0; continue; }
			if (printedLine == line && printedColumn == column) return i;
			++printedColumn;
		}
		return -1;
	}
}
