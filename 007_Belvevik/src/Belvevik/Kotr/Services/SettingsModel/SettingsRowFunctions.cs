using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Services.SettingsModel;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// How a settings row widget uses the functions of its model row: each one is a method of the
/// options panel, called by name with the row's own arguments followed by what the widget adds
/// (the new value, the option name).
/// </summary>
internal static class SettingsRowFunctions
{
	/// <summary>
	/// Calls each function in order and returns the last one's result (null for none).
	/// </summary>
	public static object CallAll(OptionsPanel panel, List<BaseSettingsRowItem.FunctionDefinition> functions, params object[] extraArguments)
	{
		object result = null;
		if (functions != null)
		{
			foreach (BaseSettingsRowItem.FunctionDefinition function in functions)
			{
				result = Call(panel, function, extraArguments);
			}
		}
		return result;
	}

	public static object Call(OptionsPanel panel, BaseSettingsRowItem.FunctionDefinition function, params object[] extraArguments)
	{
		return DelegateSupport.InvokeStaticCompiledFunction(panel, function.FunctionName, function.Arguments.Concat(extraArguments).ToArray());
	}

	/// <summary>
	/// The row's text: what its localize functions return, or else its text key localized.
	/// </summary>
	public static string Text(OptionsPanel panel, BaseSettingsRowItem row, string textId)
	{
		object text = CallAll(panel, row.LocalizationFunctions);
		return text != null ? text.ToString() : L10NUtils.Localize(textId);
	}
}
