/*
 * Describes a material type with one Levels entry per level, where level n is stored at index n -
 * 1; MaterialInfo and ItemInfo index it that way.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class MaterialSpec
	{
		public MaterialSpec()
		{
		}

		internal int MinLevel { set; get; }
		internal string Name { set; get; }
		public int MaxLevel { get; internal set; }
		internal MaterialType MaterialType { set; get; }
		public List<MaterialLevelSpec> Levels { get; internal set; }
		internal bool Dropping { set; get; }
		public int Id { get; internal set; }
	}
}
