/*
 * Summarises one level of a commander item spec: its slot, whether it is two-handed, the required
 * commander level, its set, and the buffs of that level.
 */
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class CommanderItemInfo
	{
		/// <summary>
		/// levelIndex is zero-based; ItemInfo passes its one-based level minus 1. The buffs come
		/// from BuffService for the buff group attached to that level. They are converted one by
		/// one into Buffs, in the order the service returns them.
		/// </summary>
		public CommanderItemInfo(ItemSpec spec, int levelIndex)
		{
			SlotType = spec.ItemType.SlotType;
			Set = spec.Set;
			IsTwoHanded = spec.ItemType.Hands == 2;
			CommanderLevel = spec.CommanderLevel;
			
			BuffService buffService = KotrContext.Instance.ServerContext.Api.Services.GetService<BuffService>();
			List<BuffSpec> buffSpecs = buffService.GetBuffSpecsFromBuffGroupId(spec.Levels[levelIndex].Buff.Id);
			Buffs = new BuffInfo[buffSpecs.Count];

			if (buffSpecs != null)
			{
				int index = 0;
				foreach (BuffSpec buffSpec in buffSpecs)
				{
					Buffs[index++] = BuffInfo.FromBuffSpec(buffSpec);
				}
			}
		}

		public SlotType SlotType { get; private set; }
		public bool IsTwoHanded { get; private set; }
		public int CommanderLevel { get; private set; }
		public BuffInfo[] Buffs { get; private set; }
		public ItemSet Set { get; private set; }
	}
}
