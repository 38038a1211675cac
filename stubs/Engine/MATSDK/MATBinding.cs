// Stand-in for MobileAppTracking's Unity components (not the real library): inert; no attribution server stands in here, so the user id it is given goes nowhere.
using UnityEngine;

namespace MATSDK
{
    public class MATBinding : MonoBehaviour
    {
        public static void SetUserId(string userId)
        {
        }
    }

    public class MATDelegate : MonoBehaviour
    {
    }
}
