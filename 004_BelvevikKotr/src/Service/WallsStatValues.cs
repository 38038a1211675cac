/*
 * Struct of two integers, AttackVal and HPVal, copied by value on assignment.
 */
namespace Belvevik.Kotr.Service
{
	public struct WallsStatValues
	{
		public int AttackVal;
		
		public int HPVal;
	}
}
