/*
 * Loads the dark theme's XAML resources into this dictionary when it is constructed.
 */
namespace RenriRen.Resources.Styles;

public partial class DarkTheme : ResourceDictionary
{
    public DarkTheme()
    {
        InitializeComponent();
    }
}
