/*
 * Holds one commander level: its id, troop slot count, army point capacity, required experience
 * and troop restrictions, all set by the internal constructor.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Commander level.
	/// </summary>
	[Serializable]
	public class CommanderLevel
	{
		internal CommanderLevel(int id, int slots, int armyPoints, int requiredXp, List<int> troopRestrictions)
		{
			Id = id;
			Slots = slots;
			ArmyPoints = armyPoints;
			RequiredExp = requiredXp;
			// The caller's list is stored by reference, so later changes to it show through here.
			TroopRestrictions = troopRestrictions;
		}

		/// <summary>
		/// The unique ID
		/// </summary>
		/// <value>The identifier.</value>
		public int Id
		{
			get;
			protected set;
		}

		public int ArmyPoints
		{
			get;
			protected set;
		}

		public int Slots
		{
			get;
			protected set;
		}

		public int RequiredExp
		{
			get;
			protected set;
		}

		public List<int> TroopRestrictions
		{
			get;
			protected set;
		}
	}
}
