using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Class containing Army information.
	/// </summary>
	public class Army
	{
		#region Public Properties
		/// <summary>
		/// Army name.
		/// </summary>
		/// <value>The name.</value>
		public String Name{ get; internal set; }

		/// <summary>
		/// Gets the total number of troops in this Army.
		/// </summary>
		/// <value>The total troops.</value>
		public int TotalTroops{ get; internal set; }

		/// <summary>
		/// Gets the troop's slot.
		/// </summary>
		/// <value>The troop's slot.</value>
		public List<UnitSlot> TroopSlots{ get; private set; }
		#endregion
		
		#region Constructor
		/// <summary>
		/// TroopSlots is never null after construction. Its setter is private, so the list can only
		/// be changed in place.
		/// </summary>
		public Army()
		{
			TroopSlots = new List<UnitSlot>();
		}
		#endregion
		
		
		
		#region Object Overrides
		/// <summary>
		/// Two armies are equal when their slots match position by position and their names match.
		/// TotalTroops is not compared.
		/// </summary>
		public override bool Equals (System.Object obj)
		{
			
			if (obj == null || (GetType () != obj.GetType()))
				return false;
			
			Army army = (Army)obj;
			// The same slots in a different order count as unequal, because slots are compared by
			// index.
			if(army.TroopSlots.Count != TroopSlots.Count)
				return false;
			
			for(int i = 0; i < TroopSlots.Count; i++)
			{
				if(TroopSlots[i].Equals(army.TroopSlots[i]) == false)
					return false;
			}
			
			
			
			// A null name equals only another null name. Non-null names are compared with ordinal
			// string equality.
			return ((Name == null && army.Name == null) || (army.Name != null && army.Name.Equals(Name)));

		}
		
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
		#endregion
	}

	/// <summary>
	/// Army breakdown, useful for BuildArmy use cases where the units upto the preset amount is created.
	/// </summary>
	[Serializable()]
	public class ArmyBreakdown
	{

		#region Public Properties
		public int Infantry{ get; internal set; }

		public int Cavalry{ get; internal set; }

		public int Ranged{ get; internal set; }

		public int Monster{ get; internal set; }

		public int MonsterHunter{ get; internal set; }

		public int ArmySize{ get; internal set; }
		#endregion

		#region Constructor
		/// <summary>
		/// The constructor is internal, so only this assembly creates breakdowns. Every count
		/// starts at zero.
		/// </summary>
		internal ArmyBreakdown()
		{
		}
		#endregion

	}

	/// <summary>
	/// Class to describe an Army.
	/// </summary>
	public class ArmyDescriptor
	{
		#region Public Properties
		public List<UnitSlot> Slots{ get; set; }
		#endregion
		
		#region Constructor
		/// <summary>
		/// Stores the given list itself, not a copy, so later changes to that list show here. Null
		/// is accepted.
		/// </summary>
		public ArmyDescriptor(List<UnitSlot> slots)
		{
			Slots = slots;
		}
		#endregion

	}
}
