/*
 * Serializable record of one equipment item: attack, armour, speed and carry modifiers, equipment
 * points, silver cost, research time, type, unit id and prerequisite id. Only internal code can
 * construct it or set these values.
 */
using System;

namespace Belvevik.Kotr.Model
{
	[Serializable]
	public class Equipment
	{
		internal Equipment()
		{
		}
		
		public int Id { get; internal set; }
		public int AttackMod { get; internal set; }
		public int ArmourMod { get; internal set; }
		public int SpeedMod { get; internal set; }
		public int CarryMod { get; internal set; }
		public int EquipmentPoints { get; internal set; }
		public int SilverCost { get; internal set; }
		public int ResearchTime { get; internal set; }
		public EquipmentType Type { get; internal set; }
		public int UnitId { get; internal set; }
		public int PreReqId { get; internal set; }
	}
}
