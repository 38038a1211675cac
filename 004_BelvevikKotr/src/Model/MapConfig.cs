using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Map Configuration information from the server.
    /// </summary>
    [System.Serializable]
    public class MapConfig
    {
        /// <summary>
        /// Minutes where the server adds to your shield if
        /// the map is closing.
        /// </summary>
        /// <value>The map closing warning minutes.</value>
        public int MapClosingWarningMinutes{get;internal set;}

		/// <summary>
		/// World coordinates where first element is minimum
		/// 2nd element is max
		/// </summary>
		/// <value>The world bands.</value>
		public List<int[]> WorldBands
		{
			// Each entry is expected to hold two values, minimum then maximum.
			get;
			internal set;
		}

        public MapConfig()
        {
        }
    }
}
