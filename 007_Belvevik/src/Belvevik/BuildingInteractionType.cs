/*
 * Enum of building interaction kinds; NONE is value 0 and the default.
 */
using UnityEngine;

namespace Belvevik
{
	namespace Kotr
	{
		namespace Services
		{
			namespace ClientConfig
			{
				public enum BuildingInteractionType
				{
					NONE,
					CRAFTING
				};
			}
		}
	}
}
