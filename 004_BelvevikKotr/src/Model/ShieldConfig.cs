using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// The shield levels from the server, in server order; the list starts empty.
    /// </summary>
    [Serializable]
    public class ShieldConfig
    {
        public ShieldConfig()
        {
            ShieldLevels = new List<ShieldLevel>();
        }

        public List<ShieldLevel> ShieldLevels { get; private set; }
    }
}
