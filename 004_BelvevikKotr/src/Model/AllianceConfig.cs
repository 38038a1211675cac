/*
 * Serializable holder for three alliance integer limits, readable anywhere but settable only
 * inside this assembly; each stays zero until assigned.
 */
using System;

namespace Belvevik.Kotr.Model
{
	[Serializable()]
	public class AllianceConfig
	{
		#region Public Properties
		public int AllianceLimit
		{
			get;
			internal set;
		}

		public int AllianceNameLimit
		{
			get;
			internal set;
		}

		public int AllianceLevelMin
		{
			get;
			internal set;
		}
		#endregion

		#region Constructor
		public AllianceConfig() { }
		#endregion
	}
}
