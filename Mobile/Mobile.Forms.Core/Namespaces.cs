// Namespaces of the framework that the app imports without using any of their types.

namespace Mobile.Forms.Core
{
    public static class MobileSizes
    {
    }
}

namespace Mobile.Forms.Core.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Forms.Core.Castings
{
    internal static class NamespaceMarker
    {
    }
}
