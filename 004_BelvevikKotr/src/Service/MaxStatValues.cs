/*
 * Value type grouping eight stat fields, all integers except MoveRatePerSecond, which is a float.
 */
namespace Belvevik.Kotr.Service
{
	public struct MaxStatValues
	{
		public int Defense;
		
		public int Discipline;
		
		public float MoveRatePerSecond;
		
		public int Stealth;
		
		public int LethalDamage;
		
		public int NonLethalDamage;
		
		public int Panic;
		
		public int Disruption;
	}	
}
