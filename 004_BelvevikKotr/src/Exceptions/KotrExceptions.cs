/*
 * Exception types that place an unknown district or upgrade id into their message through
 * string.Format.
 */
using System;

namespace Belvevik.Kotr.Exceptions
{
	public class InvalidDistrictException : Exception
	{
		public InvalidDistrictException(string districtId) : base(string.Format("District with id: {0} does not exists!", districtId)) {}
	}
	public class InvalidUpgradeException : Exception
	{
		public InvalidUpgradeException(string upgradeId) : base(string.Format("Invalid upgrade ID: {0}", upgradeId)) {}
	}
}
