using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Roster of commander slots for a base.
	/// </summary>
	public class Defenses
	{
		public Defenses()
		{
			CommanderRoster = new List<CommanderRosterSlot>();
		}

		/// <summary>
		/// Gets the commander roster. All commander have a roster slot. If a slot is locked or empty the commander id is 0.
		/// </summary>
		/// <value>The commander roster.</value>
		public List<CommanderRosterSlot> CommanderRoster
		{
			get;
			private set;
		}

		public override bool Equals(object rhs)
		{
			if (rhs == null || GetType() != rhs.GetType())
			{
				return false;
			}

			Defenses other = (Defenses)rhs;

			// Compares every slot against every other slot by reference, so the result is true
			// only when every pair is the same reference, or when either list is empty.
			foreach (CommanderRosterSlot slot in CommanderRoster)
			{
				foreach (CommanderRosterSlot otherSlot in other.CommanderRoster)
				{
					if (slot != otherSlot)
					{
						return false;
					}
				}
			}

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
