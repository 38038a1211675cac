/*
 * Maps crafting item ids to asset paths using a JSON manifest. Start downloads
 * craftingManifest.json from the given CDN base through a coroutine on ClientSingleton, falls back
 * to the copy in Resources on failure, and sets Finshed once the lookup is rebuilt.
 * GetAssetPathForItemId reads that lookup, so results are only complete after Finshed becomes
 * true.
 */
using System;
using Belvevik.Lumberjack;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections;
using Logger = Belvevik.Lumberjack.Logger;

namespace Belvevik.Kotr.Services
{
	public class CraftingManifestManager
	{
		private string _fileName = "craftingManifest.json";
		private Dictionary<int,string> _lookup = new Dictionary<int, string>();

		public CraftingManifestManager() {}

		private string ManifestUrl { get; set; }
		public bool Finshed { get; set; }

		public void Start(string cdnUrl)
		{
			// A non-empty ManifestUrl means Start already ran, so later calls are ignored, even
			// with another CDN URL.
			if (!string.IsNullOrEmpty(ManifestUrl))
			{
				Logger.LogUi(LogLevel.INFO, "CraftingManifestManager already running, ignoring.");
				return;
			}
			
			ManifestUrl = cdnUrl + "/" + _fileName;
			Logger.LogUi(LogLevel.INFO, "using InfoUrl: " + ManifestUrl);
			
			Finshed = false;
			ClientSingleton.Instance.StartCoroutine(DownloadCraftingManifest());
		}

		private IEnumerator DownloadCraftingManifest()
		{
			using (WWW www = new WWW(ManifestUrl))
			{
				yield return www;

				// An HTTP error or an empty body falls back to the copy in Resources.
				if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
				{
					Logger.LogUi(LogLevel.INFO, "CraftingManifestManager: Download success, loading.");
					ParseJSON(www.text);
				}
				else
				{
					TextAsset json = Resources.Load("craftingManifest", typeof(TextAsset)) as TextAsset;
					Logger.LogUi(LogLevel.INFO, "CraftingManifestManager: Download fail of " + www.url + ",\n loading default:\n" + json.text);
					ParseJSON(json.text);
				}
				
				Finshed = true;
			}
		}

		/// <summary>
		/// The manifest maps folder names to lists of item ids; for example, {"weapons":[12]} gives
		/// 12 → "weapons/item_12". An id listed twice makes Dictionary.Add throw, which leaves the
		/// lookup partly filled and Finshed false.
		/// </summary>
		private void ParseJSON(string json)
		{
			var dict = JsonConvert.DeserializeObject<Dictionary<string, List<int>>>(json);
			_lookup.Clear();

			foreach (string k in dict.Keys)
			{
				List<int> v = dict[k];

				foreach (int item in v)
				{
					// TrimEnd strips the platform's newline characters from the end of each path.
					string assetPath = string.Format("{0}/item_{1}", k, item).TrimEnd(Environment.NewLine.ToCharArray());
					_lookup.Add(item, assetPath);
				}
			}
		}

		/// <summary>
		/// An unknown id returns null, because TryGetValue sets the out value to its default.
		/// </summary>
		public string GetAssetPathForItemId(int item)
		{
			string path = string.Empty;
			_lookup.TryGetValue(item, out path);
			
			return path;
		}
	}
}
