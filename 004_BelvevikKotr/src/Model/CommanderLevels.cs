using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Configuration for commander levels and restrictions on units.
	/// </summary>
	[Serializable]
	public class CommanderLevels
	{
		public CommanderLevels()
		{
			Levels = new List<CommanderLevel>();
		}

		public List<CommanderLevel> Levels
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the commander level.
		/// </summary>
		/// <returns>The prospective level.</returns>
		/// <param name="exp">Experience.</param>
		public CommanderLevel GetLevelForExp(int exp)
		{
			for (int i = 0; i < Levels.Count; i++)
			{
				CommanderLevel commanderLevel = Levels[i];
				if (exp >= commanderLevel.RequiredExp)
				{
					// Just return last item (level cap?)
					if (i == Levels.Count - 1)
					{
						return commanderLevel;
					}
					else if (exp < Levels[i + 1].RequiredExp)
					{
						return commanderLevel;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the commander level by id.
		/// </summary>
		/// <returns>The commander level with the corresponding id</returns>
		/// <param name="id">The Id used to get the commander level</param>
		public CommanderLevel GetLevelById(int id)
		{
			foreach (CommanderLevel level in Levels)
			{
				if (level.Id == id)
				{
					return level;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the next commander level for an exp.
		/// </summary>
		/// <returns>The next commander level for the given exp</returns>
		/// <param name="exp">The total exp of the commander</param>
		public CommanderLevel GetNextLevelForExp(int exp)
		{
			for (int i = 0; i < Levels.Count; i++)
			{
				CommanderLevel commanderLevel = Levels[i];
				if (exp >= commanderLevel.RequiredExp)
				{
					if (i == Levels.Count -1)
					{
						//This commander already reached the max level, so return null
						return null;
					}
					else if (exp < Levels[i + 1].RequiredExp)
					{
						//Use this condition for all levels except the last one (since you won't ever be
						//able to get its next level
						//Added an extra check just in case loop goes out of bounds
						if (i + 1 == Levels.Count)
						{
							return null;
						}
						else
						{
							return Levels[i + 1];
						}
					}
				}
			}

			return null;
		}
	}
}
