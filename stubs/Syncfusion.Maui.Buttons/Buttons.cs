// Stand-in for the Syncfusion.Maui.Buttons package (not served here): only the members this app calls.
namespace Syncfusion.Maui.Buttons;

/// <summary>A check box; IsChecked is MAUI's CheckBox's.</summary>
public class SfCheckBox : CheckBox
{
    public static readonly BindableProperty CheckedColorProperty =
        BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox));

    public static readonly BindableProperty UncheckedColorProperty =
        BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(SfCheckBox));

    public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfCheckBox), default(CornerRadius));

    public Color CheckedColor
    {
        get => (Color)GetValue(CheckedColorProperty);
        set => SetValue(CheckedColorProperty, value);
    }

    public Color UncheckedColor
    {
        get => (Color)GetValue(UncheckedColorProperty);
        set => SetValue(UncheckedColorProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }
}

/// <summary>A button; Command and CommandParameter are MAUI's Button's.</summary>
public class SfButton : Button
{
}
