using System.Text.RegularExpressions;

/// <summary>
/// Regular expression checks that behave alike on every platform: a pattern must match the whole
/// input, not just a part of it.
/// </summary>
public static class CrossPlatformRegEx
{
	/// <summary>
	/// Input made of white space only (or nothing).
	/// </summary>
	public const string ALLWHITESPACE_REGEX = "\\s*";

	public static bool Matches(string input, string pattern, bool ignoreCase)
	{
		RegexOptions options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
		return Regex.IsMatch(input, "^(?:" + pattern + ")$", options);
	}
}
