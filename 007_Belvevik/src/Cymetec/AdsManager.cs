using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// The platform's ads component; CymetecPlatform only declares a field of this type and never
    /// creates one, and no ad network is part of this build.
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
    }
}
