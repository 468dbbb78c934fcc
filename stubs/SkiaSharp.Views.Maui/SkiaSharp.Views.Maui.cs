// Stand-in for the SkiaSharp.Views.Maui.Controls package (not served here): only the members this app calls.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    /// <summary>Nothing to register: the app draws no SkiaSharp views.</summary>
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
