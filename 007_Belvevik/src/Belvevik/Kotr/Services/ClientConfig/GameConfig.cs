/*
 * Loads client settings from the game-config text resource. LoadConfig parses the resource into a
 * JsonNode and passes it to FromJson. Because the constructor is private, FromJson is the only way
 * to build an instance. FromJson fills flags, keys, versions and server URLs, and supplies
 * fallbacks for optional fields. Flags and keys can't be changed after loading, but most URL and
 * version properties have public setters, so other code can overwrite them.
 */
using System;
using UnityEngine;

namespace Belvevik.Kotr.Services.ClientConfig
{
	public class GameConfig
	{
		private bool _isDebug;

		private GameConfig()
		{
		}

		public bool ShowServerSelect { get; private set; }

		public bool ShowDevTools { get; private set; }

		public bool ShowLanguageSelect { get; private set; }

		public bool IsDebug
		{
			get { return _isDebug; }
			private set { _isDebug = value; }
		}

		public string Label { get; private set; }
      public string PlatformApiKey { get; protected set; }

      public string PaymentsServerUrl { get; set; }
      public string AuthServerUrl { get; set; }
      public string PlatformServicesServerUrl { get; set; }
      public string GameServerUrl { get; set; }
      public string ChatServerUrl { get; set; }
		public string BellmanEventsUrl { get; set; }
		public string AssetBundleUrl { get; set; }
		public string LocalizationFilesUrl { get; set; }
      public string ReleaseNotesUrl { get; protected set; }
      public string TechnicalSupportUrl { get; set; }

      public string SwrveApiKey { get; protected set; }
      public int SwrveGameId { get; protected set; }

      public string Version { get; set; }
      public string BundleVersion { get; set; }
      public string EndpointUrl { get; set; }
      public string SentryUrl { get; set; }
      public string CheckoutURL { get; set;}
      public string CommunityURL { get; set;}

		#region Loading
		public static GameConfig LoadConfig()
		{
			// Resources.Load looks up an asset named game-config inside a Resources folder; the
			// name is given without a file extension.
			TextAsset jsonFile = (TextAsset)Resources.Load("game-config", typeof(TextAsset));
			JsonNode config = new JsonNode(jsonFile.text);
			return FromJson(config);
		}

		public static GameConfig FromJson(JsonNode json)
		{
			var gameConfig = new GameConfig();
         // debug is read first because ShowServerSelect falls back to it: with debug true and no
         // show-server-select key, the server picker is shown.
         gameConfig.IsDebug = json.GetField("debug").b;
         if (json.HasField("show-server-select"))
         {
            gameConfig.ShowServerSelect = json.GetField("show-server-select").b;
         }
         else
         {
            gameConfig.ShowServerSelect = gameConfig.IsDebug;
         }
         // Language select and dev tools default to off when their keys are absent, whatever the
         // debug value is.
         if (json.HasField("show-language-select"))
			{
				gameConfig.ShowLanguageSelect = json.GetField("show-language-select").b;
			}
			else
			{
				gameConfig.ShowLanguageSelect = false;
			}
         if (json.HasField("dev-tools"))
         {
            gameConfig.ShowDevTools = json.GetField("dev-tools").b;
         }
         else
         {
            gameConfig.ShowDevTools = false;
         }
         gameConfig.Label = json.GetField("label").str;
			gameConfig.SwrveApiKey = json.GetField("swrve-api-key").str;
			gameConfig.SwrveGameId = json.GetField("swrve-game-id").i;
			gameConfig.PlatformApiKey = json.GetField("platform-api-key").str;

         // A missing build-version or bundle-version becomes the literal test_build. A missing
         // endpoints_url becomes an empty string rather than null.
         if (json.HasField("build-version"))
         {
            gameConfig.Version = json.GetField("build-version").str;
         }
         else
         {
            gameConfig.Version = "test_build";
         }

         if (json.HasField("bundle-version"))
         {
            gameConfig.BundleVersion = json.GetField("bundle-version").str;
         }
         else
         {
            gameConfig.BundleVersion = "test_build";
         }

         if (json.HasField("endpoints_url"))
         {
            gameConfig.EndpointUrl = json.GetField("endpoints_url").str;
         }
         else
         {
            gameConfig.EndpointUrl = string.Empty;
         }

         // Server URLs are read from a nested urls object. Key names differ from property names,
         // for example accounts-server fills AuthServerUrl.
         var urls = json.GetField("urls");
			gameConfig.AuthServerUrl = urls.GetField("accounts-server").str;
			gameConfig.PaymentsServerUrl = urls.GetField("payments-server").str;
         gameConfig.PlatformServicesServerUrl = urls.GetField("platform-services-server").str;
         gameConfig.GameServerUrl = urls.GetField("game-server").str;
         gameConfig.ChatServerUrl = urls.GetField("chat-server").str;
			// event-server, checkout, community and sentry-url are optional; when one is absent,
			// its property keeps its default of null.
			if (urls.HasField("event-server"))
			{
				gameConfig.BellmanEventsUrl = urls.GetField("event-server").str;
			}

			if (urls.HasField("checkout"))
			{
				gameConfig.CheckoutURL = urls.GetField("checkout").str;
            Debug.Log(">>> has checkout field: " + gameConfig.CheckoutURL);
			}
			if (urls.HasField("community"))
			{
				gameConfig.CommunityURL = urls.GetField("community").str;
			}

			// Unlike the optional keys above, asset-bundles, localization and release-notes are
			// read with no presence check.
			gameConfig.AssetBundleUrl = urls.GetField("asset-bundles").str;
			gameConfig.LocalizationFilesUrl = urls.GetField("localization").str;
			gameConfig.ReleaseNotesUrl = urls.GetField("release-notes").str;

			if (urls.HasField("sentry-url"))
				gameConfig.SentryUrl = urls.GetField("sentry-url").str;

			gameConfig.TechnicalSupportUrl = urls.GetField("technical-support-url").str;

			return gameConfig;
		}


		#endregion
	}
}
