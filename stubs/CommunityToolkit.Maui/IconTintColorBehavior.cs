// Stand-in for the CommunityToolkit.Maui package (not served here): only the members this app calls.
namespace CommunityToolkit.Maui.Behaviors;

/// <summary>Holds the tint colour for an image's icon; the stand-in draws nothing, so it only keeps the value.</summary>
public class IconTintColorBehavior : Behavior<View>
{
    public static readonly BindableProperty TintColorProperty =
        BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

    public Color TintColor
    {
        get => (Color)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }
}
