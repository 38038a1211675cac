/*
 * Enumerates two speedup currencies with fixed values: GOLD 0, SILVER 1.
 */
namespace Belvevik.Kotr.Service
{
	public enum SPEEDUP_CURRENCY
	{
		GOLD = 0,
		SILVER = 1
	}
}
