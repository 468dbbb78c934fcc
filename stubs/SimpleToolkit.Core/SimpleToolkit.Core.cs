// Stand-in for the SimpleToolkit.Core package (not served here): only the members this app calls.
namespace SimpleToolkit.Core;

/// <summary>An image whose icon is drawn in <see cref="TintColor"/>; the stand-in only keeps the colour.</summary>
public class Icon : Image
{
    public static readonly BindableProperty TintColorProperty =
        BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(Icon));

    public Color TintColor
    {
        get => (Color)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }
}

public static class AppHostBuilderExtensions
{
    /// <summary>Nothing to register: <see cref="Icon"/> needs no handler of its own here.</summary>
    public static MauiAppBuilder UseSimpleToolkit(this MauiAppBuilder builder) => builder;
}
