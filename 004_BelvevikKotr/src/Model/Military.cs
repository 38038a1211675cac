using System;
using System.Collections.Generic;
using Belvevik.Kotr;
using Belvevik.Kotr.Api;
using Belvevik.Server.Api;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Military model. Stores the user's commanders and troops.
	/// </summary>
	public class Military : GSModel
	{
		/// <summary>
		/// Every collection starts empty so callers never see null, except Defenses, which stays
		/// null until set.
		/// </summary>
		public Military()
		{
			KillStreakInsuranceCost = new Dictionary<int, int>();
			TroopPool = new List<UnitInfo>();
			Commanders = new List<Commander>();
			DefensiveCommanders = new List<Commander>();
		    CommanderRoster = new List<CommanderRosterSlot>();
			Walls = new Dictionary<string, WallState>();
			// Keyed by commander id as a string, while the roster uses int ids.
			Equipment = new Dictionary<string, int[]> ();
		}

		public List<Commander> Commanders
		{
			get;
			private set;
		}

		public List<Commander> DefensiveCommanders
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the commander roster. Contains the number of commander slots
		            /// and the commander ids assigned to them. If commander id is -1, the slot is empty.
		/// </summary>
		/// <value>The commander roster.</value>
		public List<CommanderRosterSlot> CommanderRoster
		{
			get;
			private set;
		}

		// State of the defenses
		public Defenses Defenses { get; internal set; }

		public List<UnitInfo> TroopPool { get; private set; }


		// key is the commander id and the value is an array of item ids 
		public Dictionary<string, int[]> Equipment { get; private set; }

		public Dictionary<string, WallState> Walls {get; private set; }

		public Dictionary<int, int> KillStreakInsuranceCost
		{
			get;
			private set;
		}

		/// <summary>
		/// Is the commander specified rostered.
		/// </summary>
		/// <param name="commanderId">Commander identifier.</param>
		public bool IsRostered (int commanderId)
		{
			// Linear scan. An empty slot holds -1, so asking about -1 returns true whenever any
			// slot is empty.
			foreach (CommanderRosterSlot slot in CommanderRoster)
			{
			    if (slot.CommanderId == commanderId)
			    {
			        return true;
			    }
			}
			return false;
		}

		/// <summary>
		/// The commander with the given id, or null when the player has none with that id.
		/// </summary>
		public Commander getCommanderByID (int commanderId)
		{
			foreach (Commander commander in Commanders)
			{
				if (commander.Id == commanderId)
				{
					return commander;
				}
			}
			return null;
		}

		// Digit.Server.Api.GSModel
		// ----------------------
		internal override void Reset ()
		{
		}

		internal override ModelAction Action
		{
			get
			{
				return ModelAction.STORE_AND_NOTIFY;
			}
		}
	}
}
