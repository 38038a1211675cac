using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Orders the troop pool by unit id, lowest first.
    /// </summary>
    public class UnitComparer : IComparer<UnitInfo>
    {
        public int Compare(UnitInfo x, UnitInfo y)
        {
            return x.Id.CompareTo(y.Id);
        }
    }
}
