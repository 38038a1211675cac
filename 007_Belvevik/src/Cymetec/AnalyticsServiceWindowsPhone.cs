/*
 * Windows Phone variant that overrides nothing, so it inherits all of its behavior from the base
 * class.
 */
using Cymetec;
using UnityEngine;

namespace Cymetec
{
	public class AnalyticsServiceWindowsPhone : AnalyticsService
	{
		public AnalyticsServiceWindowsPhone() : base()
		{
		}
	
	}
	
}
