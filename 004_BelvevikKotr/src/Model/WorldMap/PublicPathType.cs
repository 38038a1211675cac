/*
 * Path direction enum: 0 for outgoing, 1 for returning.
 */
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model.WorldMap
{
	public enum PublicPathType
	{
		OUTGOING = 0,
		RETURNING = 1
	}
}
