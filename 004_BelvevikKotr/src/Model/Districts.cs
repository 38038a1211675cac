/*
 * Wraps a dictionary of districts keyed by id as a GSModel whose action is STORE_AND_NOTIFY.
 */
using System;
using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
	public class Districts : GSModel
	{
		private Dictionary<string, District> _districts;

		public Districts(Dictionary<string, District> districts)
		{
			_districts = districts;
		}

		internal override ModelAction Action
		{
			get
			{
				return ModelAction.STORE_AND_NOTIFY;
			}
		}

		
		public Dictionary<string, District> DistrictDict
		{
			get
			{
				// Returns the same dictionary instance passed to the constructor, not a copy.
				return _districts;
			}
		}

		public District getDistrict(string id)
		{
			// Dictionary indexer: an unknown id throws KeyNotFoundException rather than returning
			// null.
			return _districts[id];
		}
		
		internal override void Reset()
		{
			
		}
	}
}
