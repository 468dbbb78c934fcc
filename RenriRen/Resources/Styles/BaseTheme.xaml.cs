/*
 * Loads the base theme's XAML resources into this dictionary when it is constructed.
 */
namespace RenriRen.Resources.Styles;

public partial class BaseTheme : ResourceDictionary
{
    public BaseTheme()
    {
        InitializeComponent();
    }
}
