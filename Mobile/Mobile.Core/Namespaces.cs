// Namespaces of the framework that the app imports without using any of their types.

namespace Mobile.Core.ViewModels
{
    /// <summary>
    /// An empty type gives this namespace a member, so the compiler knows the namespace and any
    /// using directive naming it compiles; without one, such a directive fails with a type or
    /// namespace not found error. Being internal and static, the marker cannot be created or seen
    /// from other assemblies.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.ViewModels.Pages
{
    /// <summary>
    /// Each namespace needs its own marker; the shared class name does not clash because each copy
    /// lives in a different namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.VMBase
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Messages
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.RestClients
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.RestClients.Mobile.Models
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Converters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Controls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Models.Slots
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Models.Font
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Models.App
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Interfaces.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Completion
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Commands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mobile.Core.Views.Fonts
{
    internal static class NamespaceMarker
    {
    }
}
