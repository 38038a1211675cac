/*
 * Plain struct holding two public integer fields, hp and attack.
 */
namespace Belvevik.Kotr.Service
{
	public struct DistrictDefenseStats
	{
		public int hp;
		public int attack;
	}
}
