// Stand-in for the UnityEngine namespaces the code only imports (Networking, Analytics, Advertisements, Purchasing): one hidden type each so the namespace exists in the built stub.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Analytics
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Advertisements
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Purchasing
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Purchasing.Extension
{
    internal static class NamespaceMarker { }
}
