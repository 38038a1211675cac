/*
 * Describes a district type: an upgrade map from string to string, upgrade specs keyed by id, and
 * a virtual worker count. Only internal code can build it, and Id and Name are write-only, kept in
 * private fields.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	[Serializable]
	public class DistrictSpec
	{
		private string _id;
		private string _name;

		internal DistrictSpec(string id, string name, Dictionary<string,string> upgradeDag, 
		                      Dictionary<string, UpgradeSpec> upgradeSpecs, int virtualWorkers)
		{
			Id = id;
			Name = name;
			UpgradeDag = upgradeDag;
			UpgradeSpecs = upgradeSpecs;
			VirtualWorkers = virtualWorkers;
		}
		
		protected string Id {set{_id = value;}}
		protected string Name {set{_name = value;}}
		public Dictionary<string,string> UpgradeDag{ get; protected set;}
		public Dictionary<string, UpgradeSpec> UpgradeSpecs{ get; protected set;}
		public int VirtualWorkers{ get; protected set;}
	}
}
