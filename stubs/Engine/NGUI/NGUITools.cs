// Stand-in for NGUI's NGUITools (not the real library): activation and destruction helpers, colour codes and text markup.
using UnityEngine;

static public class NGUITools
{
	/// <summary>Whether the object exists and is active in the hierarchy.</summary>
	static public bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	static public void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>Sets the active state of each direct child of go.</summary>
	static public void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) t.GetChild(i).gameObject.SetActive(state);
	}

	/// <summary>Destroys the object; a game object leaves its parent at once.</summary>
	static public void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	static public void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	/// <summary>The first T on go or on one of its parents.</summary>
	static public T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The colour as six hex digits (RRGGBB), as used in [RRGGBB] label markup.</summary>
	static public string EncodeColor(Color c)
	{
		int r = Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
		int g = Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
		int b = Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);
		return string.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
	}

	/// <summary>The colour written as six hex digits starting at offset (alpha 1); black where a digit is not hex.</summary>
	static public Color ParseColor(string text, int offset)
	{
		int r = (HexValue(text[offset]) << 4) | HexValue(text[offset + 1]);
		int g = (HexValue(text[offset + 2]) << 4) | HexValue(text[offset + 3]);
		int b = (HexValue(text[offset + 4]) << 4) | HexValue(text[offset + 5]);
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}

	static int HexValue(char ch)
	{
		if (ch >= '0' && ch <= '9') return ch - '0';
		if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
		if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
		return 0;
	}

	static bool IsHex(char ch)
	{
		return (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F');
	}

	/// <summary>The length of the markup tag at index ([-], [RRGGBB], [url=...], [/url], [b], [/b], [i], [/i], [u], [/u], [s], [/s]); 0 when there is none.</summary>
	static internal int ParseSymbol(string text, int index)
	{
		if (text[index] != '[') return 0;
		int close = text.IndexOf(']', index);
		if (close == -1) return 0;
		string tag = text.Substring(index + 1, close - index - 1);
		switch (tag)
		{
			case "-": case "/url": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
				return tag.Length + 2;
		}
		if (tag.StartsWith("url=")) return tag.Length + 2;
		if (tag.Length == 6)
		{
			for (int i = 0; i < 6; ++i) if (!IsHex(tag[i])) return 0;
			return 8;
		}
		return 0;
	}

	/// <summary>The text without its markup tags.</summary>
	static internal string StripSymbols(string text)
	{
		if (text == null) return null;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			int skip = ParseSymbol(text, i);
			if (skip > 0) { i += skip - 1; continue; }
			sb.Append(text[i]);
		}
		return sb.ToString();
	}
}
