using System.Globalization;

namespace RenriRen.Shared.Converters;

/// <summary>
/// A notification's IsRead to the colour behind its card: a read one sits on the plain card colour
/// (WhiteToDark), an unread one stands out in LightGrayColor; both follow the current theme.
/// </summary>
public class IsReadToTextColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var key = value is true ? "WhiteToDark" : "LightGrayColor";
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var color) ? color : null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
