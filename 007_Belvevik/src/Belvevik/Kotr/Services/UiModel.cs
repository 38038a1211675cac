/*
 * Holds client-side UI state: the loaded client config with its district lookups, a zoom lock
 * flag, a persisted release log level and capped unread battle report counts. UpdateConfig must
 * supply a config before districts are queried, or the queries throw.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Services
{
	public class UiModel
	{
		private ClientConfig.ClientConfig _clientConfig;

		private static readonly string REL_MODE_KEY = "release_log_level";
		private int _numUnreadBattleReports;
		private int _prevNumUnreadBattleReports;
		private LogLevel _releaseModeLogLevel = LogLevel.WARN;
	
		public UiModel()
		{
			ZoomLocked = false;
			// The level is read with addUserKey false, so it is shared by all accounts, and it
			// falls back to WARN when it was never saved.
			ReleaseModeLogLevel = UserPrefs.HasKey(REL_MODE_KEY, false) ? (LogLevel) UserPrefs.GetInt(REL_MODE_KEY, false) : LogLevel.WARN;
		}

		public ClientConfig.ClientConfig ClientConfig{get{return _clientConfig;}}

		public bool ZoomLocked { get; set; }

		public LogLevel ReleaseModeLogLevel
		{
			get { return _releaseModeLogLevel; }
			set 
			{
				UserPrefs.SetInt(REL_MODE_KEY, (int) value, false);
				_releaseModeLogLevel = value;
			}
		}

		public int NumUnreadBattleReports
		{
			get { return _numUnreadBattleReports; }
			// Counts are capped at 10, so setting 25 stores 10. Negative values pass through
			// unchanged.
			set { _numUnreadBattleReports = value <= 10 ? value: 10; }
		}

		public int PrevNumUnreadBattleReports
		{
			get { return _prevNumUnreadBattleReports; }
			set {_prevNumUnreadBattleReports = value <= 10 ? value: 10;}
		}

		public void UpdateConfig(ClientConfig.ClientConfig config)
		{
			// A null config is ignored and the previous one is kept.
			if(config!=null)
				_clientConfig = config;
		}

		public List<DistrictConfig> GetUiDistricts()
		{
			if(_clientConfig == null)throw new InvalidOperationException("Client config has not been loaded yet, have assets been loaded?");
			if(_clientConfig.Districts == null)throw new InvalidOperationException("Districts UI model has not been initialised.");
			// A new list is returned, so callers can change it without touching the config's
			// dictionary.
			return new List<DistrictConfig>(_clientConfig.Districts.Values);
		}

		public DistrictConfig GetDistrictByName(string name) {
			// The name "DEFENCES" is looked up under the "DEFENSES" key. Any other name is looked
			// up as given, and an unknown name throws ArgumentException.
			if (name.Equals ("DEFENCES")) {
				if(!_clientConfig.Districts.ContainsKey("DEFENSES")) throw new ArgumentException(string.Format ("Error getting district config, {0} is not a valid district name", "DEFENSES"));
				return _clientConfig.Districts ["DEFENSES"];
			}

			if(!_clientConfig.Districts.ContainsKey(name))throw new ArgumentException(string.Format("Error getting district config, {0} is not a valid district name", name));
			return _clientConfig.Districts[name];
		}
	}
}
