/*
 * Censors or detects listed words in text. The list loads once from the "swearfilter" resource,
 * one entry per non-empty line. Both public methods wrap each entry as a whole-word regex matched
 * case-insensitively, and both return their input unchanged, or false, when the filter setting is
 * off or the settings are absent.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belvevik.Kotr.Context;
using UnityEngine;

public class SwearFilter
{
	public List<string> CensoredWords
	{
		get;
		private set;
	}

	/// <summary>
	/// Missing game settings count as the filter being off.
	/// </summary>
	private bool SwearFilterOn
	{
		get
		{
			if (KotrContext.Instance.GameSettings == null)
			{
				return false;
			}
			return KotrContext.Instance.GameSettings.SwearFilter;
		}
	}

	public SwearFilter()
	{
		TextAsset textAsset = (TextAsset)Resources.Load("swearfilter", typeof(TextAsset));
		CensoredWords = new List<string>(textAsset.text.Split(new char[2]
		{
			'\r',
			'\n'
		}, StringSplitOptions.RemoveEmptyEntries));
	}

	public bool ContaintsProfanity(string text)
	{
		if (!SwearFilterOn)
		{
			return false;
		}
		if (!string.IsNullOrEmpty(text))
		{
			foreach (string censoredWord in CensoredWords)
			{
				// Entries go into the pattern unescaped, so regex characters in the list act as
				// regex syntax.
				string input = ToRegexPattern(censoredWord);
				if (Regex.IsMatch(text, input, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}

	public string CensorText(string text)
	{
		if (!SwearFilterOn)
		{
			return text;
		}
		if (!string.IsNullOrEmpty(text))
		{
			string input = text;
			foreach (string censoredWord in CensoredWords)
			{
				string pattern = ToRegexPattern(censoredWord);
				// Each entry runs on the result of the previous ones, and each match becomes
				// asterisks of the same length, so a four-letter match becomes "****".
				input = Regex.Replace(input, pattern, StarCensoredMatch, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
			}
			return input;
		}
		return text;
	}

	private static string StarCensoredMatch(Match m)
	{
		string value = m.Captures[0].Value;
		return new string('*', value.Length);
	}

	private string ToRegexPattern(string wildcardSearch)
	{
		string text = wildcardSearch;
		// The \b boundaries make only whole words match, not an entry inside a longer word.
		text = "(\\b" + text + "\\b)";
		return text;
	}
}
