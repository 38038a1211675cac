using System.IO;
using UnityEngine;

namespace Belvevik.Kotr.ClientData {
	/// <summary>
	/// Keeps the account's client-side files in the persistent data folder.
	/// </summary>
	public class AccountService {
		private const string OPTIONS_FILE = "options.json";

		/// <summary>
		/// Writes the downloaded options settings, replacing the previous file.
		/// </summary>
		public void SaveOptionFile(string json) {
			File.WriteAllText(Path.Combine(Application.persistentDataPath, OPTIONS_FILE), json);
		}
	}
}
