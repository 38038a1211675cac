/*
 * Describes one commander type: its id, cost, starting level, per-unit attack bonuses and the
 * platform it is available on.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	[Serializable]
	public class CommanderSpec
	{
		public enum Platform
		{
			CROSS = 1,
			ANDROID = 2,
			IOS = 4,
			MICROSOFT = 5,
			BROWSER = 6,
			ALL = 7
		}							

		internal CommanderSpec()
		{
			// The bonus list starts empty, so code that loops over it works without a null check.
			TroopAttackBonuses = new List<TroopBonus>();
		}

		public int Id
		{
			get;
			internal set;
		}

		public int Cost
		{
			get;
			internal set;
		}

		public int InitialLevel
		{
			get;
			internal set;
		}


		public List<TroopBonus> TroopAttackBonuses
		{
			get;
			private set;
		}

		public CommanderSpec.Platform AvailablePlatform
		{
			get;
			internal set;
		}
	}
}
