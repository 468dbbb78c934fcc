// Stand-in for the CommunityToolkit.Maui package (not served here): only the members this app calls.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>Nothing to register: the stand-in's popups and toasts need no services.</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
