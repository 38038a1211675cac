/*
 * Collects harvest amounts per district id in a GSModel marked VOLATILE, with a Reset that does
 * nothing.
 */
using Belvevik.Server.Api;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	public class HarvestData :GSModel
	{
		public HarvestData()
		{
			HarvestAmounts = new Dictionary<string, int>();
		}

		internal override ModelAction Action
		{
			get
			{
				return ModelAction.VOLATILE;
			}
		}

		public Dictionary<string,int> HarvestAmounts { get; private set;}

		public void AddHarvestAmount(string districtId, int amount)
		{
			// Assignment overwrites any earlier amount for that district instead of adding, e.g.
			// 10 then 5 leaves 5.
			HarvestAmounts[districtId] = amount;
		}

		internal override void Reset()
		{ }
	}
}
