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

			// Compares the slots pairwise in roster order; rosters of different length differ.
			if (CommanderRoster.Count != other.CommanderRoster.Count)
			{
				return false;
			}

			for (int i = 0; i < CommanderRoster.Count; i++)
			{
				if (!object.Equals(CommanderRoster[i], other.CommanderRoster[i]))
				{
					return false;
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
