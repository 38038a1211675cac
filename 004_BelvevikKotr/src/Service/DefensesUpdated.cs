/*
 * Declares a callback with no arguments and no return value.
 */
namespace Belvevik.Kotr.Service
{
	public delegate void DefensesUpdated();
}
