// Stand-in for the Syncfusion.Maui.Cards package (not served here): only the members this app calls.
namespace Syncfusion.Maui.Cards;

/// <summary>A card around one view, its Content (ContentView's content property).</summary>
public class SfCardView : ContentView
{
    public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfCardView));

    public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfCardView), default(CornerRadius));

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }
}
