using System;

namespace Cymetec
{
	/// <summary>
	/// Enum values for all Build type that the game can be built as
	/// Eg : Debug, Prod, adHoc
	/// </summary>
	public enum AnalyticsBuildType
	{
		/// <summary>
		/// Same members in the same order as TitanBuildType, so int casts between them agree.
		/// </summary>
		Debug,
		Production,
		AdHoc
	}
}
