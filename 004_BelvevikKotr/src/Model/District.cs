/*
 * Holds one district's state as read from server data: its spec id, lists of completed and damaged
 * upgrade ids, a worker count and a type code. Both constructors take ArrayLists of JsonNode
 * values and copy only their string entries into typed lists. The six-argument constructor chains
 * to the seven-argument one with type DEFAULT. DistrictSpec is looked up from the static model by
 * SpecId on every access.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Belvevik.Kotr.Model
{
	public class District
	{
		/// <summary>
		/// Type codes stored in Type; DEFAULT is what the shorter constructor passes.
		/// </summary>
		public static int DEFAULT = 0;
		public static int CONTINUOUS_PRODUCER = 1;
		public static int SPAWNER = 2;

		private int _workerEfficiency;
		private int _workerCap;

		//Server side props
		public string SpecId { get; protected set; }
		public List<string> CompletedUpgrades { get; protected set; }
		public List<string> DamagedUpgrades { get; protected set; }
		/// <summary>
		/// Resolved on every read rather than cached, so it reflects whatever
		/// ServerConfig.StaticModel holds at that moment.
		/// </summary>
		public DistrictSpec DistrictSpec { get{ return ServerConfig.StaticModel.DistrictSpecs[SpecId]; } }
		public int NumWorkers { get; protected set; }
		protected int WorkerEfficiency {set{_workerEfficiency = value;}}
		protected int WorkerCap {set{_workerCap = value;}}
		public int Type{ get; protected set;}

		public District (string specId, ArrayList completedUpgrades, ArrayList damagedUpgrades, 
		                 int numWorkers, int workerCap, int workerEfficiency)
			:this(specId, completedUpgrades, damagedUpgrades, numWorkers, workerCap, workerEfficiency, DEFAULT)
		{
		}

		public District (string specId, ArrayList completedUpgrades, ArrayList damagedUpgrades, 
		                 int numWorkers, int workerCap, int workerEfficiency, int type)
		{
			SpecId = specId;
			CompletedUpgrades = new List<string>();
			// Each element is cast to JsonNode, so a non-JsonNode element throws
			// InvalidCastException; non-string nodes are skipped, e.g. ["a", 5, "b"] yields ["a",
			// "b"].
			foreach(JsonNode tmp in completedUpgrades)
			{
				if(tmp.type == JsonNode.Type.STRING)
					CompletedUpgrades.Add(tmp.str);
			}
			DamagedUpgrades = new List<string>();
			foreach(JsonNode tmp in damagedUpgrades)
			{
				if(tmp.type == JsonNode.Type.STRING)
					DamagedUpgrades.Add(tmp.str);
			}
			Type = type;
			Type = type;
			WorkerCap = workerCap;
			NumWorkers = numWorkers;
			WorkerEfficiency = workerEfficiency;
		}
		public bool HasUpgrade(string id)
		{
			// Exact, case-sensitive match against completed ids only; the damaged list is not
			// consulted.
			return CompletedUpgrades.Contains(id);
		}
	}
}
