// Stand-in for Unity namespaces that the code imports but takes nothing from (not the real engine): one internal marker each, so that the using lines compile.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespaceMarker { }
}
