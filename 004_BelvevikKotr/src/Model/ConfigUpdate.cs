using System;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
	[Serializable]
	public class ConfigUpdate : GSModel
	{
		public ConfigUpdate()
		{
		}

		/// <summary>
		/// NOTIFY model that carries only a config hash. Compare it with the stored hash to know
		/// when to reload the config.
		/// </summary>
		internal override ModelAction Action
		{
			get { return ModelAction.NOTIFY; }
		}

		/// <summary>
		/// This is a hash that you should take from and store when you download the config.
		/// and then that you can check, against future uploads to see whether the configuration has been changed.
		/// </summary>
		public string ConfigHash
		{
			get;
			internal set;
		}

		internal override void Reset()
		{	
		}
	}
}
