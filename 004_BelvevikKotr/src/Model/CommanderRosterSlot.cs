/*
 * Holds one roster position and the commander in it. An id of -1 marks the slot as locked, and an
 * id of 0 in an unlocked slot means it is empty.
 */
using System;

namespace Belvevik.Kotr.Model
{
	public class CommanderRosterSlot
	{
		public CommanderRosterSlot(int id, int index)
		{
			if (id == -1)
			{
				IsLocked = true;
			}
			CommanderId = id;
			Index = index;
		}

		public int CommanderId
		{
			get;
			protected set;
		}

		public int Index
		{
			get;
			protected set;
		}

		public bool IsLocked
		{
			get;
			protected set;
		}

		public bool IsEmpty
		{
			get { return !IsLocked && CommanderId == 0; }
		}

		public override bool Equals(object rhs)
		{
			if (rhs == null || GetType() != rhs.GetType())
			{
				return false;
			}

			CommanderRosterSlot other = (CommanderRosterSlot)rhs;

			// Index is not compared, so slots at different positions that hold the same commander
			// in the same lock state count as equal.
			return CommanderId == other.CommanderId && IsLocked == other.IsLocked && IsEmpty == other.IsEmpty;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
