/*
 * Samsung Apps billing mode: production, or forced success or forced failure.
 */
using Uniject;

namespace Unibill.Impl
{
	public enum SamsungAppsMode
	{
		PRODUCTION = 0,
		ALWAYS_SUCCEED = 1,
		ALWAYS_FAIL = 2
	}
}
