// Stand-in for the CommunityToolkit.Maui package (not served here): only the members this app calls.
namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long,
    }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

// Namespaces the app imports without using anything from them; a namespace needs a type to exist.
namespace CommunityToolkit.Maui.Core.Platform
{
    internal static class NamespacePlaceholder { }
}

namespace CommunityToolkit.Maui.Core.Primitives
{
    internal static class NamespacePlaceholder { }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    internal static class NamespacePlaceholder { }
}

namespace CommunityToolkit.Maui.Extensions
{
    internal static class NamespacePlaceholder { }
}

namespace CommunityToolkit.Maui.Converters
{
    internal static class NamespacePlaceholder { }
}
