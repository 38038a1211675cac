/*
 * Declares the callback that hands a loaded EndpointContainer to its listener.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using UnityEngine;

namespace Belvevik
{
    namespace Kotr
    {
        namespace Services
        {
            public delegate void OnEndpointsLoaded(EndpointContainer endpoints);
        }
    }
}
