/*
 * Biller initialisation state: in progress, done, or done with errors.
 */
namespace Unibill.Impl
{

	public enum BillerState {INITIALISING, 
		INITIALISED,
		INITIALISED_WITH_ERROR,
		INITIALISED_WITH_CRITICAL_ERROR}

}
