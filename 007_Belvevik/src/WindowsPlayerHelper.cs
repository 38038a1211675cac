/*
 * Hooks a static handler onto the language-change event; on each change, when a localization
 * instance is present, the handler reads the current language and localizes a footer key.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Context;
using Belvevik.Shared.Utility;
using Belvevik.Lumberjack;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Context;
using Belvevik.Gripeclient.Service;
using Belvevik.Gripeclient.Model;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility.CrossPlatform;
using Belvevik.Kotr.Model;

/// <summary>
/// Class: Windows Player Helper
/// </summary>
public class WindowsPlayerHelper
{
	#region OnLanguageChange
	/// <summary>
	/// Starts listening for language changes.
	/// </summary>
	public static void StartListeningToEvents()
	{
		// No removal precedes the add, so each call adds another subscription and calling this
		// twice runs the handler twice per change.
		Belvevik.Kotr.Events.Localization.OnLanguageChanged += OnLanguageChanged;
	}

	public static void OnLanguageChanged()
	{
		Localization localization = Localization.instance;
		if(localization)
		{
			string currentLanguage = localization.GetCurrentLanguage();
			
			string withDrawText = Localization.Localize("footer_attack_loading");
			string faithToLThroughF = Localization.Localize("footer_attack_loading");
		}
	}
	#endregion
}
